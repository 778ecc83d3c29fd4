/*
 * Shows a modal WPF dialog that reads a connected reader's UHF settings, lets the user edit them,
 * and writes back only the settings that changed. Callers open it through ShowDialog(owner,
 * wrapper), which stores the reader wrapper before the window loads. On Loaded, InitUHFMenu fills
 * the fixed lists and resets the controls. GetUHFMenu then runs on a background worker behind a
 * progress window: it caches each device value in a field and pushes those values to the controls
 * through the dispatcher. Save runs SetUHFMenu the same way: it copies the control values on the
 * UI thread, compares each one with its cached field, calls the matching setter only when they
 * differ, and then closes the window.
 */
using ElnoTra.KDC.SDK;
using ValneNex.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace ValneNex
{
    /// <summary>
    /// Interaction logic for UHFMenu.xaml
    /// </summary>
    public partial class UHFMenu : Window
    {
        #region ################################################################ CONSTRUCTORS, DESTRUCTORS, FIELDS and PROPERTIES

        #region ### Constants ###
        /// <summary>
        /// Reading timeout range in whole seconds. InitUHFMenu applies it to the timeout text box.
        /// The device itself stores milliseconds, so GetUHFMenu divides by 1000 and SetUHFMenu
        /// multiplies by 1000.
        /// </summary>
        private const int UHF_READING_TIMEOUT_MIN = 0;
        private const int UHF_READING_TIMEOUT_MAX = 60;      // seconds

        /// <summary>
        /// Range for the RFID beep count. InitUHFMenu applies it as the Min and Max of the beep
        /// count text box.
        /// </summary>
        private const int UHF_RFID_BEEP_COUNT_MIN = 0;
        private const int UHF_RFID_BEEP_COUNT_MAX = 50;
        #endregion

        #region ### Variables ###

        #region ### UHFMenu ###
        // Power
        private bool _powerUHFMenuEntry = false;
        /// <summary>
        /// Power level read from the device, used directly as an index into the power level combo.
        /// It stays -1 until GetUHFMenu reads it, so a level of 0 chosen on save still differs and
        /// is written.
        /// </summary>
        private int _powerLevelUHFMenuEntry = -1;
        /// <summary>
        /// Module type read in GetUHFMenu. It decides two things: which of the two power level
        /// getter/setter pairs is used, and the dBm range listed in the power combo. SetUHFMenu
        /// reuses this cached value instead of asking the device again.
        /// </summary>
        private UHFModuleType _uhfModuleType;
        // Format
        private UHFDataFormat _dataFormatUHFMenuEntry = UHFDataFormat.BINARY;
        // Mode
        private UHFReadMode _readModeUHFMenuEntry = UHFReadMode.BARCODE;
        // Data
        private UHFDataType _dataTypeUHFMenuEntry = UHFDataType.EPC;
        // Region
        private int _uhfRegion = -1;
        // Module ID
        private string _moduleIDUHFMenuEntry = string.Empty;
        // Smart Hopping
        private bool _smartHoppingUHFMenuEntry = false;
        // Duplicate Check
        private bool _duplicateCheckUHFMenuEntry = false;
        // Stop Active Read
        private bool _stopActiveReadUHFMenuEntry = false;
        // Store RFID
        private bool _storeRFIDDataUHFMenuEntry = false;
        // Charging Phone
        private bool _chargingPhoneUHFMenuEntry = false;
        // Burst Mode
        private bool _burstModeUHFMenuEntry = false;
        // Start Stop Key Event
        private bool _startStopKeyEventUHFMenuEntry = false;
        // Read Tag Mode
        private UHFReadTagMode _readTagModeUHFMenuEntry = UHFReadTagMode.SINGLE;
        // Reading Timeout
        private int _readingTimeoutUHFMenuEntry = 0;
        // RFID Beep Count
        private int _rfidBeepCountUHFMenuEntry = 0;
        #endregion

        #endregion
        /// <summary>
        /// Read-only copies of the range constants. The constructor sets DataContext to this
        /// window, so the window's bindings can reach them.
        /// </summary>
        public int UHFReadingTimeoutMin { get { return UHF_READING_TIMEOUT_MIN; } }
        public int UHFReadingTimeoutMax { get { return UHF_READING_TIMEOUT_MAX; } }

        public int UHFRFIDBeepCountMin { get { return UHF_RFID_BEEP_COUNT_MIN; } }
        public int UHFRFIDBeepCountMax { get { return UHF_RFID_BEEP_COUNT_MAX; } }

        #region ### Lists ###

        #region ### UHFMenu ###
        // List of Power Levels
        private ObservableCollection<string> _powerLevelUHFMenuList;

        // List of Data Formats for UHF
        private ObservableCollection<string> _dataFormatUHFMenuList;

        // List of Read Modes for UHF
        private ObservableCollection<string> _readModeUHFMenuList;

        // List of Data Types for UHF
        private ObservableCollection<string> _dataTypeUHFMenuList;

        // List of Regions for UHF
        private ObservableCollection<string> _regionUHFMenuList;

        // List of Read Tag Modes
        private ObservableCollection<string> _readTagModeUHFMenuList;
        #endregion
        #endregion
        /// <summary>
        /// Reader wrapper supplied by ShowDialog(owner, wrapper) before the dialog opens.
        /// GetUHFMenu and SetUHFMenu use it from a background worker thread, and UHFMenu_Closing
        /// clears it.
        /// </summary>
        private KDCReaderWrapper _kdcReaderWrapper;
        #endregion

        #region ################################################################ CONSTRUCTORS and DESTRUCTORS

        /// <summary>
        /// Loaded and Closing are subscribed before InitializeComponent. DataContext is set to the
        /// window itself so bindings resolve against its public properties.
        /// </summary>
        public UHFMenu()
        {
            Loaded += UHFMenu_Loaded;
            Closing += UHFMenu_Closing;
            InitializeComponent();
            DataContext = this;
        }

        /// <summary>
        /// Runs once the window is shown. The lists and default control states must exist before
        /// GetUHFMenu selects indices in them, so InitUHFMenu runs first on the UI thread. The
        /// device read then happens on a worker while a modal progress window is displayed.
        /// </summary>
        private void UHFMenu_Loaded(object sender, RoutedEventArgs e)
        {
            // Init UI
            InitUHFMenu();
            // ShowProgressWithAction blocks here until the worker finishes. The control update
            // queued by GetUHFMenu through BeginInvoke may run after the progress window has
            // closed.
            ShowProgressWithAction("Getting UHF settings...", window =>
            {
                // Load UHF settings and refresh screen with those settings
                GetUHFMenu();
            });
        }

        /// <summary>
        /// Detaches each combo's ItemsSource before clearing its list, so clearing does not also
        /// empty the combo's items and selection while the window shuts down. Each list is
        /// null-checked because a close before Loaded would leave them unset.
        /// </summary>
        private void UHFMenu_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Dropping the wrapper means this instance cannot talk to the reader after it closes.
            _kdcReaderWrapper = null;
            this._comboBoxUHFPowerLevel.ItemsSource = null;
            this._comboBoxUHFDataFormat.ItemsSource = null;
            this._comboBoxUHFReadMode.ItemsSource = null;
            this._comboBoxUHFDataType.ItemsSource = null;
            this._comboBoxUHFRegion.ItemsSource = null;
            this._comboBoxUHFReadTagMode.ItemsSource = null;
            if (_powerLevelUHFMenuList != null)
            {
                _powerLevelUHFMenuList.Clear();
                _powerLevelUHFMenuList = null;
            }
            if (_dataFormatUHFMenuList != null)
            {
                _dataFormatUHFMenuList.Clear();
                _dataFormatUHFMenuList = null;
            }
            if (_readModeUHFMenuList != null)
            {
                _readModeUHFMenuList.Clear();
                _readModeUHFMenuList = null;
            }
            if (_dataTypeUHFMenuList != null)
            {
                _dataTypeUHFMenuList.Clear();
                _dataTypeUHFMenuList = null;
            }
            if (_regionUHFMenuList != null)
            {
                _regionUHFMenuList.Clear();
                _regionUHFMenuList = null;
            }
            if (_readTagModeUHFMenuList != null)
            {
                _readTagModeUHFMenuList.Clear();
                _readTagModeUHFMenuList = null;
            }
        }
        #endregion

        #region ################################################################ PUBLIC METHODS

        /// <summary>
        /// Entry point callers are meant to use. The wrapper has to be stored before ShowDialog,
        /// because Loaded fires during ShowDialog and GetUHFMenu dereferences _kdcReaderWrapper
        /// without a null check.
        /// </summary>
        public void ShowDialog(Window owner, KDCReaderWrapper kdcReaderWrapper)
        {
            Owner = owner;
            _kdcReaderWrapper = kdcReaderWrapper;
            ShowDialog();
        }
        #endregion

        #region ################################################################ PRIVATE METHODS

        #region ### Init Menu ###

        /// <summary>
        /// Puts every control into a neutral state: combos unselected (index -1), check boxes
        /// unchecked, text fields empty or 0. The power level list is created empty; GetUHFMenu
        /// fills it only after the module type is known.
        /// </summary>
        private void InitUHFMenu()
        {
            // Power
            _chkBoxUHFPower.IsChecked = false;
            // Stays empty here because its dBm range depends on the module type read later in
            // GetUHFMenu.
            _powerLevelUHFMenuList = new ObservableCollection<string>();
            this._comboBoxUHFPowerLevel.ItemsSource = _powerLevelUHFMenuList;
            this._comboBoxUHFPowerLevel.SelectedIndex = -1;

            // Format
            this._dataFormatUHFMenuList = new ObservableCollection<string>();
            // List order is significant. The selected index is cast to and from UHFDataFormat, so
            // index 0 and 1 must line up with the enum's numeric values.
            this._dataFormatUHFMenuList.Add("Binary");
            this._dataFormatUHFMenuList.Add("Hexa Decimal");
            this._comboBoxUHFDataFormat.ItemsSource = _dataFormatUHFMenuList;
            this._comboBoxUHFDataFormat.SelectedIndex = -1;

            // Mode
            this._readModeUHFMenuList = new ObservableCollection<string>();
            // Index order maps to UHFReadMode by a plain cast in both GetUHFMenu and SetUHFMenu.
            // Reordering these entries changes which mode is read and written.
            this._readModeUHFMenuList.Add("RFID");
            this._readModeUHFMenuList.Add("Barcode");
            this._comboBoxUHFReadMode.ItemsSource = _readModeUHFMenuList;
            this._comboBoxUHFReadMode.SelectedIndex = -1;

            // Data
            this._dataTypeUHFMenuList = new ObservableCollection<string>();
            // Seven entries whose positions are cast to and from UHFDataType. Adding or moving an
            // entry shifts every later mapping.
            this._dataTypeUHFMenuList.Add("EPC only");
            this._dataTypeUHFMenuList.Add("PC & EPC");
            this._dataTypeUHFMenuList.Add("RSSI & EPC");
            this._dataTypeUHFMenuList.Add("RSSI & PC & EPC");
            this._dataTypeUHFMenuList.Add("TID only");
            this._dataTypeUHFMenuList.Add("EPC & TID");
            this._dataTypeUHFMenuList.Add("PC & EPC & TID");
            this._comboBoxUHFDataType.ItemsSource = _dataTypeUHFMenuList;
            this._comboBoxUHFDataType.SelectedIndex = -1;

            // Region
            this._regionUHFMenuList = new ObservableCollection<string>();
            // Region entries sit one position below the device value. GetUHFMenu subtracts 1 and
            // SetUHFMenu adds 1, so a device region of 1 shows "US" at index 0.
            this._regionUHFMenuList.Add("US");
            this._regionUHFMenuList.Add("KR");
            this._regionUHFMenuList.Add("JP");
            this._regionUHFMenuList.Add("EU");
            this._comboBoxUHFRegion.ItemsSource = _regionUHFMenuList;
            this._comboBoxUHFRegion.SelectedIndex = -1;

            // Module ID
            this._txtUHFModuleID.Text = string.Empty;

            // Smart Hopping
            this._chkBoxUHFSmartHopping.IsChecked = false;

            // Duplicate Check
            this._chkBoxUHFDuplicateCheck.IsChecked = false;

            // Stop Active Read
            this._chkBoxUHFStopActiveRead.IsChecked = false;

            // Store RFID
            this._chkBoxUHFStoreRFIDData.IsChecked = false;

            // Charging Phone
            this._chkBoxUHFChargingPhone.IsChecked = false;

            // Burst Mode
            this._chkBoxUHFBurstMode.IsChecked = false;

            // StartStopKeyEvent
            this._chkBoxUHFStartStopKeyEvent.IsChecked = false;

            // Read Tag Mode
            this._readTagModeUHFMenuList = new ObservableCollection<string>();
            // Positions 0 to 2 are cast to and from UHFReadTagMode, the same way as the other
            // enum-backed lists.
            this._readTagModeUHFMenuList.Add("Single");
            this._readTagModeUHFMenuList.Add("Multiple");
            this._readTagModeUHFMenuList.Add("Active");
            this._comboBoxUHFReadTagMode.ItemsSource = _readTagModeUHFMenuList;
            this._comboBoxUHFReadTagMode.SelectedIndex = -1;

            // Reading Timeout
            this._txtUHFReadingTimeout.Min = UHF_READING_TIMEOUT_MIN;
            // The text box uses these limits for its own range handling; this code relies on its
            // MinValueLimited and MaxValueLimited events.
            this._txtUHFReadingTimeout.Max = UHF_READING_TIMEOUT_MAX;
            this._txtUHFReadingTimeout.Text = 0.ToString();

            // RFID Beep Count
            this._txtUHFRFIDBeepCount.Min = UHF_RFID_BEEP_COUNT_MIN;
            this._txtUHFRFIDBeepCount.Max = UHF_RFID_BEEP_COUNT_MAX;
            this._txtUHFRFIDBeepCount.Text = 0.ToString();
        }

        #endregion

        #region ### GET Actions on Device ###

        /// <summary>
        /// Runs on the BackgroundWorker thread started by ShowProgressWithAction. All device calls
        /// happen here, and the UI is touched only through the dispatcher. If the reader is missing
        /// or disconnected, nothing is read: the cached fields keep their defaults and the controls
        /// keep InitUHFMenu's neutral state.
        /// </summary>
        private void GetUHFMenu()
        {
            try
            {
                // Requires the wrapper to be set, because _kdcReaderWrapper is dereferenced before
                // kdcReader is checked.
                if (_kdcReaderWrapper.kdcReader != null && _kdcReaderWrapper.kdcReader.IsConnected())
                {
                    // Power and Power Level
                    _powerUHFMenuEntry = _kdcReaderWrapper.kdcReader.IsUHFPowerEnabled();
                    _uhfModuleType = _kdcReaderWrapper.kdcReader.GetUHFModuleType();
                    // These three module types use the extended integer power level API; every
                    // other type uses the enum-based one cast to int. SetUHFMenu tests the same
                    // three types so that each setting is written back through the matching API.
                    if (_uhfModuleType == UHFModuleType.MODULE_0_5W_TYPE2 ||
                        _uhfModuleType == UHFModuleType.MODULE_1_0W_TYPE3 ||
                        _uhfModuleType == UHFModuleType.MODULE_1_0W_TYPE4)
                    {
                        _powerLevelUHFMenuEntry = _kdcReaderWrapper.kdcReader.GetUHFPowerLevelEx();
                    }
                    else
                    {
                        // The enum value is cast to int so both paths store a plain number, which
                        // is later used as a combo index.
                        _powerLevelUHFMenuEntry = (int)_kdcReaderWrapper.kdcReader.GetUHFPowerLevel();
                    }

                    // Data Format
                    _dataFormatUHFMenuEntry = _kdcReaderWrapper.kdcReader.GetUHFDataFormat();

                    // Read Mode
                    _readModeUHFMenuEntry = _kdcReaderWrapper.kdcReader.GetUHFReadMode();

                    // Data Type
                    _dataTypeUHFMenuEntry = _kdcReaderWrapper.kdcReader.GetUHFDataType();

                    // Region
                    _uhfRegion = (int)_kdcReaderWrapper.kdcReader.GetUHFRegion();

                    // Module ID
                    _moduleIDUHFMenuEntry = _kdcReaderWrapper.kdcReader.GetUHFId();

                    // Smart Hopping
                    _smartHoppingUHFMenuEntry = _kdcReaderWrapper.kdcReader.IsUHFSmartHoppingEnabled();

                    // Duplicate Check
                    _duplicateCheckUHFMenuEntry = _kdcReaderWrapper.kdcReader.IsUHFDuplicateCheckEnabled();

                    // Stop Active Read
                    _stopActiveReadUHFMenuEntry = _kdcReaderWrapper.kdcReader.IsUHFStopActiveReadEnabled();

                    // Store RFID
                    _storeRFIDDataUHFMenuEntry = _kdcReaderWrapper.kdcReader.IsUHFStoreDataEnabled();

                    // Charging Phone
                    _chargingPhoneUHFMenuEntry = _kdcReaderWrapper.kdcReader.IsUHFChargingEnabled();

                    // Burst Mode
                    _burstModeUHFMenuEntry = _kdcReaderWrapper.kdcReader.IsUHFBurstModeEnabled();

                    // Start Stop Key Event
                    _startStopKeyEventUHFMenuEntry = _kdcReaderWrapper.kdcReader.IsUHFKeyEventEnabled();

                    // Read Tag Mode
                    _readTagModeUHFMenuEntry = _kdcReaderWrapper.kdcReader.GetUHFReadTagMode();

                    // Reading Timeout
                    _readingTimeoutUHFMenuEntry = _kdcReaderWrapper.kdcReader.GetUHFReadingTimeout() / 1000;

                    // RFID Beep Count
                    _rfidBeepCountUHFMenuEntry = _kdcReaderWrapper.kdcReader.GetUHFBeepCount();

                    // The device values were gathered off the UI thread, so the control updates
                    // are queued on the dispatcher. The lambda reads the cached fields when it
                    // runs, not at the moment it is queued.
                    this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        // Chooses the dBm span from the module type. For example,
                        // MODULE_0_5W_TYPE1 gives 18 to 27, which is ten entries, and any type not
                        // named in the branches gives 0 to 30, which is thirty-one entries.
                        int nPowerLevelMin = 0, nPowerLevelMax = 0;

                        // Power Level
                        this._powerLevelUHFMenuList.Clear();
                        if (_uhfModuleType == UHFModuleType.MODULE_0_5W_TYPE1)
                        {
                            nPowerLevelMin = 18;
                            nPowerLevelMax = 27;
                        }
                        else if (_uhfModuleType == UHFModuleType.MODULE_0_5W_TYPE2)
                        {
                            nPowerLevelMin = 0;
                            nPowerLevelMax = 27;
                        }
                        else if (_uhfModuleType == UHFModuleType.MODULE_1_0W_TYPE1 || _uhfModuleType == UHFModuleType.MODULE_1_0W_TYPE2)
                        {
                            nPowerLevelMin = 18;
                            nPowerLevelMax = 30;
                        }
                        else
                        {
                            nPowerLevelMin = 0;
                            nPowerLevelMax = 30;
                        }

                        // Builds one entry per whole dBm, inclusive at both ends. With min 18 and
                        // max 27, index 0 shows "18 dBm" and index 9 shows "27 dBm".
                        for (var i = nPowerLevelMin; i <= nPowerLevelMax; i++)
                        {
                            this._powerLevelUHFMenuList.Add(i.ToString() + " dBm");
                        }

                        // Power
                        this._chkBoxUHFPower.IsChecked = _powerUHFMenuEntry;
                        // The cached device value is used as the index without any conversion. For
                        // a type whose list starts at 18, a stored value of 3 selects "21 dBm".
                        this._comboBoxUHFPowerLevel.SelectedIndex = _powerLevelUHFMenuEntry;

                        // Format
                        this._comboBoxUHFDataFormat.SelectedIndex = (int)_dataFormatUHFMenuEntry;

                        // Read Mode
                        this._comboBoxUHFReadMode.SelectedIndex = (int)_readModeUHFMenuEntry;

                        // Data Mode
                        this._comboBoxUHFDataType.SelectedIndex = (int)_dataTypeUHFMenuEntry;

                        // Region
                        if (_uhfRegion > 0)
                        {
                            // A region of 0 or below leaves the combo unselected at -1. A region
                            // of 2 selects index 1, "KR".
                            this._comboBoxUHFRegion.SelectedIndex = _uhfRegion - 1;
                        }

                        // Module ID
                        this._txtUHFModuleID.Text = _moduleIDUHFMenuEntry;

                        // Smart Hopping
                        this._chkBoxUHFSmartHopping.IsChecked = _smartHoppingUHFMenuEntry;

                        // Duplicate Check
                        this._chkBoxUHFDuplicateCheck.IsChecked = _duplicateCheckUHFMenuEntry;

                        // Stop Active Read
                        this._chkBoxUHFStopActiveRead.IsChecked = _stopActiveReadUHFMenuEntry;

                        // Store RFID
                        this._chkBoxUHFStoreRFIDData.IsChecked = _storeRFIDDataUHFMenuEntry;

                        // Charging Phone
                        this._chkBoxUHFChargingPhone.IsChecked = _chargingPhoneUHFMenuEntry;

                        // Burst Mode
                        this._chkBoxUHFBurstMode.IsChecked = _burstModeUHFMenuEntry;

                        // Start Stop Key Event
                        this._chkBoxUHFStartStopKeyEvent.IsChecked = _startStopKeyEventUHFMenuEntry;

                        // Read Tag Mode
                        this._comboBoxUHFReadTagMode.SelectedIndex = (int)_readTagModeUHFMenuEntry;

                        // Reading Timeout
                        this._txtUHFReadingTimeout.Text = _readingTimeoutUHFMenuEntry.ToString();

                        // RFID Beep Count
                        this._txtUHFRFIDBeepCount.Text = _rfidBeepCountUHFMenuEntry.ToString();

                    }), new object[] { });
                }
            }
            catch (Exception ex)
            {
                // On any device error the message is shown using the "warning" resource title, and
                // the dialog closes, so the user never edits settings that failed to load.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show(this, ex.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    Close();
                }));
            }
            // This sits outside the try, so it runs after both the success path and the exception
            // path.
            if (_kdcReaderWrapper.kdcReader != null)
            {
                _kdcReaderWrapper.kdcReader.IsWakeupRequired = true;
            }
        }
        #endregion

        #region ### SET Actions on Device ###
        /// <summary>
        /// Also runs on a BackgroundWorker thread. It first copies every control value into locals
        /// on the UI thread, then compares each against the value GetUHFMenu cached and calls the
        /// device setter only for differences. An unchanged field is never rewritten.
        /// </summary>
        private void SetUHFMenu()
        {
            try
            {
                if (_kdcReaderWrapper.kdcReader != null && _kdcReaderWrapper.kdcReader.IsConnected())
                {
                    // Set as the last step of the UI-thread lambda. The loop below waits on it
                    // before any values are compared.
                    bool eventComplete = false;
                    // Stays -1 if no region is selected, because only a non-negative combo index
                    // overwrites it.
                    int uhfRegionNew = -1;
                    bool powerUHFMenuEntryNew = false;
                    int powerLevelUHFMenuEntryNew = -1;
                    UHFDataFormat dataFormatUHFMenuEntryNew = UHFDataFormat.BINARY;
                    UHFReadMode readModeUHFMenuEntryNew = UHFReadMode.BARCODE;
                    UHFDataType dataTypeUHFMenuEntryNew = UHFDataType.EPC;
                    bool smartHoppingUHFMenuEntryNew = false;
                    bool duplicateCheckUHFMenuEntryNew = false;
                    bool stopActiveReadUHFMenuEntryNew = false;
                    bool storeRFIDDataUHFMenuEntryNew = false;
                    bool chargingPhoneUHFMenuEntryNew = false;
                    bool burstModeUHFMenuEntryNew = false;
                    bool startStopKeyEventUHFMenuEntryNew = false;
                    UHFReadTagMode readTagModeUHFMenuEntryNew = UHFReadTagMode.SINGLE;
                    int readingTimeoutUHFMenuEntryNew = 0;
                    int rfidBeepCountUHFMenuEntryNew = 0;
                    // Dispatcher.Invoke runs the lambda on the UI thread and returns once it has
                    // finished. Reading WPF controls directly from this worker thread would throw.
                    this.Dispatcher.Invoke((Action)(() =>
                    {
                    // Power
                    powerUHFMenuEntryNew = this._chkBoxUHFPower.IsChecked == true ? true : false;

                    // Power Level
                    powerLevelUHFMenuEntryNew = this._comboBoxUHFPowerLevel.SelectedIndex > -1 ? this._comboBoxUHFPowerLevel.SelectedIndex : 0;

                    // Data Format
                    dataFormatUHFMenuEntryNew = (UHFDataFormat)this._comboBoxUHFDataFormat.SelectedIndex;

                    // Read Mode
                    readModeUHFMenuEntryNew = (UHFReadMode)this._comboBoxUHFReadMode.SelectedIndex;

                    // Data Type
                    dataTypeUHFMenuEntryNew = (UHFDataType)this._comboBoxUHFDataType.SelectedIndex;

                    // Region
                        if (this._comboBoxUHFRegion.SelectedIndex >= 0)
                        {
                            // Reverses the -1 offset used when loading, so index 0 ("US") becomes
                            // region 1.
                            uhfRegionNew = this._comboBoxUHFRegion.SelectedIndex + 1;
                        }

                    // Smart Hopping
                    smartHoppingUHFMenuEntryNew = this._chkBoxUHFSmartHopping.IsChecked == true ? true : false;

                    // Duplicate Check
                    duplicateCheckUHFMenuEntryNew = this._chkBoxUHFDuplicateCheck.IsChecked == true ? true : false;

                    // Stop Active Read
                    stopActiveReadUHFMenuEntryNew = this._chkBoxUHFStopActiveRead.IsChecked == true ? true : false;

                    // Store RFID
                    storeRFIDDataUHFMenuEntryNew = this._chkBoxUHFStoreRFIDData.IsChecked == true ? true : false;

                    // Charging Phone
                    chargingPhoneUHFMenuEntryNew = this._chkBoxUHFChargingPhone.IsChecked == true ? true : false;

                    // Burst Mode
                    burstModeUHFMenuEntryNew = this._chkBoxUHFBurstMode.IsChecked == true ? true : false;

                    // Start Stop Key Event
                    startStopKeyEventUHFMenuEntryNew = this._chkBoxUHFStartStopKeyEvent.IsChecked == true ? true : false;

                    // Read Tag Mode
                    readTagModeUHFMenuEntryNew = (UHFReadTagMode)this._comboBoxUHFReadTagMode.SelectedIndex;

                    // Reading Timeout
                        int.TryParse(this._txtUHFReadingTimeout.Text, out readingTimeoutUHFMenuEntryNew);

                    // RFID Beep Count
                        int.TryParse(this._txtUHFRFIDBeepCount.Text, out rfidBeepCountUHFMenuEntryNew);

                        // Marks that every local has been filled from the controls.
                        eventComplete = true;
                    }), new object[] { });


                    // Polls in 100 ms steps for at most 2000 ms, which is twenty checks, before
                    // going on to the comparisons even if the flag is still false.
                    int sleepTimeMS = 2000; // milliseconds
                    while (!eventComplete)
                    {
                        System.Threading.Thread.Sleep(100);
                        sleepTimeMS -= 100;
                        if (sleepTimeMS <= 0)
                        {
                            break;
                        }
                    }

                    // Power
                    if (powerUHFMenuEntryNew != _powerUHFMenuEntry)
                    {
                        // Each setter below runs only when the edited value differs from the
                        // cached one, so reopening and saving without changes sends nothing to the
                        // reader.
                        _kdcReaderWrapper.kdcReader.EnableUHFPower(powerUHFMenuEntryNew);
                    }

                    // Power Level
                    if (powerLevelUHFMenuEntryNew != _powerLevelUHFMenuEntry)
                    {
                        if (_uhfModuleType == UHFModuleType.MODULE_0_5W_TYPE2 ||
                            _uhfModuleType == UHFModuleType.MODULE_1_0W_TYPE3 ||
                            _uhfModuleType == UHFModuleType.MODULE_1_0W_TYPE4)
                        {
                            // Uses the same three module types as GetUHFMenu, so a level read
                            // through the extended API is written back through it as well.
                            _kdcReaderWrapper.kdcReader.SetUHFPowerLevelEx(powerLevelUHFMenuEntryNew);
                        }
                        else
                        {
                            // The combo index is cast back to the UHFPowerLevel enum, mirroring
                            // the int cast used when reading.
                            _kdcReaderWrapper.kdcReader.SetUHFPowerLevel((UHFPowerLevel)powerLevelUHFMenuEntryNew);
                        }
                    }

                    // Data Format
                    if (dataFormatUHFMenuEntryNew != _dataFormatUHFMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetUHFDataFormat(dataFormatUHFMenuEntryNew);
                    }

                    // Read Mode
                    if (readModeUHFMenuEntryNew != _readModeUHFMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetUHFReadMode(readModeUHFMenuEntryNew);
                    }

                    // Data Type
                    if (dataTypeUHFMenuEntryNew != _dataTypeUHFMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetUHFDataType(dataTypeUHFMenuEntryNew);
                    }

                    // Region
                    if (uhfRegionNew != _uhfRegion)
                    {
                        // Receives the one-based region value computed on the UI thread.
                        _kdcReaderWrapper.kdcReader.SetUHFRegion((UHFRegion)uhfRegionNew);
                    }

                    // Smart Hopping
                    if (smartHoppingUHFMenuEntryNew != _smartHoppingUHFMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.EnableUHFSmartHopping(smartHoppingUHFMenuEntryNew);
                    }

                    // Duplicate Check
                    if (duplicateCheckUHFMenuEntryNew != _duplicateCheckUHFMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.EnableUHFDuplicateCheck(duplicateCheckUHFMenuEntryNew);
                    }

                    // Stop Active Read
                    if (stopActiveReadUHFMenuEntryNew != _stopActiveReadUHFMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.EnableUHFStopActiveRead(stopActiveReadUHFMenuEntryNew);
                    }

                    // Store RFID
                    if (storeRFIDDataUHFMenuEntryNew != _storeRFIDDataUHFMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.EnableUHFStoreData(storeRFIDDataUHFMenuEntryNew);
                    }

                    // Charging Phone
                    if (chargingPhoneUHFMenuEntryNew != _chargingPhoneUHFMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.EnableUHFCharging(chargingPhoneUHFMenuEntryNew);
                    }

                    // Burst Mode
                    if (burstModeUHFMenuEntryNew != _burstModeUHFMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.EnableUHFBurstMode(burstModeUHFMenuEntryNew);
                    }

                    // Start Stop Key Event
                    if (startStopKeyEventUHFMenuEntryNew != _startStopKeyEventUHFMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.EnableUHFKeyEvent(startStopKeyEventUHFMenuEntryNew);
                    }

                    // Read Tag Mode
                    if (readTagModeUHFMenuEntryNew != _readTagModeUHFMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetUHFReadTagMode(readTagModeUHFMenuEntryNew);
                    }

                    // Reading Timeout
                    if (readingTimeoutUHFMenuEntryNew != _readingTimeoutUHFMenuEntry)
                    {
                        // Converts seconds from the text box back to the device's milliseconds. A
                        // device value of 2500 was loaded as 2 by integer division, so leaving the
                        // field at 2 sends nothing, while changing it to 3 writes 3000.
                        _kdcReaderWrapper.kdcReader.SetUHFReadingTimeout(readingTimeoutUHFMenuEntryNew * 1000);
                    }

                    // RFID Beep Count
                    if (rfidBeepCountUHFMenuEntryNew != _rfidBeepCountUHFMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetUHFBeepCount(rfidBeepCountUHFMenuEntryNew);
                    }
                }

                // Queued even when the reader was not connected, so Save always closes the dialog
                // unless an exception occurs.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    Close();
                }), new object[] { });
            }
            catch (Exception ex)
            {
                // Unlike the load path, a write failure only shows the message and leaves the
                // dialog open. Settings written before the failing call stay applied on the
                // device.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show(this, ex.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }));
            }
        }
        #endregion

        #region ### UI ###
        /// <summary>
        /// Opens a modal progress window centered on the application's main window. It runs the
        /// action on a BackgroundWorker once that window has loaded, and closes the window when the
        /// worker completes. The call returns only after the progress window has closed.
        /// </summary>
        private void ShowProgressWithAction(string text, Action<ProgressWindow> action)
        {
            var window = new ProgressWindow { Text = text };
            // The worker starts from Loaded, so the progress window is already visible before the
            // action begins.
            window.Loaded += (w, args) =>
            {
                ProgressWindow pw = (ProgressWindow)w;
                var worker = new System.ComponentModel.BackgroundWorker();
                // The action runs on a thread-pool thread. Any UI work inside it must go through
                // the dispatcher, as GetUHFMenu and SetUHFMenu do.
                worker.DoWork += (s, workerArgs) => action(pw);
                worker.RunWorkerCompleted += (s, workerArgs) =>
                {
                    // RunWorkerCompleted is raised on the UI thread that started the worker, so
                    // Done can be set and the window closed here directly.
                    pw.Done = true;
                    pw.Close();
                };

                worker.RunWorkerAsync();
            };

            // The owner is the main window, not this dialog.
            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
        }

        private void _txtUHFReadingTimeout_MinValueLimited(object sender, EventArgs e)
        {
            this._txtUHFReadingTimeout.Text = UHF_READING_TIMEOUT_MAX.ToString();
        }

        private void _txtUHFReadingTimeout_MaxValueLimited(object sender, EventArgs e)
        {
            this._txtUHFReadingTimeout.Text = (UHF_READING_TIMEOUT_MIN).ToString();
        }

        private void _txtUHFRFIDBeepCount_MinValueLimited(object sender, EventArgs e)
        {
            this._txtUHFRFIDBeepCount.Text = UHF_RFID_BEEP_COUNT_MAX.ToString();
        }

        private void _txtUHFRFIDBeepCount_MaxValueLimited(object sender, EventArgs e)
        {
            this._txtUHFRFIDBeepCount.Text = (UHF_RFID_BEEP_COUNT_MIN).ToString();
        }

        /// <summary>
        /// Writes the edited settings through the same progress-window path that loaded them.
        /// SetUHFMenu closes this dialog itself on success.
        /// </summary>
        private void _btnSaveUHF_Click(object sender, RoutedEventArgs e)
        {
            ShowProgressWithAction("UHF settings being updated...", window =>
            {
                // Set UHF settings on device
                SetUHFMenu();
            });
        }

        /// <summary>
        /// Closes without writing anything to the reader. UHFMenu_Closing still runs and releases
        /// the wrapper and the bound lists.
        /// </summary>
        private void _btnCancelUHF_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion
        #endregion
    }
}
