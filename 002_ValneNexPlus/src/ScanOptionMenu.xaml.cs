/*
 * Shows a modal dialog for reading and changing a connected barcode reader's scan settings, with
 * two panels chosen by the wrapper's IsNewTypeByte flag: the HHP panel when it is true and the
 * other panel when it is false. On load the controls get defaults, then a progress window runs
 * GetScanOptionMenu on a background worker. That method reads the device, caches each value in the
 * *Entry fields and pushes them to the controls through the dispatcher. Saving runs the matching
 * Set method the same way; it reads the controls back on the UI thread, writes to the reader only
 * the settings that differ from the cached values, then closes the dialog.
 */
using ElnoTra.KDC.SDK;
using ValneNex.Common;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace ValneNex
{
    public partial class ScanOptionMenu : Window
    {
        #region  HHP SCAN OPTION MENU RANGE ----------------------------------
        /// <summary>
        /// Reading timeout range for the HHP panel, in whole seconds, because GetScanOptionMenu
        /// divides the device's millisecond value by 1000. The constants are exposed through
        /// read-only properties because WPF data binding works on properties, not on constants.
        /// </summary>
        private const int SCAN_READING_TIMEOUT_MIN_HHP = 1;
        private const int SCAN_READING_TIMEOUT_MAX_HHP = 10;
        public int ScanReadingTimeoutMinHHP => SCAN_READING_TIMEOUT_MIN_HHP;
        public int ScanReadingTimeoutMaxHHP => SCAN_READING_TIMEOUT_MAX_HHP;

        /// <summary>
        /// Minimum barcode length range for the HHP panel. The MaxValueLimited and MinValueLimited
        /// handlers further down write these bounds into the text field.
        /// </summary>
        private const int SCAN_MINIMUM_LENGTH_MIN_HHP = 2;
        private const int SCAN_MINIMUM_LENGTH_MAX_HHP = 36;
        public int ScanMinimumLengthMinHHP => SCAN_MINIMUM_LENGTH_MIN_HHP;
        public int ScanMinimumLengthMaxHHP => SCAN_MINIMUM_LENGTH_MAX_HHP;

        #endregion

        #region  11HD SCAN OPTION MENU RANGE ----------------------------------
        /// <summary>
        /// The other panel keeps its own copies of the same ranges. Its text fields start at these
        /// minimums in InitScanOptionMenu.
        /// </summary>
        private const int SCAN_READING_TIMEOUT_MIN = 1;
        private const int SCAN_READING_TIMEOUT_MAX = 10;
        public int ScanReadingTimeoutMin => SCAN_READING_TIMEOUT_MIN;
        public int ScanReadingTimeoutMax => SCAN_READING_TIMEOUT_MAX;

        private const int SCAN_MINIMUM_LENGTH_MIN = 2;
        private const int SCAN_MINIMUM_LENGTH_MAX = 36;
        public int ScanMinimumLengthMin => SCAN_MINIMUM_LENGTH_MIN;
        public int ScanMinimumLengthMax => SCAN_MINIMUM_LENGTH_MAX;

        /// <summary>
        /// Security level exists only on the other panel. The text field holds the integer value of
        /// the SecurityLevel enum, so the 1 to 4 range must match the enum's numeric values.
        /// </summary>
        private const int SCAN_SECURITY_LEVEL_MIN = 1;
        private const int SCAN_SECURITY_LEVEL_MAX = 4;
        public int ScanSecurityLevelMin => SCAN_SECURITY_LEVEL_MIN;
        public int ScanSecurityLevelMax => SCAN_SECURITY_LEVEL_MAX;

        #endregion

        /// <summary>
        /// Option object fetched from the reader, on the other panel's path only. SetScanOptionMenu
        /// flips its two flags on this same object and sends it back, so the other flags it carries
        /// go back as they were read. It stays null on the HHP path, and while it is null the angle
        /// and filter settings are never written.
        /// </summary>
        private KDCBarcodeOption _kdcBarcodeScanOptionEntry = null;
        /// <summary>
        /// Baseline of the values last read from the device. The Set methods compare each control
        /// against these fields and call the reader only for settings that changed. If the read
        /// fails partway, the fields not yet read keep the defaults set at the start of
        /// GetScanOptionMenu.
        /// </summary>
        private int _scanAngleScanOptionEntry = 0;
        private int _scanFilterScanOptionEntry = 0;
        private int _readingTimeoutScanOptionEntry = 0;
        private int _minLengthScanOptionEntry = 0;
        private SecurityLevel _securityLevelScanOptionEntry = SecurityLevel.ONE;
        private bool _autoTriggerModeScanOptionEntry = false;
        private RereadDelay _reReadDelayScanOptionEntry = RereadDelay.CONTINUOUS;
        private bool _scanIfConnectedEntry = false;
        private bool _scanCenteringEntry = false;

        /// <summary>
        /// Item sources for the combo boxes. Each list's position is the value the code stores,
        /// such as scan angle 0 or 1 and the reread delay enum, so the order of the entries
        /// matters.
        /// </summary>
        private ObservableCollection<string> _scanAngleScanOptionList;
        private ObservableCollection<string> _scanFilterScanOptionList;
        private ObservableCollection<string> _reReadDelayScanOptionList;
        private ObservableCollection<string> _reReadDelayScanOptionListHHP;

        /// <summary>
        /// Set only by ShowDialog(owner, wrapper), and it must be non-null before Loaded fires. If
        /// it is null, GetScanOptionMenu's first dereference throws inside its try block, which
        /// shows a warning and closes the dialog.
        /// </summary>
        private KDCReaderWrapper _kdcReaderWrapper = null;

        /// <summary>
        /// Handlers are attached before InitializeComponent. Setting DataContext to the window
        /// itself lets bindings resolve against this instance, including the public range
        /// properties.
        /// </summary>
        public ScanOptionMenu()
        {
            this.Loaded += ScanOptionMenu_Loaded;
            this.Closing += ScanOptionMenu_Closing;

            InitializeComponent();

            this.DataContext = this;
        }

        /// <summary>
        /// Fills the controls with defaults first, so they hold valid values while the device read
        /// runs. The device read then runs off the UI thread behind a modal progress window.
        /// </summary>
        private void ScanOptionMenu_Loaded(object sender, RoutedEventArgs e)
        {
            InitScanOptionMenu();

            ShowProgressWithAction("Getting Scan Option settings...", (window) =>
            {
                GetScanOptionMenu();
            });
        }

        /// <summary>
        /// Drops the wrapper reference and releases the combo box lists when the window closes.
        /// </summary>
        private void ScanOptionMenu_Closing(object sender, CancelEventArgs e)
        {
            _kdcReaderWrapper = null;

            // Detaching ItemsSource before clearing keeps the Clear calls below from raising
            // change notifications into combo boxes that are still bound.
            _comboBoxScanAngle.ItemsSource = null;
            _comboBoxScanFilter.ItemsSource = null;
            _comboBoxScanRereadDelay.ItemsSource = null;
            _comboBoxScanRereadDelayHHP.ItemsSource = null;

            if (_scanAngleScanOptionList != null) { _scanAngleScanOptionList.Clear(); _scanAngleScanOptionList = null; }
            if (_scanFilterScanOptionList != null) { _scanFilterScanOptionList.Clear(); _scanFilterScanOptionList = null; }
            if (_reReadDelayScanOptionList != null) { _reReadDelayScanOptionList.Clear(); _reReadDelayScanOptionList = null; }
            if (_reReadDelayScanOptionListHHP != null) { _reReadDelayScanOptionListHHP.Clear(); _reReadDelayScanOptionListHHP = null; }
        }

        /// <summary>
        /// Entry point callers use to open the dialog. It stores the wrapper and picks which panel
        /// is visible and enabled before the window loads. The parameterless ShowDialog blocks
        /// until the window closes.
        /// </summary>
        public void ShowDialog(Window owner, KDCReaderWrapper kdcReaderWrapper)
        {
            this.Owner = owner;
            this._kdcReaderWrapper = kdcReaderWrapper;

            // The two panels are mutually exclusive. With IsNewTypeByte true the HHP grid is shown
            // and enabled and the other grid is collapsed and disabled; with it false the reverse
            // applies. GetScanOptionMenu applies the same choice again on the UI thread.
            _gridScanOptionHHP.IsEnabled = this._kdcReaderWrapper.IsNewTypeByte;
            _gridScanOptionHHP.Visibility = this._kdcReaderWrapper.IsNewTypeByte ? Visibility.Visible : Visibility.Collapsed;

            _gridScanOption.IsEnabled = !this._kdcReaderWrapper.IsNewTypeByte;
            _gridScanOption.Visibility = this._kdcReaderWrapper.IsNewTypeByte ? Visibility.Collapsed : Visibility.Visible;

            ShowDialog();
        }

        /// <summary>
        /// Creates the combo box lists for both panels and resets every control to a neutral state.
        /// It runs on the UI thread in Loaded, before any device value is known.
        /// </summary>
        private void InitScanOptionMenu()
        {
            _scanAngleScanOptionList = new ObservableCollection<string>();
            _scanAngleScanOptionList.Add("Narrow");
            _scanAngleScanOptionList.Add("Wide");
            _comboBoxScanAngle.ItemsSource = _scanAngleScanOptionList;
            // A SelectedIndex of -1 leaves the combo box with no selection until GetScanOptionMenu
            // sets it from the device.
            _comboBoxScanAngle.SelectedIndex = -1;
            _scanFilterScanOptionList = new ObservableCollection<string>();
            _scanFilterScanOptionList.Add("Normal");
            _scanFilterScanOptionList.Add("High");
            _comboBoxScanFilter.ItemsSource = _scanFilterScanOptionList;
            _comboBoxScanFilter.SelectedIndex = -1;

            // Text fields start at the minimum of their ranges. For example, the reading timeout
            // shows 1 and the minimum length shows 2.
            _txtScanReadingTimeout.Text = SCAN_READING_TIMEOUT_MIN.ToString();
            _txtScanMinLength.Text = SCAN_MINIMUM_LENGTH_MIN.ToString();
            _txtScanSecurityLevel.Text = SCAN_SECURITY_LEVEL_MIN.ToString();
            _chkBoxScanAutoTriggerMode.IsChecked = false;

            // These five entries are indexed by the RereadDelay value: GetScanOptionMenu uses
            // (int)delay as SelectedIndex and the Set methods cast SelectedIndex back to
            // RereadDelay. Reordering this list would change which delay gets written.
            _reReadDelayScanOptionList = new ObservableCollection<string>();
            _reReadDelayScanOptionList.Add("Continuous");
            _reReadDelayScanOptionList.Add("Short");
            _reReadDelayScanOptionList.Add("Medium");
            _reReadDelayScanOptionList.Add("Long");
            _reReadDelayScanOptionList.Add("Extra Long");
            _comboBoxScanRereadDelay.ItemsSource = _reReadDelayScanOptionList;
            _comboBoxScanRereadDelay.SelectedIndex = -1;

            _chkBoxScanIfConnected.IsChecked = false;

            _txtScanReadingTimeoutHHP.Text = SCAN_READING_TIMEOUT_MIN_HHP.ToString();
            _txtScanMinLengthHHP.Text = SCAN_MINIMUM_LENGTH_MIN_HHP.ToString();
            _chkBoxScanAutoTriggerModeHHP.IsChecked = false;

            _reReadDelayScanOptionListHHP = new ObservableCollection<string>();
            _reReadDelayScanOptionListHHP.Add("Continuous");
            _reReadDelayScanOptionListHHP.Add("Short");
            _reReadDelayScanOptionListHHP.Add("Medium");
            _reReadDelayScanOptionListHHP.Add("Long");
            _reReadDelayScanOptionListHHP.Add("Extra Long");
            _comboBoxScanRereadDelayHHP.ItemsSource = _reReadDelayScanOptionListHHP;
            _comboBoxScanRereadDelayHHP.SelectedIndex = -1;

            _chkBoxScanIfConnectedHHP.IsChecked = false;
            _chkBoxScanCenteringHHP.IsChecked = false;

        }

        /// <summary>
        /// Runs on the BackgroundWorker thread. It talks to the reader directly and reaches the
        /// controls only through Dispatcher.BeginInvoke. When the reader is missing or
        /// disconnected, it does nothing visible, and the controls keep the defaults from
        /// InitScanOptionMenu.
        /// </summary>
        private void GetScanOptionMenu()
        {
            try
            {
                if (this._kdcReaderWrapper.kdcReader != null && this._kdcReaderWrapper.kdcReader.IsConnected())
                {
                    // Resets the cache before reading, so values that one branch does not read
                    // keep a known default. For example, the HHP branch leaves the scan angle at 0
                    // and the security level at ONE.
                    _scanAngleScanOptionEntry = 0;
                    _scanFilterScanOptionEntry = 0;
                    _readingTimeoutScanOptionEntry = 0;
                    _minLengthScanOptionEntry = 0;
                    _securityLevelScanOptionEntry = SecurityLevel.ONE;
                    _autoTriggerModeScanOptionEntry = false;
                    _reReadDelayScanOptionEntry = RereadDelay.CONTINUOUS;
                    _scanIfConnectedEntry = false;
                    _scanCenteringEntry = false;

                    // The HHP branch reads scan centering but not the barcode option object or the
                    // security level.
                    if (this._kdcReaderWrapper.IsNewTypeByte)
                    {
                        // The device gives the timeout in milliseconds, and integer division turns
                        // it into seconds for the text field. For example, 5000 becomes 5 and 2500
                        // becomes 2.
                        _readingTimeoutScanOptionEntry = (_kdcReaderWrapper.kdcReader.GetScanTimeout() / 1000);
                        _minLengthScanOptionEntry = _kdcReaderWrapper.kdcReader.GetMinimumBarcodeLength();
                        _autoTriggerModeScanOptionEntry = _kdcReaderWrapper.kdcReader.IsAutoTriggerEnabled();
                        _reReadDelayScanOptionEntry = _kdcReaderWrapper.kdcReader.GetAutoTriggerRereadDelay();
                        _scanIfConnectedEntry = _kdcReaderWrapper.kdcReader.IsScanIfConnectedEnabled();
                        _scanCenteringEntry = _kdcReaderWrapper.kdcReader.IsScanCenteringEnabled();
                    }
                    else
                    {
                        // When GetBarcodeOption returns null, scan angle and filter stay 0 (Narrow
                        // and Normal), and SetScanOptionMenu later skips writing them.
                        _kdcBarcodeScanOptionEntry = _kdcReaderWrapper.kdcReader.GetBarcodeOption();
                        if (_kdcBarcodeScanOptionEntry != null)
                        {
                            // Maps each flag to a combo box index: 1 selects Wide or High, and 0
                            // selects Narrow or Normal.
                            _scanAngleScanOptionEntry = _kdcBarcodeScanOptionEntry.isEnabled(BarcodeOptions.LINEAR_WIDESCANANGLE) ? 1 : 0;
                            _scanFilterScanOptionEntry = _kdcBarcodeScanOptionEntry.isEnabled(BarcodeOptions.LINEAR_HIGHFILTERMODE) ? 1 : 0;
                        }

                        _readingTimeoutScanOptionEntry = (_kdcReaderWrapper.kdcReader.GetScanTimeout() / 1000);
                        _minLengthScanOptionEntry = _kdcReaderWrapper.kdcReader.GetMinimumBarcodeLength();
                        _securityLevelScanOptionEntry = _kdcReaderWrapper.kdcReader.GetSecurityLevel();
                        _autoTriggerModeScanOptionEntry = _kdcReaderWrapper.kdcReader.IsAutoTriggerEnabled();
                        _reReadDelayScanOptionEntry = _kdcReaderWrapper.kdcReader.GetAutoTriggerRereadDelay();
                        _scanIfConnectedEntry = _kdcReaderWrapper.kdcReader.IsScanIfConnectedEnabled();
                    }

                    // The controls belong to the UI thread, so the cached values are applied
                    // through the dispatcher; BeginInvoke queues the update without waiting for
                    // it.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (this._kdcReaderWrapper.IsNewTypeByte)
                        {
                            _gridScanOption.IsEnabled = false;
                            _gridScanOption.Visibility = Visibility.Collapsed;

                            _gridScanOptionHHP.IsEnabled = true;
                            _gridScanOptionHHP.Visibility = Visibility.Visible;

                            _txtScanReadingTimeoutHHP.Text = _readingTimeoutScanOptionEntry.ToString();
                            _txtScanMinLengthHHP.Text = _minLengthScanOptionEntry.ToString();
                            _chkBoxScanAutoTriggerModeHHP.IsChecked = _autoTriggerModeScanOptionEntry;
                            // The enum's numeric value is used directly as the list position,
                            // which works only while the list order matches RereadDelay's values.
                            _comboBoxScanRereadDelayHHP.SelectedIndex = (int)_reReadDelayScanOptionEntry;
                            _chkBoxScanIfConnectedHHP.IsChecked = _scanIfConnectedEntry;
                            _chkBoxScanCenteringHHP.IsChecked = _scanCenteringEntry;
                        }
                        else
                        {
                            _gridScanOptionHHP.IsEnabled = false;
                            _gridScanOptionHHP.Visibility = Visibility.Collapsed;

                            _gridScanOption.IsEnabled = true;
                            _gridScanOption.Visibility = Visibility.Visible;

                            _comboBoxScanAngle.SelectedIndex = _scanAngleScanOptionEntry;
                            _comboBoxScanFilter.SelectedIndex = _scanFilterScanOptionEntry;
                            _txtScanReadingTimeout.Text = _readingTimeoutScanOptionEntry.ToString();
                            _txtScanMinLength.Text = _minLengthScanOptionEntry.ToString();
                            // The security level is shown as its integer value, the form
                            // SetScanOptionMenu parses back with Convert.ToInt32.
                            _txtScanSecurityLevel.Text = ((int)_securityLevelScanOptionEntry).ToString();
                            _chkBoxScanAutoTriggerMode.IsChecked = _autoTriggerModeScanOptionEntry;
                            _comboBoxScanRereadDelay.SelectedIndex = (int)_reReadDelayScanOptionEntry;
                            _chkBoxScanIfConnected.IsChecked = _scanIfConnectedEntry;
                        }
                    }));
                }
            }
            catch (Exception e)
            {
                // Any exception from the reader calls shows its message as a warning and closes
                // the dialog, so no settings can be saved after a failed read.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show(this, e.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    Close();
                }));
            }

            // Runs after both success and failure, and also when the reader is disconnected, as
            // long as a reader object exists.
            if (this._kdcReaderWrapper.kdcReader != null)
            {
                this._kdcReaderWrapper.kdcReader.IsWakeupRequired = true;
            }

            return;
        }

        /// <summary>
        /// Save path for the other panel. It runs on the BackgroundWorker thread, collects the
        /// control values on the UI thread, then sends only the changed settings to the reader.
        /// </summary>
        private void SetScanOptionMenu()
        {
            try
            {
                if (this._kdcReaderWrapper.kdcReader != null && this._kdcReaderWrapper.kdcReader.IsConnected())
                {
                    bool readingDone = false;
                    int scanAngle = 0;
                    int scanFilter = 0;
                    int readingTimeout = 0;
                    int minLength = 0;
                    SecurityLevel securityLevel = SecurityLevel.ONE;
                    bool autoTriggerMode = false;
                    RereadDelay reReadDelay = RereadDelay.CONTINUOUS;
                    bool scanIfConnectedEntry = false;

                    // Invoke is synchronous, so the local variables are filled before the code
                    // below runs.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        scanAngle = _comboBoxScanAngle.SelectedIndex;
                        scanFilter = _comboBoxScanFilter.SelectedIndex;
                        // When the text is empty or not a number, TryParse leaves 0 in the output
                        // variable.
                        int.TryParse(_txtScanReadingTimeout.Text, out readingTimeout);
                        int.TryParse(_txtScanMinLength.Text, out minLength);
                        // Non-numeric text makes Convert.ToInt32 throw a FormatException. The
                        // catch block below handles it, so the warning appears and the dialog
                        // stays open.
                        securityLevel = (SecurityLevel)Convert.ToInt32(_txtScanSecurityLevel.Text);
                        autoTriggerMode = _chkBoxScanAutoTriggerMode.IsChecked.Value;
                        reReadDelay = (RereadDelay)_comboBoxScanRereadDelay.SelectedIndex;
                        scanIfConnectedEntry = _chkBoxScanIfConnected.IsChecked.Value;

                        readingDone = true;
                    }));

                    int timeout = 20 * 100;
                    while (readingDone == false)
                    {
                        Thread.Sleep(100);
                        timeout -= 100;
                        if (timeout <= 0)
                        {
                            break;
                        }
                    }

                    if (_kdcBarcodeScanOptionEntry != null)
                    {
                        if ((scanAngle != _scanAngleScanOptionEntry) || (scanFilter != _scanFilterScanOptionEntry))
                        {
                            // Only an index above 0 counts as Wide or High, so both 0 and -1 (no
                            // selection) disable the flag.
                            if (scanAngle > 0)
                            {
                                _kdcBarcodeScanOptionEntry.Enable(BarcodeOptions.LINEAR_WIDESCANANGLE);
                            }
                            else
                            {
                                _kdcBarcodeScanOptionEntry.Disable(BarcodeOptions.LINEAR_WIDESCANANGLE);
                            }

                            if (scanFilter > 0)
                            {
                                _kdcBarcodeScanOptionEntry.Enable(BarcodeOptions.LINEAR_HIGHFILTERMODE);
                            }
                            else
                            {
                                _kdcBarcodeScanOptionEntry.Disable(BarcodeOptions.LINEAR_HIGHFILTERMODE);
                            }

                            // Both flags are changed on the cached object and sent in one
                            // SetBarcodeOption call, and only when at least one of them changed.
                            _kdcReaderWrapper.kdcReader.SetBarcodeOption(_kdcBarcodeScanOptionEntry);
                        }
                    }

                    // The seconds are converted back to milliseconds. For example, 5 in the field
                    // becomes SetScanTimeout(5000), and it is sent only if it differs from the
                    // value read at load.
                    if (readingTimeout != _readingTimeoutScanOptionEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetScanTimeout((readingTimeout * 1000));
                    }
                    if (minLength != _minLengthScanOptionEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetMinimumBarcodeLength(minLength);
                    }
                    if (securityLevel != _securityLevelScanOptionEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetSecurityLevel(securityLevel);
                    }
                    if (autoTriggerMode != _autoTriggerModeScanOptionEntry)
                    {
                        _kdcReaderWrapper.kdcReader.EnableAutoTrigger(autoTriggerMode);
                    }
                    if (reReadDelay != _reReadDelayScanOptionEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetAutoTriggerRereadDelay(reReadDelay);
                    }
                    if (scanIfConnectedEntry != _scanIfConnectedEntry)
                    {
                        _kdcReaderWrapper.kdcReader.EnableScanIfConnected(scanIfConnectedEntry);
                    }
                }
                // The close is queued after the writes, and also when the reader is disconnected;
                // it is skipped only when an exception is thrown.
                this.Dispatcher.BeginInvoke(new Action(() => { this.Close(); }));
            }
            catch (Exception e)
            {
                // On failure the warning is shown and the dialog stays open. Settings written
                // before the exception remain applied on the reader.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show(this, e.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }));
            }
        }

        /// <summary>
        /// Save path for the HHP panel. It follows the same steps as SetScanOptionMenu, but without
        /// scan angle, scan filter and security level, and with scan centering added. It compares
        /// against the same cached *Entry fields that GetScanOptionMenu filled in its HHP branch.
        /// </summary>
        private void SetScanOptionHHPMenu()
        {
            try
            {
                if (this._kdcReaderWrapper.kdcReader != null && this._kdcReaderWrapper.kdcReader.IsConnected())
                {
                    bool readingDone = false;
                    int readingTimeout = 0;
                    int minLength = 0;
                    bool autoTriggerMode = false;
                    RereadDelay reReadDelay = RereadDelay.CONTINUOUS;
                    bool scanIfConnectedEntry = false;
                    bool scanCenteringEntry = false;

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        int.TryParse(_txtScanReadingTimeoutHHP.Text, out readingTimeout);
                        int.TryParse(_txtScanMinLengthHHP.Text, out minLength);
                        autoTriggerMode = _chkBoxScanAutoTriggerModeHHP.IsChecked.Value;
                        reReadDelay = (RereadDelay)_comboBoxScanRereadDelayHHP.SelectedIndex;
                        scanCenteringEntry = _chkBoxScanCenteringHHP.IsChecked.Value;
                        scanIfConnectedEntry = _chkBoxScanIfConnectedHHP.IsChecked.Value;

                        readingDone = true;
                    }));

                    int timeout = 20 * 100;
                    while (readingDone == false)
                    {
                        Thread.Sleep(100);
                        timeout -= 100;
                        if (timeout <= 0)
                        {
                            break;
                        }
                    }

                    // Same seconds-to-milliseconds conversion as the other panel. For example, 3
                    // becomes 3000.
                    if (readingTimeout != _readingTimeoutScanOptionEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetScanTimeout((readingTimeout * 1000));
                    }
                    if (minLength != _minLengthScanOptionEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetMinimumBarcodeLength(minLength);
                    }
                    if (autoTriggerMode != _autoTriggerModeScanOptionEntry)
                    {
                        _kdcReaderWrapper.kdcReader.EnableAutoTrigger(autoTriggerMode);
                    }
                    if (reReadDelay != _reReadDelayScanOptionEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetAutoTriggerRereadDelay(reReadDelay);
                    }
                    if (scanIfConnectedEntry != _scanIfConnectedEntry)
                    {
                        _kdcReaderWrapper.kdcReader.EnableScanIfConnected(scanIfConnectedEntry);
                    }
                    if (scanCenteringEntry != _scanCenteringEntry)
                    {
                        _kdcReaderWrapper.kdcReader.EnableScanCentering(scanCenteringEntry);
                    }
                }
                this.Dispatcher.BeginInvoke(new Action(() => { this.Close(); }));
            }
            catch (Exception e)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show(this, e.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }));
            }
        }

        /// <summary>
        /// Opens a modal progress window owned by the main application window and runs the action
        /// on a BackgroundWorker once that window has loaded. The call returns only after the
        /// worker finishes and the progress window closes, so the action must reach controls
        /// through the dispatcher.
        /// </summary>
        private void ShowProgressWithAction(string text, Action<ProgressWindow> action)
        {
            var progressWindow = new ProgressWindow
            {
                Text = text,
            };

            progressWindow.Loaded += (w, args) =>
            {
                var wnd = (ProgressWindow)w;

                // The worker is created on the UI thread, so RunWorkerCompleted is raised back on
                // the UI thread, where closing the progress window is allowed.
                var worker = new BackgroundWorker();
                worker.DoWork += (s, workerArgs) => action(wnd);
                worker.RunWorkerCompleted += (s, workerArgs) =>
                {
                    // Sets Done on the progress window before closing it.
                    wnd.Done = true;
                    wnd.Close();
                };

                worker.RunWorkerAsync();
            };

            // The progress window is owned by the main window, not by this dialog.
            progressWindow.Owner = Application.Current.MainWindow;
            progressWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            progressWindow.ShowDialog();
        }

        /// <summary>
        /// When MinValueLimited is raised, the field is set to the upper bound (10); the
        /// MaxValueLimited handler below sets it to the lower bound (1).
        /// </summary>
        private void _txtScanReadingTimeout_MinValueLimited(object sender, EventArgs e)
        {
            this._txtScanReadingTimeout.Text = SCAN_READING_TIMEOUT_MAX.ToString();
        }

        private void _txtScanReadingTimeout_MaxValueLimited(object sender, EventArgs e)
        {
            this._txtScanReadingTimeout.Text = SCAN_READING_TIMEOUT_MIN.ToString();
        }

        /// <summary>
        /// Same pattern for the minimum length: the lower-limit event writes 36 and the upper-limit
        /// event writes 2.
        /// </summary>
        private void _txtScanMinLength_MinValueLimited(object sender, EventArgs e)
        {
            this._txtScanMinLength.Text = SCAN_MINIMUM_LENGTH_MAX.ToString();
        }

        private void _txtScanMinLength_MaxValueLimited(object sender, EventArgs e)
        {
            this._txtScanMinLength.Text = SCAN_MINIMUM_LENGTH_MIN.ToString();
        }

        /// <summary>
        /// Same pattern for the security level: the lower-limit event writes 4 and the upper-limit
        /// event writes 1.
        /// </summary>
        private void _txtScanSecurityLevel_MinValueLimited(object sender, EventArgs e)
        {
            this._txtScanSecurityLevel.Text = SCAN_SECURITY_LEVEL_MAX.ToString();
        }

        private void _txtScanSecurityLevel_MaxValueLimited(object sender, EventArgs e)
        {
            this._txtScanSecurityLevel.Text = SCAN_SECURITY_LEVEL_MIN.ToString();
        }


        /// <summary>
        /// Runs SetScanOptionMenu behind the progress window; that method closes this dialog when
        /// it succeeds.
        /// </summary>
        private void _btnSaveScanOption_Click(object sender, RoutedEventArgs e)
        {
            ShowProgressWithAction("Scan Option settings being updated...", (window) =>
            {
                SetScanOptionMenu();
            });
        }

        /// <summary>
        /// Closes without writing anything to the reader.
        /// </summary>
        private void _btnCancelScanOption_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// HHP timeout field follows the same pattern: the lower-limit event writes 10 and the
        /// upper-limit event writes 1.
        /// </summary>
        private void _txtScanReadingTimeoutHHP_MinValueLimited(object sender, EventArgs e)
        {
            this._txtScanReadingTimeoutHHP.Text = SCAN_READING_TIMEOUT_MAX_HHP.ToString();
        }

        private void _txtScanReadingTimeoutHHP_MaxValueLimited(object sender, EventArgs e)
        {
            this._txtScanReadingTimeoutHHP.Text = SCAN_READING_TIMEOUT_MIN_HHP.ToString();
        }


        /// <summary>
        /// HHP minimum length field: the lower-limit event writes 36 and the upper-limit event
        /// writes 2.
        /// </summary>
        private void _txtScanMinLengthHHP_MinValueLimited(object sender, EventArgs e)
        {
            this._txtScanMinLengthHHP.Text = SCAN_MINIMUM_LENGTH_MAX_HHP.ToString();
        }

        private void _txtScanMinLengthHHP_MaxValueLimited(object sender, EventArgs e)
        {
            this._txtScanMinLengthHHP.Text = SCAN_MINIMUM_LENGTH_MIN_HHP.ToString();
        }

        private void _txtPartialDisplayStartPosition_MinValueLimited(object sender, EventArgs e)
        {
        }

        private void _txtPartialDisplayStartPosition_MaxValueLimited(object sender, EventArgs e)
        {
        }

        private void _txtPartialDisplayLength_MinValueLimited(object sender, EventArgs e)
        {
        }

        private void _txtPartialDisplayLength_MaxValueLimited(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs SetScanOptionHHPMenu behind the progress window; that method closes this dialog
        /// when it succeeds.
        /// </summary>
        private void _btnSaveScanOptionHHP_Click(object sender, RoutedEventArgs e)
        {
            ShowProgressWithAction("Scan Option HHP settings being updated...", (window) =>
            {
                SetScanOptionHHPMenu();
            });
        }

        /// <summary>
        /// Closes the HHP panel's dialog without writing anything to the reader.
        /// </summary>
        private void _btnCancelScanOptionHHP_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }

}
