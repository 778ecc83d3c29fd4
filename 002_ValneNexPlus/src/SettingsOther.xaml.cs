/*
 * Lets the user edit five synchronization flags held in either an AppData or a KDCSettings object,
 * whichever ShowDialog overload supplied it; AppData wins if both are set. The checkboxes are
 * filled from that object when the window loads and are written back only when Save is pressed.
 * Saving persists the main window's application data and closes the window, while Cancel closes
 * without writing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ValneNex.Common;
using System.ComponentModel;

namespace ValneNex
{
    /// <summary>
    /// Interaction logic for SettingsOther.xaml
    /// </summary>
	public partial class SettingsOther : Window
    {
		private AppData _appData;
		private KDCSettings _kdcSettings;

		public SettingsOther() {
			Loaded += new RoutedEventHandler(SettingsOther_Loaded);
			Closing += new System.ComponentModel.CancelEventHandler(SettingsOther_Closing);

			InitializeComponent();
			this.DataContext = this;
		}

		/// <summary>
		/// Runs after ShowDialog has stored the settings object, so the read below sees it; with
		/// neither object set, the checkboxes keep their XAML defaults.
		/// </summary>
		private void SettingsOther_Loaded(object sender, RoutedEventArgs e) {
			GetOtherSettings();
		}

		/// <summary>
		/// Releases the settings object on close, whether by Save or Cancel.
		/// </summary>
		void SettingsOther_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			_appData = null;
			_kdcSettings = null;
		}

		public void ShowDialog(Window owner, AppData appData) {
			Owner = owner;
			_appData = appData;

			ShowDialog();
		}

		public void ShowDialog(Window owner, KDCSettings kdcSettings) {
			Owner = owner;
			_kdcSettings = kdcSettings;

			ShowDialog();
		}

        private void GetOtherSettings()
        {
            // Any exception while reading is swallowed, leaving the checkboxes as they were.
            try
            {
                if (_appData != null)
                {
                    _chkBoxAskConfAutoConn.IsChecked = _appData.ktSettings.synchronizationSettings.confirmConnection;
                    _chkBoxAskConfAutoSync.IsChecked = _appData.ktSettings.synchronizationSettings.confirmSync;
                    _chkBoxMinimizeOnStart.IsChecked = _appData.ktSettings.synchronizationSettings.minimizeOnStart;
                    _chkBoxKeepCheckBluetoothConn.IsChecked = _appData.ktSettings.synchronizationSettings.keepBTConnection;
                    _chkBoxFileNameWithSerial.IsChecked = _appData.ktSettings.synchronizationSettings.filenamewithserial;

                }
                else if (_kdcSettings != null)
                {
                    _chkBoxAskConfAutoConn.IsChecked = _kdcSettings.ktSettings.synchronizationSettings.confirmConnection;
                    _chkBoxAskConfAutoSync.IsChecked = _kdcSettings.ktSettings.synchronizationSettings.confirmSync;
                    _chkBoxMinimizeOnStart.IsChecked = _kdcSettings.ktSettings.synchronizationSettings.minimizeOnStart;
                    _chkBoxKeepCheckBluetoothConn.IsChecked = _kdcSettings.ktSettings.synchronizationSettings.keepBTConnection;
                    _chkBoxFileNameWithSerial.IsChecked = _kdcSettings.ktSettings.synchronizationSettings.filenamewithserial;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads each checkbox with IsChecked.Value, which throws if a checkbox is indeterminate;
        /// that exception lands in the catch below, which shows a message and keeps the window open
        /// with nothing stored, though earlier flags may already be assigned.
        /// </summary>
        private void SaveOtherSettings()
        {
            try
            {
                if (_appData != null)
                {
                    _appData.ktSettings.synchronizationSettings.confirmConnection = _chkBoxAskConfAutoConn.IsChecked.Value;
                    _appData.ktSettings.synchronizationSettings.confirmSync = _chkBoxAskConfAutoSync.IsChecked.Value;
                    _appData.ktSettings.synchronizationSettings.minimizeOnStart = _chkBoxMinimizeOnStart.IsChecked.Value;
                    _appData.ktSettings.synchronizationSettings.keepBTConnection = _chkBoxKeepCheckBluetoothConn.IsChecked.Value;
                    _appData.ktSettings.synchronizationSettings.filenamewithserial = _chkBoxFileNameWithSerial.IsChecked.Value;

                }
                else if (_kdcSettings != null)
                {
                    _kdcSettings.ktSettings.synchronizationSettings.confirmConnection = _chkBoxAskConfAutoConn.IsChecked.Value;
                    _kdcSettings.ktSettings.synchronizationSettings.confirmSync = _chkBoxAskConfAutoSync.IsChecked.Value;
                    _kdcSettings.ktSettings.synchronizationSettings.minimizeOnStart = _chkBoxMinimizeOnStart.IsChecked.Value;
                    _kdcSettings.ktSettings.synchronizationSettings.keepBTConnection = _chkBoxKeepCheckBluetoothConn.IsChecked.Value;
                    _kdcSettings.ktSettings.synchronizationSettings.filenamewithserial = _chkBoxFileNameWithSerial.IsChecked.Value;
                }

                // Persists MainWindow._appData in both branches, not the object edited above;
                // Close follows only if storing did not throw.
                MainWindow._appData.Store();

                Close();

            }
            catch (Exception ex)
            {
                // The caption comes from the application resource keyed warning; any failure while
                // writing or storing ends here.
                MessageBox.Show(this, ex.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

		private void _btnOtherSettingsSave_Click(object sender, RoutedEventArgs e) {
			SaveOtherSettings();
		}

		private void _btnOtherSettingsCancel_Click(object sender, RoutedEventArgs e) {
			// Closes without writing; edited checkboxes are discarded because the settings object
			// is updated only in SaveOtherSettings.
			Close();
		}
	}
}
