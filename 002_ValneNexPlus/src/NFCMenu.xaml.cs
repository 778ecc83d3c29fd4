using ElnoTra.KDC.SDK;
using ValneNex.Common;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace ValneNex
{
    public partial class NFCMenu : Window
    {
        /// <summary>
        /// Values last read from the reader. SetNFCMenu compares against them so only changed
        /// settings are sent.
        /// </summary>
        private bool _powerNFCMenuEntry;
        private bool _uidOnlyNFCMenuEntry;
        private NFCDataFormat _dataFormatNFCMenuEntry;
        private System.Collections.ObjectModel.ObservableCollection<string> _dataFormatNFCMenuList;
        private System.Collections.ObjectModel.ObservableCollection<string> _uidOnlyNFCMenuList;
        private KDCReaderWrapper _kdcReaderWrapper;

        public NFCMenu()
        {
            Loaded += NFCMenu_Loaded;
            Closing += NFCMenu_Closing;

            InitializeComponent();
        }

        private void NFCMenu_Loaded(object sender, RoutedEventArgs e)
        {
            // NFC menu initialization
            InitNFCMenu();

            // Runs after InitNFCMenu so the combo boxes already have items when the read sets
            // their selection.
            ShowProgressWithAction("Getting NFC settings...", (window) =>
            {
                // Request a current NFC setting for each selection option. 
                GetNFCMenu();
            });
        }

        private void NFCMenu_Closing(object sender, CancelEventArgs e)
        {
            // Return the prop assigned in ValneNexMainWindow to use here back to null for a new use
            _kdcReaderWrapper = null;

            // Reset all controls and refresh the windows
            _comboBoxNFCDataFormat.ItemsSource = null;
            // ItemsSource is detached first so clearing the lists below does not update the combo
            // boxes.
            _comboBoxNFCUIDOnly.ItemsSource = null;

            if (_dataFormatNFCMenuList != null)
            {
                _dataFormatNFCMenuList.Clear();
                _dataFormatNFCMenuList = null;
            }

            if (_uidOnlyNFCMenuList!= null)
            {
                _uidOnlyNFCMenuList.Clear();
                _uidOnlyNFCMenuList = null;
            }
        }

        public void ShowDialog(Window owner, KDCReaderWrapper kdcReaderWrapper)
        {
            // Make NFC menu window be as owned by the main window, ValneNexMainWindow so that
            // display can be centered based onto the of the display area of the main window.
            Owner = owner;

            // A new reference to KDCReader access. Will be assigned back to null once the window closes
            _kdcReaderWrapper = kdcReaderWrapper;
            
            // The wrapper must be assigned before this call, because showing the window raises
            // Loaded, which reads through it.
            ShowDialog();
        }

        private void InitNFCMenu()
        {
            // Initialize NFC power check box to be unchecked
            _chkBoxNFCPower.IsChecked = false;

            // Initialize NFC Data Format combo box
            _dataFormatNFCMenuList = new System.Collections.ObjectModel.ObservableCollection<string>();
            // Order matters. SetNFCMenu casts the selected index straight to NFCDataFormat, and
            // GetNFCMenu maps NDEF_PAYLOAD to index 1 and anything else to 0.
            _dataFormatNFCMenuList.Add("Packet data");
            _dataFormatNFCMenuList.Add("Data only");

            _comboBoxNFCDataFormat.ItemsSource = _dataFormatNFCMenuList;
            // Left unselected until the reader's values arrive.
            _comboBoxNFCDataFormat.SelectedIndex = -1;

            // Initialize NFC UID Only combo box
            _uidOnlyNFCMenuList = new System.Collections.ObjectModel.ObservableCollection<string>();
            // Index 1 means enabled. The read maps true to 1 and the save tests for index 1.
            _uidOnlyNFCMenuList.Add("Disabled");
            _uidOnlyNFCMenuList.Add("Enabled");

            _comboBoxNFCUIDOnly.ItemsSource = _uidOnlyNFCMenuList;
            _comboBoxNFCUIDOnly.SelectedIndex = -1;
        }

        /// <summary>
        /// Runs on the background worker. Values are stored in fields first so the posted UI update
        /// can read them.
        /// </summary>
        private void GetNFCMenu()
        {
            try
            {
                // Verify the reader is initialized
                if (_kdcReaderWrapper.kdcReader != null && _kdcReaderWrapper.kdcReader.IsConnected())
                {
                    // Get a power condition of NFC from AT command
                    _powerNFCMenuEntry = _kdcReaderWrapper.kdcReader.IsNFCPowerEnabled();

                    // Get a data format in NFC data form AT command
                    _dataFormatNFCMenuEntry = _kdcReaderWrapper.kdcReader.GetNFCDataFormat();

                    // Get UID Only condition of NFC from AT command
                    _uidOnlyNFCMenuEntry = _kdcReaderWrapper.kdcReader.IsNFCUIDOnlyEnabled();

                    // Update UI with the current settings
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Set NFC power
                        _chkBoxNFCPower.IsChecked = _powerNFCMenuEntry;

                        // Set NFC data format
                        _comboBoxNFCDataFormat.SelectedIndex = (_dataFormatNFCMenuEntry == NFCDataFormat.NDEF_PAYLOAD ? 1 : 0);

                        // Set NFC UID Only mode
                        _comboBoxNFCUIDOnly.SelectedIndex = (_uidOnlyNFCMenuEntry ? 1 : 0);
                    }));
                }
            }
            catch (Exception ex)
            {
                // On failure, the message is posted to the UI thread and the NFC menu closes.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show(this, ex.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    Close();
                }));
            }

            if (_kdcReaderWrapper.kdcReader != null)
            {
                // Outside the try, so this is set after every read attempt, whether or not it
                // succeeded.
                _kdcReaderWrapper.kdcReader.IsWakeupRequired = true;
            }
        }

        /// <summary>
        /// Runs on the background worker. It reads the controls on the UI thread, sends only
        /// settings that changed, and closes the menu when done.
        /// </summary>
        private void SetNFCMenu()
        {
            try
            {
                // Verify the reader is initialized
                if (_kdcReaderWrapper.kdcReader != null && _kdcReaderWrapper.kdcReader.IsConnected())
                {
                    bool readingDone = false;
                    bool powerNFCMenuEntryNew = false;
                    bool uidOnlyNFCMenuEntryNew = false;
                    // These defaults are used if the UI read has not completed.
                    NFCDataFormat dataFormatNFCMenuEntryNew = NFCDataFormat.NDEF_PAYLOAD_PACKET;

                    // Get all parameters for updating
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        powerNFCMenuEntryNew = _chkBoxNFCPower.IsChecked.Value;
                        dataFormatNFCMenuEntryNew = (NFCDataFormat)_comboBoxNFCDataFormat.SelectedIndex;
                        uidOnlyNFCMenuEntryNew = (_comboBoxNFCUIDOnly.SelectedIndex == 1);

                        readingDone = true;
                    }));

                    // Dispatcher.Invoke returns after the delegate runs. The loop waits at most
                    // 2000 ms in 100 ms steps, 20 sleeps.
                    int wait = 2000;
                    while (!readingDone)
                    {
                        Thread.Sleep(100);
                        wait -= 100;
                        if (wait <= 0)
                        {
                            break;
                        }
                    }

                    // NFC power
                    if (powerNFCMenuEntryNew != _powerNFCMenuEntry)
                    {
                        // Only sent when the value differs from what was read, which avoids
                        // needless commands to the reader.
                        _kdcReaderWrapper.kdcReader.EnableNFCPower(powerNFCMenuEntryNew);
                    }

                    // NFC data format
                    if (dataFormatNFCMenuEntryNew != _dataFormatNFCMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetNFCDataFormat(dataFormatNFCMenuEntryNew);
                    }

                    // NFC UID Only
                    if (uidOnlyNFCMenuEntryNew != _uidOnlyNFCMenuEntry)
                    {
                        // UID-only mode has separate enable and disable calls rather than a bool
                        // setter.
                        if (uidOnlyNFCMenuEntryNew)
                        {
                            _kdcReaderWrapper.kdcReader.EnableNFCUIDOnly();
                        }
                        else
                        {
                            _kdcReaderWrapper.kdcReader.DisableNFCUIDOnly();
                        }
                    }
                }

                // NFC setting is done so close the NFC setting window
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Also reached when the reader is not connected, so the menu then closes
                    // without sending anything.
                    Close();
                }));
            }
            catch (Exception ex)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // On failure the menu stays open, so the user can retry or cancel.
                    MessageBox.Show(this, ex.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }));
            }
        }

        private void ShowProgressWithAction(string text, Action<ProgressWindow> action)
        {
            ProgressWindow pw = new ProgressWindow() { Text = text };

            pw.Loaded += (w, args) =>
            {
                ProgressWindow window = (ProgressWindow)w;

                BackgroundWorker bgWork = new BackgroundWorker();
                bgWork.DoWork += (s, workerArgs) =>
                {
                    action(window);
                };
                bgWork.RunWorkerCompleted += (s, workerArgs) =>
                {
                    window.Done = true;
                    window.Close();
                };
                bgWork.RunWorkerAsync();
            };

            // Owned by the application main window, so it centers there rather than over this
            // menu.
            pw.Owner = Application.Current.MainWindow;
            pw.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            pw.ShowDialog();
        }

        /// <summary>
        /// Handling of "save" button click on the popup window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _btnSaveNFC_Click(object sender, RoutedEventArgs e)
        {
            ShowProgressWithAction("NFC settings being updated...", (window) =>
            {
                // Set a new NFC setting to reader
                SetNFCMenu();
            });
        }

        /// <summary>
        /// Handling of "cancel" button click on the popup window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _btnCancelNFC_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
