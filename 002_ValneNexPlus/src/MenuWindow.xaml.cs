/*
 * Runs the device settings menu for a connected reader. ShowDialog(owner, wrapper) must be called
 * first: it stores the shared KDCReaderWrapper, hides or disables feature buttons by asking the
 * reader what it supports, and then opens the window modally. Each feature button opens its own
 * sub-menu window, owned by this one and given the same wrapper. The factory-default button asks
 * for confirmation and then runs the reset on a background worker while a modal progress window is
 * shown. Closing the window drops the stored wrapper reference.
 */
using ValneNex.Common;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValneNex
{
    public partial class MenuWindow : Window
    {
        #region Member Variables
        /// <summary>
        /// Set only by ShowDialog(owner, wrapper) and cleared on close, so the click handlers rely
        /// on the window having been opened through that overload.
        /// </summary>
        private KDCReaderWrapper _kdcReaderWrapper = null;
        #endregion

        #region Constructor
        public MenuWindow()
        {
            Closing += MenuWindow_Closing;
            InitializeComponent();
        }

        private void MenuWindow_Closing(object sender, CancelEventArgs e)
        {
            _kdcReaderWrapper = null;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// If any capability query throws, the empty catch ends the method before ShowDialog, so
        /// the menu never opens.
        /// </summary>
        public void ShowDialog(Window owner, KDCReaderWrapper kdcReaderWrapper)
        {
            try
            {
                Owner = owner;
                _kdcReaderWrapper = kdcReaderWrapper;

                // The model name is upper-cased here, so a name containing "kdc10" in any letter
                // case also hides the Bluetooth button.
                if (_kdcReaderWrapper.kdcReader.GetKDCModelName().ToUpper().Contains("KDC10"))
                {
                    _btnMenuBluetooth.IsEnabled = false;
                    _btnMenuBluetooth.Visibility = Visibility.Collapsed;
                }

                if (!_kdcReaderWrapper.kdcReader.IsMSRSupported())
                {
                    _btnMenuMSR.IsEnabled = false;
                    _btnMenuMSR.Visibility = Visibility.Collapsed;
                }

                // NFC is hidden only when both the R firmware flag and NFC support are false. For
                // any model other than the four listed, the button stays visible but is enabled
                // only if an NFC module is attached or UHF is supported. The four listed models
                // keep whatever state the button already has.
                if (!_kdcReaderWrapper.IsRFirmwareSupported && !_kdcReaderWrapper.kdcReader.IsNFCSupported())
                {
                    _btnMenuNFC.IsEnabled = false;
                    _btnMenuNFC.Visibility = Visibility.Collapsed;
                }
                else if (!_kdcReaderWrapper.kdcReader.ModelName.Contains("KDC350") && !_kdcReaderWrapper.kdcReader.ModelName.Contains("KDC410") && !_kdcReaderWrapper.kdcReader.ModelName.Contains("KDC420") && !_kdcReaderWrapper.kdcReader.ModelName.Contains("KDC450"))
                {
                    _btnMenuNFC.IsEnabled = (_kdcReaderWrapper.kdcReader.IsNFCModuleAttached() || _kdcReaderWrapper.kdcReader.IsUHFSupported());
                }

                if (!_kdcReaderWrapper.kdcReader.IsUHFSupported())
                {
                    _btnMenuUHF.IsEnabled = false;
                    _btnMenuUHF.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // When UHF is supported, the button stays visible but can only be clicked
                    // while a UHF module is attached.
                    _btnMenuUHF.IsEnabled = _kdcReaderWrapper.kdcReader.IsUHFModuleAttached();
                }




                // The feature is hidden when the Bluetooth firmware string is empty or its first
                // two characters are not "05". A one-character string passes this test and goes on
                // to the numeric check below.
                if (string.IsNullOrEmpty(_kdcReaderWrapper.BTFwVersion) || (_kdcReaderWrapper.BTFwVersion.Length >= 2 && _kdcReaderWrapper.BTFwVersion.Substring(0, 2) != "05"))
                {
                    _btnMenuSocialDistanceFinding.IsEnabled = false;
                    _btnMenuSocialDistanceFinding.Visibility = Visibility.Collapsed;
                }
                else
                {
                    int firmVer = 0;
                    try
                    {
                        // The version string is read as hexadecimal. If it is not valid hex, the
                        // empty catch leaves firmVer at 0, which is below the threshold, so the
                        // button is hidden. For example, "5" parses to 5 and is also hidden.
                        firmVer = Convert.ToInt32(_kdcReaderWrapper.BTFwVersion, 16);
                    }
                    catch
                    {
                    }
                    if (firmVer < 327718)
                    {
                        _btnMenuSocialDistanceFinding.IsEnabled = false;
                        _btnMenuSocialDistanceFinding.Visibility = Visibility.Collapsed;
                    }
                }
                ShowDialog();
            }
            catch(Exception)
            {
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// This runs on the background worker thread. It resets the device only when a reader
        /// exists and reports itself connected, and it swallows any exception so the worker still
        /// completes.
        /// </summary>
        private void SetFactoryDefault()
        {
            try
            {
                if ((_kdcReaderWrapper.kdcReader != null) && _kdcReaderWrapper.kdcReader.IsConnected())
                {
                    _kdcReaderWrapper.kdcReader.SetFactoryDefault();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The work starts from the Loaded event, so the modal progress window is already on screen
        /// before the action runs. ShowDialog blocks the caller until the completion handler closes
        /// the window. The progress window's owner is the application main window, not this menu.
        /// </summary>
        private void ShowProgressWithAction(string text, Action<ProgressWindow> action)
        {
            ProgressWindow loaderWindow = new ProgressWindow()
            {
                Text = text,
            };
            loaderWindow.Loaded += (object w, RoutedEventArgs args) =>
            {
                ProgressWindow progressWindow = (ProgressWindow)w;
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += (object s, DoWorkEventArgs workerArgs) =>
                {
                    // The action runs off the UI thread, so it must not touch WPF controls
                    // directly.
                    action(progressWindow);
                };
                // The BackgroundWorker was created on the UI thread, so this handler runs there
                // and can close the window. It also runs if the action threw. Done is set before
                // Close is called.
                bw.RunWorkerCompleted += (object s, RunWorkerCompletedEventArgs workerArgs) =>
                {
                    progressWindow.Done = true;
                    progressWindow.Close();
                };
                bw.RunWorkerAsync();
            };
            loaderWindow.Owner = App.Current.MainWindow;
            loaderWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            loaderWindow.ShowDialog();
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Each sub-menu is a new window given this menu as owner and the shared wrapper, following
        /// the same pattern as the other menu buttons below.
        /// </summary>
        private void _btnMenuBarcodeSymbologies_Click(object sender, RoutedEventArgs e)
        {
            SymbologyMenu symbologyMenu = new SymbologyMenu();
            symbologyMenu.ShowDialog(this, _kdcReaderWrapper);
        }

        private void _btnMenuBarcodeSymbologiesOptions_Click(object sender, RoutedEventArgs e)
        {
            SymbologyCodeOptionMenu symbologyCodeOptionMenu = new SymbologyCodeOptionMenu();
            symbologyCodeOptionMenu.ShowDialog(this, _kdcReaderWrapper);
        }

        private void _btnMenuScanOptions_Click(object sender, RoutedEventArgs e)
        {
            ScanOptionMenu scanOptionMenu = new ScanOptionMenu();
            scanOptionMenu.ShowDialog(this, _kdcReaderWrapper);
        }

        private void _btnMenuDataProcess_Click(object sender, RoutedEventArgs e)
        {
            DataProcessMenu dataProcessMenu = new DataProcessMenu();
            dataProcessMenu.ShowDialog(this, _kdcReaderWrapper);
        }

        private void _btnMenuBluetooth_Click(object sender, RoutedEventArgs e)
        {
            BluetoothMenu bluetoothMenu = new BluetoothMenu();
            bluetoothMenu.ShowDialog(this, _kdcReaderWrapper);
        }

        private void _btnMenuSystem_Click(object sender, RoutedEventArgs e)
        {
            SystemMenu systemMenu = new SystemMenu();
            systemMenu.ShowDialog(this, _kdcReaderWrapper);
        }

        private void _btnMenuMSR_Click(object sender, RoutedEventArgs e)
        {
            MSRMenu msrMenu = new MSRMenu();
            msrMenu.ShowDialog(this, _kdcReaderWrapper);
        }

        private void _btnMenuNFC_Click(object sender, RoutedEventArgs e)
        {
            NFCMenu nfcMenu = new NFCMenu();
            nfcMenu.ShowDialog(this, _kdcReaderWrapper);
        }

        private void _btnMenuUHF_Click(object sender, RoutedEventArgs e)
        {
            UHFMenu uhfMenu = new UHFMenu();
            uhfMenu.ShowDialog(this, _kdcReaderWrapper);
        }

        private void _btnMenuSocialDistanceFinding_Click(object sender, RoutedEventArgs e)
        {
            SocialDistanceFindingMenu socialDistanceFindingMenu = new SocialDistanceFindingMenu();
            socialDistanceFindingMenu.ShowDialog(this, _kdcReaderWrapper);
        }

        private void _btnMenuFactoryDefault_Click(object sender, RoutedEventArgs e)
        {
            // Any answer other than Yes, including closing the message box, leaves the device
            // unchanged.
            if (MessageBox.Show("Do you want to do Factory settings?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
            {
                return;
            }

            ShowProgressWithAction("Factory default settings being updated...", window =>
            {
                SetFactoryDefault();
            });
        }

        private void _btnCloseKDCMenu_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion
    }
}
