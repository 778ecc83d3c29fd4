/*
 * Edits one connected reader's Social Distance Finding configuration through a modal dialog. On
 * load the option lists are filled. The device values are then read on a background worker behind
 * a progress window, kept in fields as a baseline and pushed to the controls through the
 * dispatcher. Save reads the controls back, sends the reader only the settings that differ from
 * the baseline, and persists the host-side app beep flag into the shared application data. The
 * reader wrapper must be supplied through ShowDialog before the window loads.
 */
using ElnoTra.KDC.SDK;
using ValneNex.Common;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using ProgressWindow = ValneNex.Common.ProgressWindow;

namespace ValneNex
{
	public partial class SocialDistanceFindingMenu : Window
    {
		/// <summary>
		/// Baseline read from the device in GetSocialDistanceMenu; SetSocialDistanceMenu writes
		/// only the values that differ from these fields.
		/// </summary>
		private SDFindingRange _sdFindingRange;
		private SDFindingSecurity _sdFindingSecurity;
		private bool _sdHostAlert = false;
		private bool _sdKDCBeep = false;
		private bool _sdKDCVibrate = false;
		private bool _sdStoreData = false;
		/// <summary>
		/// Host-side flag mirrored from ktSettings.socialDistanceBeep, where any nonzero value
		/// counts as enabled.
		/// </summary>
		private bool _sdAppBeep = false;

		private ObservableCollection<string> _distanceRangeSDMenuList = null;
		private ObservableCollection<string> _securityKeyTypeSDMenuList = null;
		private KDCReaderWrapper _kdcReaderWrapper = null;

		private string _sdCustomSecurityKey = string.Empty;

		public SocialDistanceFindingMenu() {
			Loaded += new RoutedEventHandler(SocialDistanceFindingMenu_Loaded);
			Closing += new System.ComponentModel.CancelEventHandler(SocialDistanceFindingMenu_Closing);

			InitializeComponent();
			this.DataContext = this;
		}

		private void SocialDistanceFindingMenu_Loaded(object sender, RoutedEventArgs e) {
			InitSocialDistanceMenu();

			ShowProgressWithAction("Getting Social Distance Finding settings...", (window) => {
				GetSocialDistanceMenu();
			});
		}

		void SocialDistanceFindingMenu_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			_kdcReaderWrapper = null;

			// The combo boxes are detached before the lists are cleared, so the clearing does not
			// reach the controls as they close.
			_comboBoxSDDistanceRange.ItemsSource = null;
			_comboBoxSDSecurityKeyType.ItemsSource = null;

			if (_distanceRangeSDMenuList != null) {
				_distanceRangeSDMenuList.Clear();
				_distanceRangeSDMenuList = null;
			}

			if (_securityKeyTypeSDMenuList != null) {
				_securityKeyTypeSDMenuList.Clear();
				_securityKeyTypeSDMenuList = null;
			}
		}

		public void ShowDialog(Window owner, KDCReaderWrapper kdcReaderWrapper) {
			Owner = owner;
			_kdcReaderWrapper = kdcReaderWrapper;
			ShowDialog();
		}

		/// <summary>
		/// List positions double as enum values: a selected index is cast straight to
		/// SDFindingRange or SDFindingSecurity, so the order here must match those enums; for
		/// example, index 3 ("3m") becomes (SDFindingRange)3.
		/// </summary>
		private void InitSocialDistanceMenu() {
			_distanceRangeSDMenuList = new ObservableCollection<string>();
			_distanceRangeSDMenuList.Add("Disable");
			_distanceRangeSDMenuList.Add("1m");
			_distanceRangeSDMenuList.Add("2m");
			_distanceRangeSDMenuList.Add("3m");
			_distanceRangeSDMenuList.Add("4m");
			_distanceRangeSDMenuList.Add("5m");
			_distanceRangeSDMenuList.Add("6m");
			_distanceRangeSDMenuList.Add("7m");
			_distanceRangeSDMenuList.Add("8m");
			_distanceRangeSDMenuList.Add("9m");
			_distanceRangeSDMenuList.Add("10m");
			_comboBoxSDDistanceRange.ItemsSource = _distanceRangeSDMenuList;
			_comboBoxSDDistanceRange.SelectedIndex = -1;

			_securityKeyTypeSDMenuList = new ObservableCollection<string>();
			_securityKeyTypeSDMenuList.Add("Disable");
			_securityKeyTypeSDMenuList.Add("Fixed Key");
			_securityKeyTypeSDMenuList.Add("Custom Key");
			_comboBoxSDSecurityKeyType.ItemsSource = _securityKeyTypeSDMenuList;
			_comboBoxSDSecurityKeyType.SelectedIndex = -1;
			_txtSDCustomSecurityKey.Text = string.Empty;
			_txtSDCustomSecurityKey.IsEnabled = false;

			_chkBoxSDEnableHostAlert.IsChecked = false;
			_chkBoxSDEnableKDCBeep.IsChecked = false;
			_chkBoxSDEnableKDCVibrator.IsChecked = false;
			_chkBoxSDEnableStoreData.IsChecked = false;
            _chkBoxSDEnableAppBeep.IsChecked = false;
		}

		/// <summary>
		/// Runs on the background worker, so device calls happen off the UI thread and control
		/// updates are queued to the dispatcher; if the reader is null or disconnected, nothing is
		/// read and the controls keep their reset state.
		/// </summary>
		private void GetSocialDistanceMenu() {
			try {
				if ((_kdcReaderWrapper.kdcReader != null) && _kdcReaderWrapper.kdcReader.IsConnected()) {
					_sdFindingRange = _kdcReaderWrapper.kdcReader.GetSDFindingRange();
					_sdFindingSecurity = _kdcReaderWrapper.kdcReader.GetSDFindingSecurity();
					_sdCustomSecurityKey = _kdcReaderWrapper.kdcReader.GetSDFindingCustomKeyData();

					_sdHostAlert = _kdcReaderWrapper.kdcReader.IsSDFindingHostAlertEnabled();
					_sdKDCBeep = _kdcReaderWrapper.kdcReader.IsSDFindingBeepEnabled();
					_sdKDCVibrate = _kdcReaderWrapper.kdcReader.IsSDFindingVibratorEnabled();
					_sdStoreData = _kdcReaderWrapper.kdcReader.IsSDFindingStoreEnabled();
					_sdAppBeep = (_kdcReaderWrapper.ktSettings.socialDistanceBeep != 0);

					Dispatcher.BeginInvoke((Action) (() => {
						// Enum values are used directly as list positions, the reverse of the cast
						// in SetSocialDistanceMenu.
						_comboBoxSDDistanceRange.SelectedIndex = (int) _sdFindingRange;
						_comboBoxSDSecurityKeyType.SelectedIndex = (int) _sdFindingSecurity;
						_txtSDCustomSecurityKey.Text = _sdCustomSecurityKey;
						_txtSDCustomSecurityKey.IsEnabled = (_sdFindingSecurity == SDFindingSecurity.SD_FINDING_SECURITY_CUSTOM_KEY);

						_chkBoxSDEnableHostAlert.IsChecked = _sdHostAlert;
						_chkBoxSDEnableKDCBeep.IsChecked = _sdKDCBeep;
						_chkBoxSDEnableKDCVibrator.IsChecked = _sdKDCVibrate;
						_chkBoxSDEnableStoreData.IsChecked = _sdStoreData;
                        _chkBoxSDEnableAppBeep.IsChecked = _sdAppBeep;
					}));
				}
			} catch (Exception ex) {
				// A failed read shows the message and then closes the menu window.
				Dispatcher.BeginInvoke((Action) (() => {
					MessageBox.Show(this, ex.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
					Close();
				}));
			}

            // Runs whether the read succeeded or failed, as long as a reader object exists.
            if (_kdcReaderWrapper.kdcReader != null) {
				_kdcReaderWrapper.kdcReader.IsWakeupRequired = true;
			}
		}

		private void SetSocialDistanceMenu() {
			try {
                if ((_kdcReaderWrapper.kdcReader != null) && _kdcReaderWrapper.kdcReader.IsConnected()) {
					SDFindingRange sdFindingRangeNew = SDFindingRange.SD_FINDING_RANGE_DISABLE;
					SDFindingSecurity sdFindingSecurityNew = SDFindingSecurity.SD_FINDING_SECURITY_DISABLE;
					string sdCustomSecurityKeyNew = string.Empty;
					bool sdHostAlertNew = false;
					bool sdKDCBeepNew = false;
					bool sdKDCVibrateNew = false;
					bool sdStoreDataNew = false;
					bool sdAppBeepNew = false;
					bool readingDone = false;

					// Invoke blocks until the UI thread has copied the control values into these
					// locals; the wait loop below gives up after 2000 ms, polled every 100 ms, so
					// it sleeps at most 20 times.
					Dispatcher.Invoke((Action) (() => {
						sdFindingRangeNew            = (SDFindingRange)    _comboBoxSDDistanceRange.SelectedIndex;
						sdFindingSecurityNew         = (SDFindingSecurity) _comboBoxSDSecurityKeyType.SelectedIndex;
						sdCustomSecurityKeyNew       = _txtSDCustomSecurityKey.Text;
						sdHostAlertNew               = _chkBoxSDEnableHostAlert.IsChecked.Value;
						sdKDCBeepNew                 = _chkBoxSDEnableKDCBeep.IsChecked.Value;
						sdKDCVibrateNew              = _chkBoxSDEnableKDCVibrator.IsChecked.Value;
						sdStoreDataNew               = _chkBoxSDEnableStoreData.IsChecked.Value;
						sdAppBeepNew                 = _chkBoxSDEnableAppBeep.IsChecked.Value;
						readingDone = true;
					}));

					int counter = 2000;
					while (readingDone == false) {
						Thread.Sleep(100);
						counter -= 100;
						if (counter <= 0) {
							break;
						}
					}

					// Each setting is sent only when it differs from the baseline, in this order
					// with the range last; an exception partway through leaves earlier settings
					// already written to the reader.
					if (sdFindingSecurityNew != _sdFindingSecurity) {
                        _kdcReaderWrapper.kdcReader.SetSDFindingSecurity(sdFindingSecurityNew);
					}

					if (sdCustomSecurityKeyNew != _sdCustomSecurityKey) {
                        _kdcReaderWrapper.kdcReader.SetSDFindingCustomKeyData(sdCustomSecurityKeyNew);
					}

					if (sdHostAlertNew != _sdHostAlert) {
                        _kdcReaderWrapper.kdcReader.EnableSDFindingHostAlert(sdHostAlertNew);
					}	

					if (sdKDCBeepNew != _sdKDCBeep) {
                        _kdcReaderWrapper.kdcReader.EnableSDFindingBeep(sdKDCBeepNew);
					}

					if (sdKDCVibrateNew != _sdKDCVibrate) {
                        _kdcReaderWrapper.kdcReader.EnableSDFindingVibrator(sdKDCVibrateNew);
					}

					if (sdStoreDataNew != _sdStoreData) {
                        _kdcReaderWrapper.kdcReader.EnableSDFindingStore(sdStoreDataNew);
					}

					if (sdFindingRangeNew != _sdFindingRange) {
                        _kdcReaderWrapper.kdcReader.SetSDFindingRange(sdFindingRangeNew);
					}

					// The app beep lives in the wrapper's ktSettings rather than on the reader, so
					// it is stored as 1 or 0 and saved through StoreSettings.
					if (sdAppBeepNew != _sdAppBeep) {
						_kdcReaderWrapper.ktSettings.socialDistanceBeep = (uint) (sdAppBeepNew ? 1 : 0);
						StoreSettings();
					}
				}

				// Also reached when the reader is disconnected, so the menu closes without writing
				// anything in that case; after an exception it stays open.
				Dispatcher.BeginInvoke((Action)(() => {
					Close();
				}));
				
			} catch (Exception ex) {
				Dispatcher.BeginInvoke((Action) (() => {
					MessageBox.Show(this, ex.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
				}));
			}
		}

		/// <summary>
		/// Assigns the wrapper's ktSettings to the first kdcSettingsList entry whose nameAndNumber
		/// equals the wrapper's nameANDnumber, then stores the application data; with no match or
		/// an empty list nothing is saved, and any exception is ignored.
		/// </summary>
		private void StoreSettings() {
			try {
				if ((MainWindow._appData.kdcSettingsList != null) && (MainWindow._appData.kdcSettingsList.Count > 0)) {
					for (int i = 0; i < MainWindow._appData.kdcSettingsList.Count; i++) {
						if (MainWindow._appData.kdcSettingsList[i].nameAndNumber == _kdcReaderWrapper.nameANDnumber) {
							MainWindow._appData.kdcSettingsList[i].ktSettings = _kdcReaderWrapper.ktSettings;

							MainWindow._appData.Store();
							break;
						}
					}
				}
			}
			catch {
			}
		}

		/// <summary>
		/// Shows a modal progress window owned by the application's main window and, once it has
		/// loaded, runs the action on a BackgroundWorker. When the worker completes, Done is set
		/// and the progress window is closed, which returns control from ShowDialog to the caller.
		/// </summary>
		private void ShowProgressWithAction(string text, Action<ProgressWindow> action) {
			ProgressWindow window = new ProgressWindow() {
				Text = text
			};

			window.Loaded += (w, args) => {
				var pw = (ProgressWindow) w;
				var bw = new BackgroundWorker();
				bw.DoWork += (s, workerArgs) => {
					action(pw);
				};
				bw.RunWorkerCompleted += (s, workerArgs) => {
					pw.Done = true;
					pw.Close();
				};
				bw.RunWorkerAsync();
			};

			window.Owner = Application.Current.MainWindow;
			window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			window.ShowDialog();
		}

		private void _comboBoxSDSecurityKeyType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
			// Index 2 is the "Custom Key" entry, the only choice that enables the key text box.
			_txtSDCustomSecurityKey.IsEnabled = (_comboBoxSDSecurityKeyType.SelectedIndex == 2);
		}

		private void _btnSaveSD_Click(object sender, RoutedEventArgs e) {
			ShowProgressWithAction("Social Distance Finding settings being updated...", (window) => {
				SetSocialDistanceMenu();
			});
		}

		private void _btnCancelSD_Click(object sender, RoutedEventArgs e) {
			Close();
		}
	}
}
