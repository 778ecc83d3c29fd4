/*
 * Hosts a settings hub dialog that a caller opens through one of two ShowDialog overloads, passing
 * the reader list, a packed selection index and either an AppData or a KDCSettings object. Each
 * button opens a further dialog and forwards whichever settings object was supplied, with AppData
 * taking precedence when both are set. Messages from the connection dialog are relayed through
 * updateLog, and closing the window drops the held references.
 */
using ValneNex.Common;
using System.Collections.ObjectModel;
using System.Windows;
using Setup;
using ValneNex.Log;

namespace ValneNex
{
	public partial class Settings : Window
    {
		/// <summary>
		/// Raised with each message the connection dialog reports; nothing is raised when no
		/// handler is attached.
		/// </summary>
		public event UpdateLog updateLog;
		/// <summary>
		/// Packed selection: the low byte indexes _wrapperList, and the bits above it are checked
		/// against 1 before the menu opens; -1 means nothing is selected.
		/// </summary>
		private int _wrapperIndex = -1;
		private ObservableCollection<KDCReaderWrapper> _wrapperList;
		private AppData _appData;
		private KDCSettings _kdcSettings;

		public Settings() {
			Loaded += new RoutedEventHandler(Settings_Loaded);
			Closing += new System.ComponentModel.CancelEventHandler(SettingsWindow_Closing);

			InitializeComponent();
		}

		private void Settings_Loaded(object sender, RoutedEventArgs e) {
		}

		void SettingsWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			_wrapperList = null;
			_appData = null;
			_kdcSettings = null;
		}

		public void ShowDialog(Window owner, ObservableCollection<KDCReaderWrapper> wrapperList, int wrapperIndex, AppData appData) {
			Owner = owner;
			_wrapperList = wrapperList;
			_wrapperIndex = wrapperIndex;
			_appData = appData;
			ShowDialog();
		}

		/// <summary>
		/// Used for a per-reader settings object; the connection and other-settings buttons are
		/// disabled here, so those dialogs are reached only through the AppData overload.
		/// </summary>
		public void ShowDialog(Window owner, ObservableCollection<KDCReaderWrapper> wrapperList, int wrapperIndex, KDCSettings kdcSettings) {
			Owner = owner;
			_wrapperList = wrapperList;
			_wrapperIndex = wrapperIndex;
			_kdcSettings = kdcSettings;
			_btnConnSettings.IsEnabled = false;
			_btnOtherSettings.IsEnabled = false;

			ShowDialog();
		}

		private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
			DragMove();
		}

		private void _btnSynchSettings_Click(object sender, RoutedEventArgs e) {
			SynchronizationWindow synchronizationWindow = new SynchronizationWindow();

			if (_appData != null) {
				// Only the low byte is passed on, so 0x0203 becomes index 3; -1 is passed through
				// unchanged.
				synchronizationWindow.ShowDialog(this, _wrapperList, (_wrapperIndex != -1) ? (_wrapperIndex & 0x0ff) : (-1), _appData);
			} else if (_kdcSettings != null) {
				synchronizationWindow.ShowDialog(this, _wrapperList, ((_wrapperIndex != -1) ? (_wrapperIndex & 0x0ff) : (-1)), _kdcSettings);
			}
		}

		private void _btnOtherSettings_Click(object sender, RoutedEventArgs e) {
			SettingsOther settingsOther = new SettingsOther();

			if (_appData != null) {
				settingsOther.ShowDialog(this, _appData);
			} else if (_kdcSettings != null) {
				settingsOther.ShowDialog(this, _kdcSettings);
			}
		}

		private void _btnConnSettings_Click(object sender, RoutedEventArgs e) {
			ConnectionWindow connectionWindow = new ConnectionWindow();
			connectionWindow.updateLog += new UpdateLog(ConnectionWindow_updateLog);
			connectionWindow.ShowDialog(this);
		}

		private void ConnectionWindow_updateLog(string message) {
			if (updateLog != null) {
				updateLog(message);
			}
		}

		private void _btnKDCMenuSettings_Click(object sender, RoutedEventArgs e) {
			if (_wrapperIndex == -1) {
				if ((_appData != null) && (_appData.ktSettings.operationType == OperationType.Single)) {
					System.Windows.MessageBox.Show("Please connect KDC", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
				}
				else {
					System.Windows.MessageBox.Show("Please select a connected KDC", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
				}
			}
            else if ((_wrapperIndex >> 8) > 1) {
					System.Windows.MessageBox.Show("Please select only one connected KDC for menu", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
			}
            else {
				MenuWindow menuWindow = new MenuWindow();
				menuWindow.ShowDialog(this, _wrapperList[_wrapperIndex & 0x0ff]);
			}
		}

		private void _btnKDCInformation_Click(object sender, RoutedEventArgs e) {
		}

		private void _btnClose_Click(object sender, RoutedEventArgs e) {
			Close();
		}

	}
}
