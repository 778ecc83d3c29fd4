/*
 * Edits the synchronization settings of barcode readers in a modal window. The caller picks one of
 * two ShowDialog overloads. With AppData, it edits shared settings that are applied on save to
 * every reader in the list that is selected and connected. With KDCSettings, it edits the settings
 * of the one reader at the given index. On Loaded the controls are reset to defaults and then
 * filled from the stored KTSettings, with the wedge options taken from the reader's data process
 * mode. Save writes the controls back into the same settings, pushes them to the readers, stores
 * AppData and closes.
 */
using ElnoTra.KDC.SDK;
using ValneNex.Common;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Data;
using Setup;

namespace ValneNex
{
    /// <summary>
    /// Interaction logic for SynchronizationWindow.xaml
    /// </summary>
    public partial class SynchronizationWindow : Window
    {
        #region Form Fields

        /// <summary>
        /// Lower and upper bounds for the four numeric step inputs. They are published through the
        /// properties below so the XAML can bind to them, and the MinValueLimited and
        /// MaxValueLimited handlers use them to wrap values around.
        /// </summary>
        private const int DELAY_BETWEEN_BARCODES_MIN = 0;
        private const int DELAY_BETWEEN_BARCODES_MAX = 5000;
        private const int DELAY_BETWEEN_FIELDS_MIN = 0;
        private const int DELAY_BETWEEN_FIELDS_MAX = 2000;
        private const int DELAY_BETWEEN_CHARACTERS_MIN = 0;
        private const int DELAY_BETWEEN_CHARACTERS_MAX = 30;
        private const int SYNCH_START_DELAY_MIN = 0;
        private const int SYNCH_START_DELAY_MAX = 10;

        private KDCReader _reader;
        private ObservableCollection<KDCReaderWrapper> _wrapperList;
        private AppData _appData;
        private KDCSettings _kdcSettings;
        /// <summary>
        /// True when the dialog was opened with AppData, so one set of settings goes to all
        /// selected, connected readers. False when it was opened with KDCSettings for a single
        /// reader.
        /// </summary>
        private bool _commonSettings;
        /// <summary>
        /// Position of the target reader in _wrapperList. The default of -1 means no reader is
        /// known. GetSynchronizationSettings then skips reading the process mode and the
        /// application options, and every -1 check depends on this default.
        /// </summary>
        private int _wrapperIndex = -1;

        private static object connectedKDCListLock = new object();

        #endregion

        #region Properties

        /// <summary>
        /// Item sources for the six combo boxes. InitSynchronizationSettings creates and fills
        /// them, GetSynchronizationSettings refills the application list, and Closing empties them
        /// and sets them to null.
        /// </summary>
        private ObservableCollection<String> _synchUserAppList { get; set; }
        private ObservableCollection<String> _synchAttachSerialNumberPos { get; set; }
        private ObservableCollection<String> _synchDataOrder { get; set; }
        private ObservableCollection<String> _synchDataDelimiter { get; set; }
        private ObservableCollection<String> _synchRecordDelimiter { get; set; }
        private ObservableCollection<String> _synchAttachQuantityPos { get; set; }

        /// <summary>
        /// Read-only views of the range constants. They work as binding targets only because the
        /// constructor sets DataContext to this window.
        /// </summary>
        public int DelayBetweenBarcodesMin { get { return DELAY_BETWEEN_BARCODES_MIN; } }
        public int DelayBetweenBarcodesMax { get { return DELAY_BETWEEN_BARCODES_MAX; } }
        public int DelayBetweenFieldsMin { get { return DELAY_BETWEEN_FIELDS_MIN; } }
        public int DelayBetweenFieldsMax { get { return DELAY_BETWEEN_FIELDS_MAX; } }
        public int DelayBetweenCharactersMin { get { return DELAY_BETWEEN_CHARACTERS_MIN; } }
        public int DelayBetweenCharactersMax { get { return DELAY_BETWEEN_CHARACTERS_MAX; } }
        public int SynchStartDelayMin { get { return SYNCH_START_DELAY_MIN; } }
        public int SynchStartDelayMax { get { return SYNCH_START_DELAY_MAX; } }

        #endregion // Properties

        #region Constructor

        /// <summary>
        /// The Loaded and Closing handlers are attached before InitializeComponent. DataContext is
        /// pointed at the window itself so the XAML can bind to the Min and Max properties.
        /// </summary>
        public SynchronizationWindow()
        {
            Loaded += SynchronizationWindow_Loaded;
            Closing += SynchronizationWindow_Closing;

            this.InitializeComponent();
            this.DataContext = this;
        }

        #endregion // Constructor

        #region Event Handlers

        /// <summary>
        /// Loaded fires inside ShowDialog, after an overload has set _appData or _kdcSettings. The
        /// defaults are applied first, so any value the stored settings do not cover keeps a known
        /// state.
        /// </summary>
        private void SynchronizationWindow_Loaded(object sender, RoutedEventArgs e)
        {
            InitSynchronizationSettings();

            // The background worker only queues the work onto the window's dispatcher, because
            // GetSynchronizationSettings reads and writes controls and must run on the UI thread.
            // _appData takes precedence over _kdcSettings. If both are null, the controls keep
            // their defaults.
            ShowProgressWithAction("Getting Synchronization settings...", (window) =>
            {
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (_appData != null)
                    {
                        GetSynchronizationSettings(ref _appData.ktSettings);
                    }
                    else if (_kdcSettings != null)
                    {
                        GetSynchronizationSettings(ref _kdcSettings.ktSettings);
                    }
                }));
            });
        }

        /// <summary>
        /// Releases every reference the window holds once it is closing.
        /// </summary>
        private void SynchronizationWindow_Closing(object sender, CancelEventArgs e)
        {
            _reader = null;
            _wrapperList = null;
            _appData = null;
            _kdcSettings = null;

            // The combo boxes are detached before their lists are cleared, so clearing the lists
            // does not reach the controls.
            _comboBoxSynchDestUserApp.ItemsSource = null;
            _comboBoxSynchAttachSerialNumberPos.ItemsSource = null;
            _comboBoxSynchDataOrder.ItemsSource = null;
            _comboBoxSynchDataDelimiter.ItemsSource = null;
            _comboBoxSynchRecordDelimiter.ItemsSource = null;
            _comboBoxSynchAttachQuantityPos.ItemsSource = null;

            if (_synchUserAppList != null)
            {
                _synchUserAppList.Clear();
                _synchUserAppList = null;
            }

            if (_synchAttachSerialNumberPos != null)
            {
                _synchAttachSerialNumberPos.Clear();
                _synchAttachSerialNumberPos = null;
            }

            if (_synchDataOrder != null)
            {
                _synchDataOrder.Clear();
                _synchDataOrder = null;
            }

            if (_synchDataDelimiter != null)
            {
                _synchDataDelimiter.Clear();
                _synchDataDelimiter = null;
            }

            if (_synchRecordDelimiter != null)
            {
                _synchRecordDelimiter.Clear();
                _synchRecordDelimiter = null;
            }

            if (_synchAttachQuantityPos != null)
            {
                _synchAttachQuantityPos.Clear();
                _synchAttachQuantityPos = null;
            }
        }

        #endregion // Event Handlers

        #region Functions

        /// <summary>
        /// Opens the dialog for shared settings. All fields must be assigned before the blocking
        /// ShowDialog call, because the Loaded handler reads them. _kdcSettings stays null, so
        /// loading and saving both use appData.ktSettings.
        /// </summary>
        public void ShowDialog(Window owner, ObservableCollection<KDCReaderWrapper> wrapperList, int wrapperIndex, AppData appData)
        {
            _commonSettings = true;

            Owner = owner;
            _wrapperList = wrapperList;
            _wrapperIndex = wrapperIndex;
            _appData = appData;
            ShowDialog();
        }

        /// <summary>
        /// Opens the dialog for the settings of the single reader at wrapperIndex. wrapperIndex
        /// must be a valid index into wrapperList, or the BLE check throws before the window is
        /// shown.
        /// </summary>
        public void ShowDialog(Window owner, ObservableCollection<KDCReaderWrapper> wrapperList, int wrapperIndex, KDCSettings kdcSettings)
        {
            _commonSettings = false;

            Owner = owner;
            _wrapperList = wrapperList;
            _wrapperIndex = wrapperIndex;
            _kdcSettings = kdcSettings;

            // DO NOT allow burst mode for BLE connection
            if (_wrapperList[wrapperIndex].deviceClass == DeviceClass.BLE)
            {
                // Burst mode is cleared in the stored settings before the window opens. When
                // GetSynchronizationSettings later reloads the burst check box from these
                // settings, it stays unchecked. Nothing re-enables it, so it also stays disabled
                // for this window.
                _kdcSettings.ktSettings.synchronizationSettings.burstModeSync = false;
                _chkBoxSynchMethodBurst.IsChecked = false;
                _chkBoxSynchMethodBurst.IsEnabled = false;
            }

            ShowDialog();
        }

        /// <summary>
        /// Resets every control to a neutral default before the stored settings are applied. Each
        /// combo box gets its fixed list with nothing selected (-1).
        /// </summary>
        private void InitSynchronizationSettings()
        {
            _synchUserAppList = new ObservableCollection<String>();
            _comboBoxSynchDestUserApp.ItemsSource = _synchUserAppList;

            _chkBoxSynchPCTime.IsChecked = false;

            _txtDelayBetweenBarcodes.StepSize = 50;
            // Typing is blocked in the inner text boxes, so the value changes only through the
            // step controls and the code paths in this window. This keeps the text numeric for the
            // Convert.ToUInt32 calls in SaveSynchronizationSettings. Barcode and field delays move
            // in steps of 50.
            _txtDelayBetweenBarcodes._txtBox_input.IsReadOnly = true;
            _txtDelayBetweenBarcodes.Text = 0.ToString();

            _txtDelayBetweenFields.StepSize = 50;
            _txtDelayBetweenFields._txtBox_input.IsReadOnly = true;
            _txtDelayBetweenFields.Text = 0.ToString();

            _txtDelayBetweenCharacters._txtBox_input.IsReadOnly = true;
            _txtDelayBetweenCharacters.Text = 0.ToString();

            _txtSynchStartDelay._txtBox_input.IsReadOnly = true;
            _txtSynchStartDelay.Text = 0.ToString();

            _chkBoxSynchAttachTimestamp.IsChecked = false;
            _chkBoxSynchAttachBarcodeType.IsChecked = false;
            _chkBoxSynchAttachSerialNumber.IsChecked = false;

            _txtSynchPrefix.Text = string.Empty;
            _txtSynchSuffix.Text = string.Empty;
            // Prefix and suffix are limited to 30 characters, the value of
            // DELAY_BETWEEN_CHARACTERS_MAX.
            _txtSynchPrefix.MaxLength = DELAY_BETWEEN_CHARACTERS_MAX;
            _txtSynchSuffix.MaxLength = DELAY_BETWEEN_CHARACTERS_MAX;

            _chkBoxSynchNonCompliantData.IsChecked = false;
            _chkBoxSynchConsolidateSteps.IsChecked = false;
            _chkBoxSynchAttachQuantity.IsChecked = false;
            _chkBoxSynchAttachZeroQuantity.IsChecked = false;
            // The zero-quantity option can only be used while attach-quantity is checked. The same
            // rule is kept in the Attach Quantity click handler and when the settings load.
            _chkBoxSynchAttachZeroQuantity.IsEnabled = (bool)_chkBoxSynchAttachQuantity.IsChecked;
            _chkBoxSynchAttachMasterSlave.IsChecked = false;

            // The position of each entry is the value written to and read from settings.
            // SelectedIndex is cast to and from the SerialNumberLocation, DataOrder,
            // DataDelimiter, RecordDelimiter and AttachQuantityLocation enums. Reordering or
            // inserting entries changes which stored value each one maps to.
            _synchAttachSerialNumberPos = new ObservableCollection<String>();
            _synchAttachSerialNumberPos.Add("End of Record");
            _synchAttachSerialNumberPos.Add("Start of Record");
            _comboBoxSynchAttachSerialNumberPos.ItemsSource = _synchAttachSerialNumberPos;
            _comboBoxSynchAttachSerialNumberPos.SelectedIndex = -1;

            _synchDataOrder = new ObservableCollection<String>();
            _synchDataOrder.Add("<Type><Data><Timestamp>");
            _synchDataOrder.Add("<Type><Timestamp><Data>");
            _synchDataOrder.Add("<Data><Type><Timestamp>");
            _synchDataOrder.Add("<Data><Timestamp><Type>");
            _synchDataOrder.Add("<Timestamp><Data><Type>");
            _synchDataOrder.Add("<Timestamp><Type><Data>");
            _comboBoxSynchDataOrder.ItemsSource = _synchDataOrder;
            _comboBoxSynchDataOrder.SelectedIndex = -1;

            _synchDataDelimiter = new ObservableCollection<String>();
            _synchDataDelimiter.Add("Tab");
            _synchDataDelimiter.Add("Space");
            _synchDataDelimiter.Add("Comma");
            _synchDataDelimiter.Add("Semicolon");
            _synchDataDelimiter.Add("Pipe");
            _comboBoxSynchDataDelimiter.ItemsSource = _synchDataDelimiter;
            _comboBoxSynchDataDelimiter.SelectedIndex = -1;

            _synchRecordDelimiter = new ObservableCollection<String>();
            _synchRecordDelimiter.Add("None");
            _synchRecordDelimiter.Add("LF(\\n)");
            _synchRecordDelimiter.Add("CR(\\r)");
            _synchRecordDelimiter.Add("Tab(\\t)");
            _synchRecordDelimiter.Add("CR(\\r) & LF(\\n)");
            _comboBoxSynchRecordDelimiter.ItemsSource = _synchRecordDelimiter;
            _comboBoxSynchRecordDelimiter.SelectedIndex = -1;

            _synchAttachQuantityPos = new ObservableCollection<String>();
            _synchAttachQuantityPos.Add("End of Field");
            _synchAttachQuantityPos.Add("Start of Field");
            _comboBoxSynchAttachQuantityPos.ItemsSource = _synchAttachQuantityPos;
            _comboBoxSynchAttachQuantityPos.SelectedIndex = -1;
        }

        /// <summary>
        /// Copies the stored settings into the controls. Wedge flags are rewritten in settings from
        /// the reader's process mode and then stored, and in single-reader mode the reader's
        /// settings are replaced. Any exception shows a warning and closes the window, so a failure
        /// here never leaves a half-filled dialog open.
        /// </summary>
        private void GetSynchronizationSettings(ref KTSettings settings)
        {
            try
            {
                int userApplicationIndex = -1;
                int selectedUserApplicationIndex = 0;

                // The process snapshot is taken once and used to build the user-application list
                // below.
                Process[] processes = Process.GetProcesses();

                // Destination
                _btnSynchDestFile.IsChecked = settings.dataDestination == DataDestination.File;
                _txtSynchDestFile.IsEnabled = settings.dataDestination == DataDestination.File;
                _txtSynchDestFile.Text = settings.specifiedFile;
                _btnSynchDestFileBrowse.IsEnabled = (settings.dataDestination == DataDestination.File);

                _btnSynchDestInternalViewer.IsChecked = settings.dataDestination == DataDestination.Internal;
                _btnSynchDestActiveWindow.IsChecked = settings.dataDestination == DataDestination.Active;
                _btnSynchDestExcel.IsChecked = settings.dataDestination == DataDestination.Excel;
                _btnSynchDestNotepad.IsChecked = settings.dataDestination == DataDestination.Notepad;
                _btnSynchDestUserApp.IsChecked = settings.dataDestination == DataDestination.Application;
                _comboBoxSynchDestUserApp.IsEnabled = (settings.dataDestination == DataDestination.Application);

                // The list is reused and cleared when it already exists, so the combo box's
                // ItemsSource set in InitSynchronizationSettings stays bound.
                if (_synchUserAppList == null)
                {
                    _synchUserAppList = new ObservableCollection<String>();
                }
                else
                {
                    _synchUserAppList.Clear(); 
                }
                
                // Only processes with a non-empty main window title are listed, minus one excluded
                // title, and a leading '*' is stripped. userApplicationIndex counts only the
                // titles added, so it matches the list position. For example, titles "", "A" and
                // "*B" with a stored name of "B" give list [A, B] and selection 1. When the same
                // title appears more than once, the last match wins. When nothing matches, the
                // first entry is selected.
                foreach (Process process in processes)
                {
                    string title = process.MainWindowTitle;
                    if (!string.IsNullOrEmpty(title) && !title.Equals("Microsoft Text Input Application"))
                    {
                        if (title[0].Equals('*')) // Visual Studio is inserting * to modified project title.
                        {
                            title = title.Substring(1);
                        }
                        _synchUserAppList.Add(title);

                        userApplicationIndex++;
                        if (title == settings.userDefineApplication)
                        {
                            selectedUserApplicationIndex = userApplicationIndex;
                        }
                    }
                }
                if (_synchUserAppList.Count > 0)
                {
                    _comboBoxSynchDestUserApp.SelectedIndex = selectedUserApplicationIndex;
                }
                // Forces the combo box's default view to refresh after the list was rebuilt.
                CollectionViewSource.GetDefaultView(_synchUserAppList).Refresh();

                // Method
                _chkBoxUseCopyAndPasteWedging.IsEnabled = false; // The functionality will be supported in next version. So, always false.
                settings.synchronizationSettings.wedgeWithCopyPaste = false; // The functionality will be supported in next version. So, always false.

                _chkBoxSynchMethodBurst.IsChecked = settings.synchronizationSettings.burstModeSync;
                _chkBoxSynchMethodNormalData.IsChecked = settings.applicationSettings.syncNormalData;
                _chkBoxSynchMethodAppData.IsChecked = settings.applicationSettings.syncApplicationData;
                _chkBoxSynchMethodClearMemory.IsChecked = settings.synchronizationSettings.eraseDataFile;
                _chkBoxSynchMethodAuto.IsChecked = settings.synchronizationSettings.autoSyncWhenConnected;
                _chkBoxSynchMethodBeep.IsChecked = settings.synchronizationSettings.beepWhileSync;
                _chkBoxSynchMethodAppend.IsChecked = settings.applicationSettings.appendDataToFile;
                _chkBoxSeparateDateAndTime.IsChecked = settings.applicationSettings.separateDateTime;
                _chkBoxUseCopyAndPasteWedging.IsChecked = settings.synchronizationSettings.wedgeWithCopyPaste;
                _chkBoxDontSendCRb4SyncToExcel.IsChecked = settings.applicationSettings.doNotSendCR;

                // Every wedge control is disabled here and none is re-enabled below. The check
                // boxes only show the mode the reader reports; the user cannot change it in this
                // window.
                DataProcess processMode = DataProcess.WEDGE_ONLY;
                _grpWedgeMethod.IsEnabled = false;

                _chkBoxWedgeEnable.IsEnabled = false;
                _chkBoxWedgeEnable.IsChecked = false;

                _chkBoxWedgeKeepScannedData.IsEnabled = false;
                _chkBoxWedgeKeepScannedData.IsChecked = false;

                _chkBoxWedgeKeepScannedDataIfSent.IsEnabled = false;
                _chkBoxWedgeKeepScannedDataIfSent.IsChecked = false;

                _chkBoxWedgeKeepScannedDataIfNotSent.IsEnabled = false;
                _chkBoxWedgeKeepScannedDataIfNotSent.IsChecked = false;

                // With a known reader, the four wedge flags are cleared and then set from the
                // reader's mode. WEDGE_ONLY gives wedge. WEDGE_STORE_ALWAYS gives wedge and keep.
                // STORE_ONLY gives keep. STORE_IF_SENT gives wedge and keep-if-sent.
                // STORE_IF_NOT_SENT gives wedge and keep-if-not-sent. Any other mode leaves all
                // four cleared.
                if (_wrapperIndex > -1)
                {
                    processMode = _wrapperList[_wrapperIndex].kdcReader.GetDataProcessMode();

                    settings.synchronizationSettings.wedgeMode = false;
                    settings.synchronizationSettings.wedgeKeepData = false;
                    settings.synchronizationSettings.wedgeKeepDataIfSent = false;
                    settings.synchronizationSettings.wedgeKeepDataIfNotSent = false;

                    if (processMode == DataProcess.WEDGE_ONLY)
                    {
                        _chkBoxWedgeEnable.IsChecked = true;
                        settings.synchronizationSettings.wedgeMode = true;
                    }
                    else if (processMode == DataProcess.WEDGE_STORE_ALWAYS)
                    {
                        _chkBoxWedgeEnable.IsChecked = true;
                        _chkBoxWedgeKeepScannedData.IsChecked = true;
                        settings.synchronizationSettings.wedgeMode = true;
                        settings.synchronizationSettings.wedgeKeepData = true;
                    }
                    else if (processMode == DataProcess.STORE_ONLY)
                    {
                        _chkBoxWedgeKeepScannedData.IsChecked = true;
                        settings.synchronizationSettings.wedgeKeepData = true;
                    }
                    else if (processMode == DataProcess.STORE_IF_SENT)
                    {
                        _chkBoxWedgeEnable.IsChecked = true;
                        _chkBoxWedgeKeepScannedDataIfSent.IsChecked = true;
                        settings.synchronizationSettings.wedgeMode = true;
                        settings.synchronizationSettings.wedgeKeepDataIfSent = true;
                    }
                    else if (processMode == DataProcess.STORE_IF_NOT_SENT)
                    {
                        _chkBoxWedgeEnable.IsChecked = true;
                        _chkBoxWedgeKeepScannedDataIfNotSent.IsChecked = true;
                        settings.synchronizationSettings.wedgeMode = true;
                        settings.synchronizationSettings.wedgeKeepDataIfNotSent = true;
                    }

                    // The derived wedge flags are persisted right away, before the user saves
                    // anything. In single-reader mode, the reader's own settings are also replaced
                    // with the updated object.
                    MainWindow._appData.Store();

                    if (!_commonSettings)
                    {
                        _wrapperList[_wrapperIndex].ktSettings = settings;
                    }
                }
                else
                {
                    // Without a reader, the boxes show wedge plus keep, but settings are not
                    // changed.
                    _chkBoxWedgeEnable.IsChecked = true;
                    _chkBoxWedgeKeepScannedData.IsChecked = true;
                }
                   
                _chkBoxSynchPCTime.IsChecked = settings.synchronizationSettings.syncSystemTime;
                _txtDelayBetweenBarcodes.Text = settings.barcodeDelay.ToString();
                _txtDelayBetweenFields.Text = settings.fieldDelay.ToString();
                _txtDelayBetweenCharacters.Text = settings.characterDelay.ToString();
                _txtSynchStartDelay.Text = settings.initialDelay.ToString();

                _chkBoxSynchAttachTimestamp.IsChecked = settings.synchronizationSettings.attachTimestamp;
                _chkBoxSynchAttachBarcodeType.IsChecked = settings.synchronizationSettings.attachType;
                _chkBoxSynchAttachSerialNumber.IsChecked = settings.synchronizationSettings.attachSerialNo;
                // Each stored enum value is used directly as a combo index, so its integer value
                // must lie inside the matching list built in InitSynchronizationSettings. For
                // example, an orderOfData value of 2 selects "<Data><Type><Timestamp>".
                _comboBoxSynchAttachSerialNumberPos.SelectedIndex = (int)settings.locationOfSerialNo;
                _txtSynchPrefix.Text = settings.prefix;
                _txtSynchSuffix.Text = settings.suffix;
                _comboBoxSynchDataOrder.SelectedIndex = (int)settings.orderOfData;
                _comboBoxSynchDataDelimiter.SelectedIndex = (int)settings.dataDelimiter;
                _comboBoxSynchRecordDelimiter.SelectedIndex = (int)settings.recordDelimiter;

                // The application options are loaded only for a known reader with IsAppGenEnabled.
                // Otherwise they are cleared and the whole group is disabled. Because Save reads
                // these check boxes regardless, saving then writes false back for those
                // application flags.
                if (_wrapperIndex > -1 && _wrapperList[_wrapperIndex].IsAppGenEnabled)
                {
                    _grdApplicationOptions.IsEnabled = true;
                    _chkBoxSynchNonCompliantData.IsChecked = settings.applicationSettings.syncNonCompliantData;
                    _chkBoxSynchNonCompliantData.IsEnabled = true;
                    _chkBoxSynchConsolidateSteps.IsChecked = settings.applicationSettings.combineStepData;
                    _chkBoxSynchAttachQuantity.IsChecked = settings.applicationSettings.attachQty;
                    _chkBoxSynchAttachZeroQuantity.IsChecked = settings.applicationSettings.attachZeroQty;
                    _chkBoxSynchAttachZeroQuantity.IsEnabled = settings.applicationSettings.attachQty;
                    _comboBoxSynchAttachQuantityPos.SelectedIndex = (int)settings.locationOfQuantity;
                    _chkBoxSynchAttachMasterSlave.IsChecked = settings.applicationSettings.attachMasterSlaveFlag;
                }
                else
                {
                    _grdApplicationOptions.IsEnabled = false;
                    _chkBoxSynchNonCompliantData.IsChecked = false;
                    _chkBoxSynchConsolidateSteps.IsChecked = false;
                    _chkBoxSynchAttachQuantity.IsChecked = false;
                    _chkBoxSynchAttachZeroQuantity.IsChecked = false;
                    _comboBoxSynchAttachQuantityPos.SelectedIndex = -1;
                    _chkBoxSynchAttachMasterSlave.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                Close();
            }
        }

        /// <summary>
        /// Enables the file path and browse button only for the File destination, and the
        /// application combo only for the Application destination. The radio buttons themselves
        /// handle exclusivity.
        /// </summary>
        private void RefreshDestinationGroup(DataDestination destination)
        {
            this._txtSynchDestFile.IsEnabled = (destination == DataDestination.File);
            this._btnSynchDestFileBrowse.IsEnabled = (destination == DataDestination.File);
            this._comboBoxSynchDestUserApp.IsEnabled = (destination == DataDestination.Application);
        }

        /// <summary>
        /// Lets the user pick or type a destination file. Both existence checks are off, so a new
        /// file name is accepted. The text box changes only when the dialog returns true, and any
        /// exception is ignored, leaving the path unchanged.
        /// </summary>
        private void BrowseSynchronizationFile()
        {
            try
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.Multiselect = false;
                dlg.Filter = "BarCode Data Files (*.txt)|*.txt|All Files (*.*)|*.*||";
                dlg.FileName = AppData.DefaultFilePath;
                dlg.CheckPathExists = false;
                dlg.CheckFileExists = false;

                bool? result = dlg.ShowDialog();

                if (result.Value == true)
                {
                    this._txtSynchDestFile.Text = dlg.FileName;
                }
            }
            catch (Exception )
            {

            }
        }

        /// <summary>
        /// Writes the controls into settings, sets reader clocks if requested, spreads the settings
        /// to the readers, stores AppData and closes. If any step throws, for example
        /// Convert.ToUInt32 on text that is not an unsigned number, a warning is shown and the
        /// window stays open. Fields assigned before the failing step keep their new values.
        /// </summary>
        private void SaveSynchronizationSettings(ref KTSettings settings)
        {
            try
            {
                // Destination
                if(_btnSynchDestInternalViewer.IsChecked.Value == true)
                {
                    settings.dataDestination = DataDestination.Internal;
                }
                else if(_btnSynchDestActiveWindow.IsChecked.Value == true)
                {
                    settings.dataDestination = DataDestination.Active;
                }
                else if(_btnSynchDestExcel.IsChecked.Value == true)
                {
                    settings.dataDestination = DataDestination.Excel;
                }
                else if(_btnSynchDestNotepad.IsChecked.Value == true)
                {
                    settings.dataDestination = DataDestination.Notepad;
                }
                else if(_btnSynchDestUserApp.IsChecked.Value == true)
                {
                    settings.dataDestination = DataDestination.Application;
                    // The stored application name changes only when the list has entries.
                    // SelectedValue cast with 'as' yields null when nothing is selected.
                    if(_synchUserAppList != null && _synchUserAppList.Count > 0)
                    {
                        settings.userDefineApplication = _comboBoxSynchDestUserApp.SelectedValue as string;
                    }
                }
                else // File
                {
                    settings.dataDestination = DataDestination.File;
                    // The file path is saved only when File is the destination, so other
                    // destinations keep the previous path.
                    settings.specifiedFile = _txtSynchDestFile.Text;
                }

                // Method
                settings.synchronizationSettings.burstModeSync = (bool)_chkBoxSynchMethodBurst.IsChecked;
                settings.applicationSettings.syncNormalData = (bool)_chkBoxSynchMethodNormalData.IsChecked;
                settings.applicationSettings.syncApplicationData = (bool)_chkBoxSynchMethodAppData.IsChecked;
                settings.synchronizationSettings.eraseDataFile = (bool)_chkBoxSynchMethodClearMemory.IsChecked;
                settings.synchronizationSettings.autoSyncWhenConnected = (bool)_chkBoxSynchMethodAuto.IsChecked;
                settings.synchronizationSettings.beepWhileSync = (bool)_chkBoxSynchMethodBeep.IsChecked;
                settings.applicationSettings.appendDataToFile = (bool)_chkBoxSynchMethodAppend.IsChecked;
                settings.applicationSettings.separateDateTime = (bool)_chkBoxSeparateDateAndTime.IsChecked;
                settings.synchronizationSettings.wedgeWithCopyPaste = (bool)_chkBoxUseCopyAndPasteWedging.IsChecked;
                settings.applicationSettings.doNotSendCR = (bool)_chkBoxDontSendCRb4SyncToExcel.IsChecked;
                settings.synchronizationSettings.syncSystemTime = (bool)_chkBoxSynchPCTime.IsChecked;
                // The step inputs hold whole numbers within their Min and Max range, so these
                // conversions succeed for any value set through the controls.
                settings.barcodeDelay = Convert.ToUInt32(_txtDelayBetweenBarcodes.Text);
                settings.fieldDelay = Convert.ToUInt32(_txtDelayBetweenFields.Text);
                settings.characterDelay = Convert.ToUInt32(_txtDelayBetweenCharacters.Text);
                settings.initialDelay = Convert.ToUInt32(_txtSynchStartDelay.Text);

                // Data Format
                settings.synchronizationSettings.attachTimestamp = (bool)_chkBoxSynchAttachTimestamp.IsChecked;
                settings.synchronizationSettings.attachType = (bool)_chkBoxSynchAttachBarcodeType.IsChecked;
                settings.synchronizationSettings.attachSerialNo = (bool)_chkBoxSynchAttachSerialNumber.IsChecked;
                settings.locationOfSerialNo = (SerialNumberLocation)_comboBoxSynchAttachSerialNumberPos.SelectedIndex;
                settings.prefix = _txtSynchPrefix.Text;
                settings.suffix = _txtSynchSuffix.Text;
                settings.orderOfData = (DataOrder)_comboBoxSynchDataOrder.SelectedIndex;
                settings.dataDelimiter = (DataDelimiter)_comboBoxSynchDataDelimiter.SelectedIndex;
                settings.recordDelimiter = (RecordDelimiter)_comboBoxSynchRecordDelimiter.SelectedIndex;
                settings.applicationSettings.syncNonCompliantData = (bool)_chkBoxSynchNonCompliantData.IsChecked;
                settings.applicationSettings.combineStepData = (bool)_chkBoxSynchConsolidateSteps.IsChecked;
                settings.applicationSettings.attachQty = (bool)_chkBoxSynchAttachQuantity.IsChecked;
                settings.applicationSettings.attachZeroQty = (bool)_chkBoxSynchAttachZeroQuantity.IsChecked;
                // When the quantity position combo was cleared (index -1), the previously stored
                // location is kept instead of casting -1 to the enum.
                if (_comboBoxSynchAttachQuantityPos.SelectedIndex >= 0)
                {
                    settings.locationOfQuantity = (AttachQuantityLocation)_comboBoxSynchAttachQuantityPos.SelectedIndex;
                }
                settings.applicationSettings.attachMasterSlaveFlag = (bool)_chkBoxSynchAttachMasterSlave.IsChecked;

                // Reader clocks are set from the PC before the settings are distributed. In shared
                // mode every selected, connected reader is set; in single mode only the target
                // reader, and only if it is connected.
                if (settings.synchronizationSettings.syncSystemTime)
                {
                    if (_commonSettings)
                    {
                        for (int i = 0; i < _wrapperList.Count; i++)
                        {
                            if (_wrapperList[i].IsSelected && _wrapperList[i].IsConnected() == true)
                            {
                                _wrapperList[i].SetTime();
                            }
                        }
                    }
                    else
                    {
                        if (_wrapperList[_wrapperIndex].IsConnected() == true)
                        {
                            _wrapperList[_wrapperIndex].SetTime();
                        }
                    }
                }

                // In shared mode each selected, connected reader gets the same settings object.
                // Every AppData.kdcSettingsList entry whose nameAndNumber matches the reader's
                // nameANDnumber gets it too, so the stored per-reader list agrees with the live
                // readers. Readers that are not selected or not connected are left unchanged.
                if (_commonSettings)
                {
                    for (int i = 0; i < _wrapperList.Count; i++)
                    {
                        if (_wrapperList[i].IsSelected && _wrapperList[i].IsConnected()==true)
                        {
                            if (MainWindow._appData.kdcSettingsList != null)
                            {
                                for (int j = 0; j < MainWindow._appData.kdcSettingsList.Count; j++)
                                {
                                    if(MainWindow._appData.kdcSettingsList[j].nameAndNumber == _wrapperList[i].nameANDnumber)
                                    {
                                        MainWindow._appData.kdcSettingsList[j].ktSettings = settings;
                                    }
                                }
                            }

                            _wrapperList[i].ktSettings = settings;
                            // The destination column text is refreshed from the new settings
                            // before the grid row is updated.
                            _wrapperList[i].destination = _wrapperList[i].ktSettings.dataDestination.ToString();
                            _wrapperList[i].UpdateDataGrid();
                        }
                    }
                }
                else
                {
                    _wrapperList[_wrapperIndex].ktSettings = settings;
                    _wrapperList[_wrapperIndex].destination = _wrapperList[_wrapperIndex].ktSettings.dataDestination.ToString();
                    _wrapperList[_wrapperIndex].UpdateDataGrid();
                }

                // Settings are persisted before the window closes. Close is reached only if every
                // earlier step succeeded.
                MainWindow._appData.Store();
                
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Shows a modal progress window over the application's main window. Once that window has
        /// loaded, the action runs on a BackgroundWorker. When the worker completes, the window is
        /// marked Done and closed, which ends ShowDialog. The caller is blocked for the whole time.
        /// </summary>
        private void ShowProgressWithAction(string text, Action<ProgressWindow> action)
        {
            ProgressWindow window = new ProgressWindow {Text = text};
            window.Loaded += (w, args) =>
            {
                ProgressWindow pw = (ProgressWindow) w;
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += (s, workerArgs) => action(pw);
                worker.RunWorkerCompleted += (s, workerArgs) =>
                {
                    pw.Done = true;
                    pw.Close();
                };
                worker.RunWorkerAsync();
            };
            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
        }


        #endregion // Functions

        #region Form Event Handlers

        private void _btnSynchDestFileBrowse_Click(object sender, RoutedEventArgs e)
        {
            BrowseSynchronizationFile();
        }

        /// <summary>
        /// The step inputs wrap around instead of stopping. Going below the minimum jumps to the
        /// maximum (for barcodes, stepping down from 0 shows 5000), and going above the maximum
        /// jumps back to 0. The same pattern holds for fields (2000), characters (30) and start
        /// delay (10).
        /// </summary>
        private void _txtDelayBetweenBarcodes_MinValueLimited(object sender, EventArgs e)
        {
            this._txtDelayBetweenBarcodes.Text = DELAY_BETWEEN_BARCODES_MAX.ToString();
        }

        private void _txtDelayBetweenBarcodes_MaxValueLimited(object sender, EventArgs e)
        {
            this._txtDelayBetweenBarcodes.Text = 0.ToString();
        }

        private void _txtDelayBetweenFields_MinValueLimited(object sender, EventArgs e)
        {
            this._txtDelayBetweenFields.Text = DELAY_BETWEEN_FIELDS_MAX.ToString();
        }

        private void _txtDelayBetweenFields_MaxValueLimited(object sender, EventArgs e)
        {
            this._txtDelayBetweenFields.Text = 0.ToString();
        }

        private void _txtDelayBetweenCharacters_MinValueLimited(object sender, EventArgs e)
        {
            this._txtDelayBetweenCharacters.Text = DELAY_BETWEEN_CHARACTERS_MAX.ToString();
        }

        private void _txtDelayBetweenCharacters_MaxValueLimited(object sender, EventArgs e)
        {
            this._txtDelayBetweenCharacters.Text = 0.ToString();
        }

        private void _txtSynchStartDelay_MinValueLimited(object sender, EventArgs e)
        {
            this._txtSynchStartDelay.Text = SYNCH_START_DELAY_MAX.ToString();
        }

        private void _txtSynchStartDelay_MaxValueLimited(object sender, EventArgs e)
        {
            this._txtSynchStartDelay.Text = 0.ToString();
        }

        private void _btnSynchDestFile_Click(object sender, RoutedEventArgs e)
        {
            RefreshDestinationGroup(DataDestination.File);
        }

        private void _btnSynchDestInternalViewer_Click(object sender, RoutedEventArgs e)
        {
            RefreshDestinationGroup(DataDestination.Internal);
        }

        private void _btnSynchDestActiveWindow_Click(object sender, RoutedEventArgs e)
        {
            RefreshDestinationGroup(DataDestination.Active);
        }

        private void _btnSynchDestExcel_Click(object sender, RoutedEventArgs e)
        {
            RefreshDestinationGroup(DataDestination.Excel);
        }

        private void _btnSynchDestNotepad_Click(object sender, RoutedEventArgs e)
        {
            RefreshDestinationGroup(DataDestination.Notepad);
        }

        private void _btnSynchDestUserApp_Click(object sender, RoutedEventArgs e)
        {
            RefreshDestinationGroup(DataDestination.Application);
        }

        /// <summary>
        /// Normal data and application data cannot both be unchecked. Clearing one checks the
        /// other, and the App Data handler below applies the same rule.
        /// </summary>
        private void _chkBoxSynchMethodNormalData_Click(object sender, RoutedEventArgs e)
        {
            if ((bool)this._chkBoxSynchMethodNormalData.IsChecked == false)
            {
                this._chkBoxSynchMethodAppData.IsChecked = true;
            }
        }

        private void _chkBoxSynchMethodAppData_Click(object sender, RoutedEventArgs e)
        {
            if ((bool)this._chkBoxSynchMethodAppData.IsChecked == false)
            {
                this._chkBoxSynchMethodNormalData.IsChecked = true;
            }
        }

        /// <summary>
        /// Asks for confirmation when clear-memory becomes checked. "No" unchecks it. "Yes" sets it
        /// to the value it already has, so the Checked event is not raised again.
        /// </summary>
        private void _chkBoxSynchMethodClearMemory_Checked(object sender, RoutedEventArgs e)
        {
            var result = MessageBox.Show("Do you want to clear memory after synchronization?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            _chkBoxSynchMethodClearMemory.IsChecked = (result == MessageBoxResult.Yes) ? true : false;
        }

        /// <summary>
        /// The wedge boxes fall into two exclusive groups: enable and keep on one side,
        /// keep-if-sent and keep-if-not-sent on the other. Clicking a box clears the other group.
        /// This matches the process-mode mapping in GetSynchronizationSettings.
        /// </summary>
        private void _chkBoxWedgeEnable_Click(object sender, RoutedEventArgs e)
        {
            _chkBoxWedgeKeepScannedDataIfSent.IsChecked = false;
            _chkBoxWedgeKeepScannedDataIfNotSent.IsChecked = false;
        }

        private void _chkBoxWedgeKeepScannedData_Click(object sender, RoutedEventArgs e)
        {
            _chkBoxWedgeKeepScannedDataIfSent.IsChecked = false;
            _chkBoxWedgeKeepScannedDataIfNotSent.IsChecked = false;
        }

        private void _chkBoxWedgeKeepScannedDataIfSent_Click(object sender, RoutedEventArgs e)
        {
            _chkBoxWedgeEnable.IsChecked = false;
            _chkBoxWedgeKeepScannedData.IsChecked = false;
        }

        private void _chkBoxWedgeKeepScannedDataIfNotSent_Click(object sender, RoutedEventArgs e)
        {
            _chkBoxWedgeEnable.IsChecked = false;
            _chkBoxWedgeKeepScannedData.IsChecked = false;
        }

        /// <summary>
        /// Keeps the zero-quantity option usable only while attach-quantity is checked.
        /// </summary>
        private void _chkBoxSynchAttachQuantity_Click(object sender, RoutedEventArgs e)
        {
            _chkBoxSynchAttachZeroQuantity.IsEnabled = (bool)_chkBoxSynchAttachQuantity.IsChecked;
        }

        private void _chkBoxSynchAttachMasterSlave_Click(object sender, RoutedEventArgs e)
        {
            _chkBoxSynchAttachMasterSlave.IsEnabled = (bool)_chkBoxSynchAttachMasterSlave.IsChecked;
        }

        /// <summary>
        /// Saves into the same settings object that was loaded, with AppData taking precedence over
        /// KDCSettings. If neither was supplied, nothing is saved and the window stays open.
        /// </summary>
        private void _btnSynchSettingsSave_Click(object sender, RoutedEventArgs e)
        {
            if (_appData != null)
            {
                SaveSynchronizationSettings(ref _appData.ktSettings);
            }
            else if (_kdcSettings != null)
            {
                SaveSynchronizationSettings(ref _kdcSettings.ktSettings);
            }
        }

        /// <summary>
        /// Closes without writing the controls back. The wedge flags changed while loading have
        /// already been stored.
        /// </summary>
        private void _btnSynchSettingsCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #endregion // Form Event Handlers
    }
}
