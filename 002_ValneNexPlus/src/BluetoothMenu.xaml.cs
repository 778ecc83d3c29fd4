/*
 * Shows a modal WPF window for viewing and changing the Bluetooth settings of the reader held by a
 * KDCReaderWrapper. The caller hands over the wrapper through ShowDialog(owner, wrapper). On
 * Loaded the controls get defaults, then every setting is read from the reader on a background
 * worker behind a progress window and posted to the controls on the UI thread. The values read are
 * kept in private fields, some remapped from device codes to list indexes, and Save reads the
 * controls back, undoes those mappings and writes only the settings that differ from the stored
 * ones.
 */
namespace ValneNex
{
    using ElnoTra.KDC.SDK;
    using ValneNex.Common;
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;

    public partial class BluetoothMenu : Window
    {
        /// <summary>
        /// Range for the auto power-on delay text box; InitBluetoothMenu copies it into the box's
        /// Min and Max, and the box starts at the minimum.
        /// </summary>
        private const int BLUETOOTH_POWER_ON_TIME_MIN = 0;
        private const int BLUETOOTH_POWER_ON_TIME_MAX = 10;

        /// <summary>
        /// Range for the auto power-off timeout text box; its default text is the minimum, 1, not
        /// 0.
        /// </summary>
        private const int BLUETOOTH_POWER_OFF_TIME_MIN = 1;
        private const int BLUETOOTH_POWER_OFF_TIME_MAX = 30;

        /// <summary>
        /// Range for the HID auto-lock text box, applied the same way as the two ranges above.
        /// </summary>
        private const int BLUETOOTH_HID_AUTO_LOCK_TIME_MIN = 0;
        private const int BLUETOOTH_HID_AUTO_LOCK_TIME_MAX = 15;

        /// <summary>
        /// Read-only views of the range constants; DataContext is the window itself, so bindings in
        /// the markup resolve against public properties like these.
        /// </summary>
        public int BluetoothPowerOnTimeMin
        {
            get
            {
                return BLUETOOTH_POWER_ON_TIME_MIN;
            }
        }

        public int BluetoothPowerOnTimeMax
        {
            get
            {
                return BLUETOOTH_POWER_ON_TIME_MAX;
            }
        }

        public int BluetoothPowerOffTimeMin
        {
            get
            {
                return BLUETOOTH_POWER_OFF_TIME_MIN;
            }
        }

        public int BluetoothPowerOffTimeMax
        {
            get
            {
                return BLUETOOTH_POWER_OFF_TIME_MAX;
            }
        }

        public int BluetoothHIDAutoLockTimeMin
        {
            get
            {
                return BLUETOOTH_HID_AUTO_LOCK_TIME_MIN;
            }
        }

        public int BluetoothHIDAutoLockTimeMax
        {
            get
            {
                return BLUETOOTH_HID_AUTO_LOCK_TIME_MAX;
            }
        }

        /// <summary>
        /// Settings as last read from the reader. SetBluetoothMenu compares each control value with
        /// these and sends only the ones that differ, so they must describe what the reader holds,
        /// in the same units the controls use.
        /// </summary>
        private bool _powerBTMenu = false;
        private string _macAddressBTMenu = String.Empty;
        private bool _autoConnectBTMenu = false;
        private bool _autoReconnectBTMenu = false;
        private bool _autoPowerOnBTMenu = false;
        /// <summary>
        /// Holds the auto power-on delay enum cast to int; SetBluetoothMenu casts the parsed text
        /// straight back to BluetoothAutoPowerOnDelay, so the number shown is the enum's underlying
        /// value.
        /// </summary>
        private int _powerOnTimeBtMenu = 0;
        private bool _autoPowerOffBtMenu = false;
        private bool _beepWarningBtMenu = false;
        private int _powerOffTimeBTMenu = 0;
        private bool _sendPowerOffMessageBTMenu = false;
        private bool _autoPairingBTMenu = false;
        /// <summary>
        /// After GetBluetoothMenu this holds the index into the connect-device list, not the raw
        /// device profile; SetBluetoothMenu converts the index back before writing.
        /// </summary>
        private int _profileBTMenu = 0;
        /// <summary>
        /// Capability flags saved by GetBluetoothMenu; SetBluetoothMenu uses them to pick the same
        /// list layout it built and so undo the profile mapping.
        /// </summary>
        private bool _authChipInstalledBTMenu = false;
        private bool _isMFISupportedBTMenu = false;
        private bool _isMFIEnabledBTMenu = false;
        private string _pinCodeBTMenu = String.Empty;
        private string _fwVerBTMenu = String.Empty;
        private bool _sendWakeupNullsBTMenu = false;
        private bool _btToggleBTMenu = false;
        private bool _btDisconnectButtonBTMenu = false;
        private int _hidAutoLockBTMenu = 0;
        private HIDKeyboard _hidKeyboardBTMenu;
        /// <summary>
        /// Hold combo box indexes after GetBluetoothMenu remaps them; the raw values are
        /// milliseconds or device codes, converted again on save.
        /// </summary>
        private int _hidInitDelayBTMenu = 0;
        private int _hidCharDelayBTMenu = 0;
        private HIDControlCharacter _hidCtrlCharBTMenu;

        /// <summary>
        /// Item sources for the combo boxes. The connect-device list is rebuilt after reading the
        /// reader, so its items and count depend on the model.
        /// </summary>
        private ObservableCollection<String> _connectDeviceBluetoothMenuList;
        private ObservableCollection<String> _hidKeyboardBluetoothMenuList;
        private ObservableCollection<String> _hidInitDelayBluetoothMenuList;
        private ObservableCollection<String> _hidCharDelayBluetoothMenuList;
        private ObservableCollection<String> _hidCtrlCharBluetoothMenuList;

        /// <summary>
        /// Set by ShowDialog(owner, wrapper) before the window shows; GetBluetoothMenu and
        /// SetBluetoothMenu dereference it without a null check on the wrapper itself.
        /// </summary>
        private KDCReaderWrapper _kdcReaderWrapper = null;

        /// <summary>
        /// Handlers are attached before InitializeComponent, and Loaded only fires once the window
        /// is shown.
        /// </summary>
        public BluetoothMenu()
        {
            Loaded += this.BluetoothMenu_Loaded;
            Closing += this.BluetoothMenu_Closing;

            this.InitializeComponent();
            // Binds the markup against this window, which exposes the range properties.
            this.DataContext = this;
        }

        /// <summary>
        /// Runs on the UI thread when the window first shows.
        /// </summary>
        private void BluetoothMenu_Loaded(object sender, RoutedEventArgs e)
        {
            // Must come first: it creates the lists that GetBluetoothMenu's dispatched callback
            // clears, refills and selects from.
            InitBluetoothMenu();

            // GetBluetoothMenu runs on a worker thread while the progress window blocks; its
            // control updates are posted back through the Dispatcher.
            ShowProgressWithAction("Getting Bluetooth settings...", (window) =>
            {
                GetBluetoothMenu();
            });
        }
        
        /// <summary>
        /// Drops the reader reference and detaches each combo box from its list before clearing it,
        /// so clearing no longer changes what the boxes show.
        /// </summary>
        private void BluetoothMenu_Closing(object sender, CancelEventArgs e)
        {
            this._kdcReaderWrapper = null;

            this._comboBoxBluetoothConnectDevice.ItemsSource = null;
            this._comboBoxBluetoothHIDKeyboard.ItemsSource = null;
            this._comboBoxBluetoothHIDInitDelay.ItemsSource = null;
            this._comboBoxBluetoothHIDCharDelay.ItemsSource = null;
            this._comboBoxBluetoothHIDCtrlChar.ItemsSource = null;

            if (null != this._connectDeviceBluetoothMenuList)
            {
                this._connectDeviceBluetoothMenuList.Clear();
                this._connectDeviceBluetoothMenuList = null;
            }

            if (null != this._hidKeyboardBluetoothMenuList)
            {
                this._hidKeyboardBluetoothMenuList.Clear();
                this._hidKeyboardBluetoothMenuList = null;
            }

            if (null != this._hidInitDelayBluetoothMenuList)
            {
                this._hidInitDelayBluetoothMenuList.Clear();
                this._hidInitDelayBluetoothMenuList = null;
            }

            if (null != this._hidCharDelayBluetoothMenuList)
            {
                this._hidCharDelayBluetoothMenuList.Clear();
                this._hidCharDelayBluetoothMenuList = null;
            }

            if (null != this._hidCtrlCharBluetoothMenuList)
            {
                this._hidCtrlCharBluetoothMenuList.Clear();
                this._hidCtrlCharBluetoothMenuList = null;
            }
        }

        /// <summary>
        /// Entry point for callers. The wrapper must be stored before the base ShowDialog call,
        /// because Loaded fires inside that call and starts reading the reader.
        /// </summary>
        public void ShowDialog(Window owner, KDCReaderWrapper kdcReaderWrapper)
        {
            this.Owner = owner;
            this._kdcReaderWrapper = kdcReaderWrapper;

            // Blocks until the window closes, either by Cancel, a successful save, or a read
            // error.
            this.ShowDialog();
        }

        /// <summary>
        /// Puts every control in a neutral state with the fixed ranges, so nothing shows stale data
        /// while the reader is being read.
        /// </summary>
        private void InitBluetoothMenu()
        {
            this._chkBoxBluetoothPower.IsChecked = false;

            this._txtBluetoothMACAddress.Text = String.Empty;

            this._chkBoxBluetoothAutoConnect.IsChecked = false;

            this._chkBoxBluetoothAutoReconnect.IsChecked = false;

            this._chkBoxBluetoothAutoPowerOn.IsChecked = false;

            this._txtBoxBluetoothPowerOnTime.Min = this.BluetoothPowerOnTimeMin;
            this._txtBoxBluetoothPowerOnTime.Max = this.BluetoothPowerOnTimeMax;
            this._txtBoxBluetoothPowerOnTime.Text = this.BluetoothPowerOnTimeMin.ToString();

            this._chkBoxBluetoothAutoPowerOff.IsChecked = false;

            this._chkBoxBluetoothBeepWarning.IsChecked = false;

            this._txtBoxBluetoothPowerOffTime.Min = this.BluetoothPowerOffTimeMin;
            this._txtBoxBluetoothPowerOffTime.Max = this.BluetoothPowerOffTimeMax;
            this._txtBoxBluetoothPowerOffTime.Text = this.BluetoothPowerOffTimeMin.ToString();

            this._chkBoxBluetoothSendPowerOffMsg.IsChecked = false;

            this._chkBoxBluetoothAutoPairing.IsChecked = false;

            // Default four-entry list; GetBluetoothMenu replaces its contents to match the reader.
            this._connectDeviceBluetoothMenuList = new ObservableCollection<String> { "SPP", "HID iOS", "SPP2.0", "HID normal" };
            this._comboBoxBluetoothConnectDevice.ItemsSource = this._connectDeviceBluetoothMenuList;
            // SelectedIndex -1 shows no selection until a value from the reader arrives.
            this._comboBoxBluetoothConnectDevice.SelectedIndex = -1;

            this._txtBluetoothPinCode.Text = String.Empty;

            this._txtBluetoothFWVer.Text = String.Empty;

            this._chkBoxBluetoothSendWakeupNulls.IsChecked = false;

            this._chkBoxBluetoothToggle.IsChecked = false;

            this._chkBoxBluetoothDisconnectButton.IsChecked = false;

            this._txtBoxBluetoothHIDAutoLock.Min = this.BluetoothHIDAutoLockTimeMin;
            this._txtBoxBluetoothHIDAutoLock.Max = this.BluetoothHIDAutoLockTimeMax;
            this._txtBoxBluetoothHIDAutoLock.Text = this.BluetoothHIDAutoLockTimeMin.ToString();

            // The HID keyboard and control-character selections are cast between list index and
            // SDK enum in both directions, so the item order here must match the enum values.
            this._hidKeyboardBluetoothMenuList = new ObservableCollection<String> { "US", "German", "French", "Italian", "Spanish", "Japanese" };
            this._comboBoxBluetoothHIDKeyboard.ItemsSource = this._hidKeyboardBluetoothMenuList;
            this._comboBoxBluetoothHIDKeyboard.SelectedIndex = -1;

            // Six entries, indexes 0 to 5, matching the clamped values GetBluetoothMenu produces
            // for the two HID delays.
            this._hidInitDelayBluetoothMenuList = new ObservableCollection<String> { "Disabled", "1 second", "2 seconds", "3 seconds", "5 seconds", "10 seconds" };
            this._comboBoxBluetoothHIDInitDelay.ItemsSource = this._hidInitDelayBluetoothMenuList;
            this._comboBoxBluetoothHIDInitDelay.SelectedIndex = -1;

            this._hidCharDelayBluetoothMenuList = new ObservableCollection<String> { "Disabled", "10 msecs", "20 msecs", "30 msecs", "50 msecs", "100 msecs" };
            this._comboBoxBluetoothHIDCharDelay.ItemsSource = this._hidCharDelayBluetoothMenuList;
            this._comboBoxBluetoothHIDCharDelay.SelectedIndex = -1;

            this._hidCtrlCharBluetoothMenuList = new ObservableCollection<String> { "Disabled", "Alt + Numpad", "^ + Character", "Replace to |" };
            this._comboBoxBluetoothHIDCtrlChar.ItemsSource = this._hidCtrlCharBluetoothMenuList;
            this._comboBoxBluetoothHIDCtrlChar.SelectedIndex = -1;
        }


        /// <summary>
        /// Reads all settings from the reader on the worker thread and posts one callback to the UI
        /// thread that rebuilds the connect-device list, remaps the profile and HID delays to list
        /// indexes and fills the controls. Nothing is read when no reader is attached or it is not
        /// connected, and the controls keep their defaults.
        /// </summary>
        private void GetBluetoothMenu()
        {
            try
            {
                if (this._kdcReaderWrapper.kdcReader != null && this._kdcReaderWrapper.kdcReader.IsConnected())
                {
                    // Initialize as default values - This will be overwritten if related feature is available
                    bool isBLE = false;
                    // Locals captured by the dispatched callback below; they are all assigned
                    // before BeginInvoke, so the callback sees the final values.
                    bool authChipInstalled = false;
                    bool isMFISupported = false;
                    bool isMFIEnabled = false;
                    bool enablePinCode = false;
                    bool isSupportAutoSPP = false;

                    // Get the Bluetooth Settings
                    this._powerBTMenu = this._kdcReaderWrapper.kdcReader.IsBluetoothPowerEnabled();
                    // Each read is a separate call to the reader; an exception from any of them
                    // skips the rest and goes to the catch.
                    this._macAddressBTMenu = this._kdcReaderWrapper.kdcReader.GetBluetoothMACAddress();
                    this._autoConnectBTMenu = this._kdcReaderWrapper.kdcReader.IsAutoConnectEnabled();
                    this._autoReconnectBTMenu = this._kdcReaderWrapper.kdcReader.IsBluetoothAutoReConnectEnabled();
                    this._autoPowerOnBTMenu = this._kdcReaderWrapper.kdcReader.IsAutoPowerOnEnabled();
                    this._powerOnTimeBtMenu = (int)this._kdcReaderWrapper.kdcReader.GetBluetoothAutoPowerOnDelay();
                    this._autoPowerOffBtMenu = this._kdcReaderWrapper.kdcReader.IsBluetoothAutoPowerOffEnabled();
                    this._beepWarningBtMenu = this._kdcReaderWrapper.kdcReader.IsBluetoothBeepWarningEnabled();
                    this._powerOffTimeBTMenu = this._kdcReaderWrapper.kdcReader.GetBluetoothAutoPowerOffTimeout();
                    this._sendPowerOffMessageBTMenu = this._kdcReaderWrapper.kdcReader.IsPowerOffMessageEnabled();
                    this._profileBTMenu = (int)this._kdcReaderWrapper.kdcReader.GetBluetoothProfile();
                    this._pinCodeBTMenu = this._kdcReaderWrapper.kdcReader.GetBluetoothPinCode();
                    this._fwVerBTMenu = this._kdcReaderWrapper.kdcReader.GetBluetoothFirmwareVersion();
                    this._sendWakeupNullsBTMenu = this._kdcReaderWrapper.kdcReader.IsWakeupNullsEnabled();
                    this._btToggleBTMenu = this._kdcReaderWrapper.kdcReader.IsBluetoothToggleEnabled();
                    this._btDisconnectButtonBTMenu = this._kdcReaderWrapper.kdcReader.IsBluetoothDisconnectButtonEnabled();
                    this._hidAutoLockBTMenu = this._kdcReaderWrapper.kdcReader.GetHIDAutoLockTime();
                    this._hidKeyboardBTMenu = this._kdcReaderWrapper.kdcReader.GetHIDKeyboardLayout();
                    this._hidInitDelayBTMenu = this._kdcReaderWrapper.kdcReader.GetHIDInitialDelay();
                    this._hidCharDelayBTMenu = this._kdcReaderWrapper.kdcReader.GetHIDInterCharacterDelay();
                    this._hidCtrlCharBTMenu = this._kdcReaderWrapper.kdcReader.GetHIDControlCharacter();

                    // An empty PIN from the reader is shown as "0000"; because the stored value is
                    // replaced too, saving with "0000" unchanged sends nothing.
                    if (String.IsNullOrEmpty(this._pinCodeBTMenu))
                    {
                        this._pinCodeBTMenu = "0000";
                    }

                    // Check the firmware version to detect BLE models and auto-spp mode
                    if (!String.IsNullOrEmpty(this._fwVerBTMenu))
                    {
                        // Any firmware string that does not start with 'v' is treated as BLE and
                        // skips the version test.
                        if ('v' != this._fwVerBTMenu[0])
                        {
                            // BLE to BLE adapter
                            isBLE = true;
                        }
                        else
                        {
                            // Compares single characters by position: major at index 1, minor at
                            // index 3, suffix letter at index 5. For example, "v1.3" gives '3' >
                            // '2' and enables auto SPP; "v1.2" matches none of the three tests.
                            if (('1' < this._fwVerBTMenu[1]) ||
                                ('2' < this._fwVerBTMenu[3]) ||
                                (this._fwVerBTMenu.Length > 5 && 'L' < this._fwVerBTMenu[5]))
                            {
                                // v1.2L, v1.3, v1.x
                                isSupportAutoSPP = true;
                            }
                        }
                    }

                    // Auto pairing is read only on firmware that supports it; otherwise the field
                    // keeps its earlier value and the checkbox is disabled.
                    if (isSupportAutoSPP)
                    {
                        this._autoPairingBTMenu = this._kdcReaderWrapper.kdcReader.IsBluetoothAutoPairingEnabled();
                    }

                    // For BLE models the classic-only options are forced off, and the auth chip
                    // and MFi queries are not made, so both flags stay false.
                    if (isBLE)
                    {
                        // Adjust the related variables
                        this._autoConnectBTMenu = false;
                        this._autoReconnectBTMenu = false;
                        this._btToggleBTMenu = false;
                        this._btDisconnectButtonBTMenu = false;
                    }
                    else
                    {
                        authChipInstalled = this._kdcReaderWrapper.kdcReader.IsiOSAuthenticationChipInstalled();
                        isMFISupported = this._kdcReaderWrapper.kdcReader.IsMfiModeSupported();
                    }

                    // The MFi enabled state is queried only when MFi is supported; otherwise it
                    // stays false.
                    if (isMFISupported)
                    {
                        isMFIEnabled = this._kdcReaderWrapper.kdcReader.ISMFiModeEnabled();
                    }

                    // Kept for SetBluetoothMenu, which undoes the mapping of the profile to the list below
                    this._authChipInstalledBTMenu = authChipInstalled;
                    // These fields are set on the worker thread before the callback is queued, so
                    // SetBluetoothMenu sees the same capabilities the list was built from.
                    this._isMFISupportedBTMenu = isMFISupported;
                    this._isMFIEnabledBTMenu = isMFIEnabled;

                    // BeginInvoke queues this without waiting, so the worker can finish and close
                    // the progress window before the controls are filled.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Initialize connect device
                        if (isMFISupported)
                        {
                            // Auth chip with MFi on gives the two-item list; any non-zero profile
                            // is shown as "iPhone" at index 1.
                            if (authChipInstalled && isMFIEnabled)
                            {
                                // Each branch clears and refills the same collection, so the combo
                                // box bound to it updates in place.
                                this._connectDeviceBluetoothMenuList.Clear();
                                this._connectDeviceBluetoothMenuList.Add("SPP");
                                this._connectDeviceBluetoothMenuList.Add("iPhone");

                                // For example, device profile 4 becomes index 1, and saving index
                                // 1 writes profile 2.
                                if (this._profileBTMenu != 0)
                                {
                                    this._profileBTMenu = 1;
                                }
                            }
                            else
                            {
                                // Four-item list without "iPhone": device profile 2 folds to SPP
                                // at index 0, and profiles above 2 shift down one, so profile 3
                                // shows as index 2, "SPP2.0".
                                this._connectDeviceBluetoothMenuList.Clear();
                                this._connectDeviceBluetoothMenuList.Add("SPP");
                                this._connectDeviceBluetoothMenuList.Add("HID iOS");
                                this._connectDeviceBluetoothMenuList.Add("SPP2.0");
                                this._connectDeviceBluetoothMenuList.Add("HID Normal");

                                if (this._profileBTMenu == 2)
                                {
                                    this._profileBTMenu = 0;
                                }
                                else if (this._profileBTMenu > 2)
                                {
                                    this._profileBTMenu--;
                                }

                                // The PIN box can only be enabled in the two classic-list
                                // branches, and then only when index 2 is selected.
                                enablePinCode = true;
                            }
                        }
                        else
                        {
                            // BLE models get a three-item list whose indexes do not follow the
                            // classic device numbering, so each device profile is folded by the
                            // switch below.
                            if (isBLE)
                            {
                                this._connectDeviceBluetoothMenuList.Clear();
                                this._connectDeviceBluetoothMenuList.Add("SPP");
                                this._connectDeviceBluetoothMenuList.Add("HID");
                                this._connectDeviceBluetoothMenuList.Add("HID(Windows)");

                                // Folding for BLE: 0, 2, 3, 5 and 6 show as "SPP", 1 and 4 as
                                // "HID", and any other value, such as 7, as "HID(Windows)".
                                switch (this._profileBTMenu)
                                {
                                    case 0:
                                    case 2:
                                    case 3:
                                    case 5:
                                    case 6:
                                        this._profileBTMenu = 0;
                                        break;

                                    case 1:
                                    case 4:
                                        this._profileBTMenu = 1;
                                        break;

                                    default:
                                        this._profileBTMenu = 2;
                                        break;
                                }
                            }
                            else
                            {
                                this._connectDeviceBluetoothMenuList.Clear();
                                this._connectDeviceBluetoothMenuList.Add("SPP");
                                this._connectDeviceBluetoothMenuList.Add("HID iOS");

                                // Without MFi support the list holds "iPhone" at index 2 only when
                                // an auth chip exists; without the chip profiles above 2 shift
                                // down one so they line up with the shorter list.
                                if (authChipInstalled)
                                {
                                    this._connectDeviceBluetoothMenuList.Add("iPhone");
                                }
                                else if (this._profileBTMenu > 2)
                                {
                                    this._profileBTMenu--;
                                }

                                this._connectDeviceBluetoothMenuList.Add("SPP2.0");
                                this._connectDeviceBluetoothMenuList.Add("HID Normal");

                                enablePinCode = true;
                            }
                        }

                        // Initialize connection timeout for HID (Range: 0 ~ 10 <-> 0 ~ 5: In order to resolve the mismatch between H/W setting and s/w)
                        if (5 == this._hidInitDelayBTMenu)
                        {
                            // Device values 0 to 4 map to the same index; 5 maps to index 4 ("5
                            // seconds") and anything above, such as 10, to index 5 ("10 seconds").
                            this._hidInitDelayBTMenu = 4;
                        }
                        else if (5 < this._hidInitDelayBTMenu)
                        {
                            this._hidInitDelayBTMenu = 5;
                        }

                        // Initialize inter character delay
                        this._hidCharDelayBTMenu = this._hidCharDelayBTMenu / 10;

                        // The reader value is in milliseconds and divided by 10 first, with
                        // integer truncation: 30 becomes index 3, 50 becomes 5 and then index 4,
                        // 100 becomes 10 and then index 5, and 15 truncates to 1.
                        if (5 == this._hidCharDelayBTMenu)
                        {
                            this._hidCharDelayBTMenu = 4;
                        }
                        else if (5 < this._hidCharDelayBTMenu)
                        {
                            this._hidCharDelayBTMenu = 5;
                        }

                        // PIN entry is allowed only in a classic list with index 2 selected; in
                        // every other case the box is disabled but still shows the PIN.
                        this._txtBluetoothPinCode.IsEnabled = (enablePinCode && (this._profileBTMenu == 2));
                        this._chkBoxBluetoothAutoConnect.IsEnabled = isSupportAutoSPP;
                        this._chkBoxBluetoothAutoReconnect.IsEnabled = isSupportAutoSPP;
                        this._chkBoxBluetoothAutoPairing.IsEnabled = isSupportAutoSPP;
                        // BLE readers get toggle and disconnect-button disabled, matching the
                        // values forced to false above.
                        this._chkBoxBluetoothToggle.IsEnabled = !isBLE;
                        this._chkBoxBluetoothDisconnectButton.IsEnabled = !isBLE;

                        // Initialize the UI's values
                        this._chkBoxBluetoothPower.IsChecked = this._powerBTMenu;
                        this._txtBluetoothMACAddress.Text = this._macAddressBTMenu;
                        this._chkBoxBluetoothAutoConnect.IsChecked = this._autoConnectBTMenu;
                        this._chkBoxBluetoothAutoReconnect.IsChecked = this._autoReconnectBTMenu;
                        this._chkBoxBluetoothAutoPowerOn.IsChecked = this._autoPowerOnBTMenu;
                        this._txtBoxBluetoothPowerOnTime.Text = this._powerOnTimeBtMenu.ToString();
                        this._chkBoxBluetoothAutoPowerOff.IsChecked = this._autoPowerOffBtMenu;
                        this._chkBoxBluetoothBeepWarning.IsChecked = this._beepWarningBtMenu;
                        this._txtBoxBluetoothPowerOffTime.Text = this._powerOffTimeBTMenu.ToString();
                        this._chkBoxBluetoothSendPowerOffMsg.IsChecked = this._sendPowerOffMessageBTMenu;
                        this._chkBoxBluetoothAutoPairing.IsChecked = this._autoPairingBTMenu;
                        // The index set here is the remapped profile; if a remap leaves it past
                        // the end of the list, the combo box shows no selection.
                        this._comboBoxBluetoothConnectDevice.SelectedIndex = this._profileBTMenu;
                        this._txtBluetoothPinCode.Text = this._pinCodeBTMenu;
                        this._txtBluetoothFWVer.Text = this._fwVerBTMenu;
                        this._chkBoxBluetoothSendWakeupNulls.IsChecked = this._sendWakeupNullsBTMenu;
                        this._chkBoxBluetoothToggle.IsChecked = this._btToggleBTMenu;
                        this._chkBoxBluetoothDisconnectButton.IsChecked = this._btDisconnectButtonBTMenu;
                        this._txtBoxBluetoothHIDAutoLock.Text = this._hidAutoLockBTMenu.ToString();
                        // Enum values are used directly as list indexes, relying on the list order
                        // matching the SDK enum.
                        this._comboBoxBluetoothHIDKeyboard.SelectedIndex = (int)this._hidKeyboardBTMenu;
                        this._comboBoxBluetoothHIDInitDelay.SelectedIndex = this._hidInitDelayBTMenu;
                        this._comboBoxBluetoothHIDCharDelay.SelectedIndex = this._hidCharDelayBTMenu;
                        this._comboBoxBluetoothHIDCtrlChar.SelectedIndex = (int)this._hidCtrlCharBTMenu;
                    }));
                }
            }
            catch (Exception ex)
            {
                // Errors are shown on the UI thread with the "warning" resource as caption, and
                // the window closes since there are no valid values to edit.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show(this, ex.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    Close();
                }));
            }

            // Runs after both success and failure, outside the try, so the flag is set whenever a
            // reader is attached.
            if (this._kdcReaderWrapper.kdcReader != null)
            {
                this._kdcReaderWrapper.kdcReader.IsWakeupRequired = true;
            }
        }

        /// <summary>
        /// Runs on the worker thread started by Save. It reads every control through the
        /// Dispatcher, converts list indexes back to device values and writes only changed
        /// settings, each as its own call, so a failure partway leaves earlier writes applied.
        /// Afterwards the window closes, or on error stays open with a message.
        /// </summary>
        private void SetBluetoothMenu()
        {
            try
            {
                // When no reader is connected nothing is written, but the window still closes
                // below.
                if (this._kdcReaderWrapper.kdcReader != null && this._kdcReaderWrapper.kdcReader.IsConnected())
                {
                    // Block the next setting process until it is finished
                    Boolean readingDone = false;

                    // Get all UI's values
                    bool power = false;
                    bool autoConnect = false;
                    bool autoReconnect = false;
                    bool autoPowerOn = false;
                    int powerOnTime = 0;
                    bool autoPowerOff = false;
                    bool beepWarning = false;
                    int powerOffTime = 0;
                    bool sendPowerOffMessage = false;
                    bool autoPairing = false;
                    int profile = 0;
                    String pinCode = String.Empty;
                    bool sendWakeupNulls = false;
                    bool btToggle = false;
                    bool btDisconnectButton = false;
                    int hidAutoLock = 0;
                    HIDKeyboard hidKeyboard = HIDKeyboard.ENGLISH;
                    int hidInitDelay = 0;
                    int hidCharDelay = 0;
                    HIDControlCharacter hidCtrlChar = HIDControlCharacter.DISABLE;

                    // Invoke runs this on the UI thread and returns only after it has run;
                    // IsChecked.Value assumes every checkbox holds true or false.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        power = this._chkBoxBluetoothPower.IsChecked.Value;
                        autoConnect = this._chkBoxBluetoothAutoConnect.IsChecked.Value;
                        autoReconnect = this._chkBoxBluetoothAutoReconnect.IsChecked.Value;
                        autoPowerOn = this._chkBoxBluetoothAutoPowerOn.IsChecked.Value;
                        // TryParse sets the out value to 0 when the text is not a number, so an
                        // empty box is saved as 0.
                        int.TryParse(this._txtBoxBluetoothPowerOnTime.Text, out powerOnTime);
                        autoPowerOff = this._chkBoxBluetoothAutoPowerOff.IsChecked.Value;
                        beepWarning = this._chkBoxBluetoothBeepWarning.IsChecked.Value;
                        int.TryParse(this._txtBoxBluetoothPowerOffTime.Text, out powerOffTime);
                        sendPowerOffMessage = this._chkBoxBluetoothSendPowerOffMsg.IsChecked.Value;
                        autoPairing = this._chkBoxBluetoothAutoPairing.IsChecked.Value;
                        profile = this._comboBoxBluetoothConnectDevice.SelectedIndex;
                        pinCode = this._txtBluetoothPinCode.Text;
                        sendWakeupNulls = this._chkBoxBluetoothSendWakeupNulls.IsChecked.Value;
                        btToggle = this._chkBoxBluetoothToggle.IsChecked.Value;
                        btDisconnectButton = this._chkBoxBluetoothDisconnectButton.IsChecked.Value;
                        int.TryParse(this._txtBoxBluetoothHIDAutoLock.Text, out hidAutoLock);
                        // The casts rely on list order matching the enum; an index of -1 from an
                        // empty selection is cast as it is.
                        hidKeyboard = (HIDKeyboard)this._comboBoxBluetoothHIDKeyboard.SelectedIndex;
                        hidInitDelay = this._comboBoxBluetoothHIDInitDelay.SelectedIndex;
                        hidCharDelay = this._comboBoxBluetoothHIDCharDelay.SelectedIndex;
                        hidCtrlChar = (HIDControlCharacter)this._comboBoxBluetoothHIDCtrlChar.SelectedIndex;

                        readingDone = true;
                    }));

                    // Wait until the UI reading is completed
                    int timeout = 2000;
                    // Polls every 100 ms for at most 2000 ms, 20 rounds, then goes on with
                    // whatever values were read.
                    while (readingDone == false)
                    {
                        System.Threading.Thread.Sleep(100);
                        timeout -= 100;
                        if (0 >= timeout)
                        {
                            break;
                        }
                    }

                    // Apply only changed item
                    if (power != this._powerBTMenu)
                    {
                        // Each setting is compared with the value stored at load time, so an
                        // untouched control causes no write to the reader.
                        this._kdcReaderWrapper.kdcReader.EnableBluetoothPower(power);
                    }

                    if (autoConnect != this._autoConnectBTMenu)
                    {
                        this._kdcReaderWrapper.kdcReader.EnableBluetoothAutoConnect(autoConnect);
                    }

                    if (autoReconnect != this._autoReconnectBTMenu)
                    {
                        this._kdcReaderWrapper.kdcReader.EnableBluetoothAutoReConnect(autoReconnect);
                    }

                    if (autoPowerOn != this._autoPowerOnBTMenu)
                    {
                        this._kdcReaderWrapper.kdcReader.EnableBluetoothAutoPowerOn(autoPowerOn);
                    }

                    if (powerOnTime != this._powerOnTimeBtMenu)
                    {
                        // The parsed number is cast straight to the delay enum, so it must be a
                        // valid underlying value of BluetoothAutoPowerOnDelay.
                        this._kdcReaderWrapper.kdcReader.SetBluetoothAutoPowerOnDelay((BluetoothAutoPowerOnDelay)powerOnTime);
                    }

                    if (autoPowerOff != this._autoPowerOffBtMenu)
                    {
                        this._kdcReaderWrapper.kdcReader.EnableBluetoothAutoPowerOff(autoPowerOff);
                    }

                    if (beepWarning != this._beepWarningBtMenu)
                    {
                        this._kdcReaderWrapper.kdcReader.EnableBluetoothBeepWarning(beepWarning);
                    }

                    if (powerOffTime != this._powerOffTimeBTMenu)
                    {
                        this._kdcReaderWrapper.kdcReader.SetBluetoothAutoPowerOffTimeout(powerOffTime);
                    }

                    if (sendPowerOffMessage != this._sendPowerOffMessageBTMenu)
                    {
                        this._kdcReaderWrapper.kdcReader.EnableBluetoothPowerOffMessage(sendPowerOffMessage);
                    }

                    if (autoPairing != this._autoPairingBTMenu)
                    {
                        this._kdcReaderWrapper.kdcReader.EnableBluetoothAutoPairing(autoPairing);
                    }

                    // Both sides are list indexes, since _profileBTMenu was remapped at load, so
                    // an untouched selection writes nothing.
                    if (profile != this._profileBTMenu)
                    {
                        // This asks the reader for BLE support rather than reusing the firmware
                        // test from GetBluetoothMenu.
                        if (this._kdcReaderWrapper.kdcReader.IsBLESupported())
                        {
                            // Convert to BLE profile
                            if (profile == 2)
                            {
                                // SPP2.0 -> BLE SPP
                                profile = 7;
                            }
                        }
                        else if (this._authChipInstalledBTMenu && this._isMFIEnabledBTMenu)
                        {
                            // "SPP", "iPhone"
                            if (profile == 1)
                            {
                                // Index 1 in the two-item list is "iPhone", written as device
                                // profile 2; index 0 stays 0.
                                profile = 2;
                            }
                        }
                        else if ((this._isMFISupportedBTMenu || !this._authChipInstalledBTMenu) && profile >= 2)
                        {
                            // The list leaves out "iPhone" (profile 2)
                            profile++;
                        }

                        // The final int is cast to BluetoothProfile without range checks.
                        this._kdcReaderWrapper.kdcReader.SetBluetoothProfile((BluetoothProfile)profile);
                    }

                    // The box text is compared with the stored PIN, which may be the "0000"
                    // default rather than what the reader reported.
                    if (pinCode != this._pinCodeBTMenu)
                    {
                        this._kdcReaderWrapper.kdcReader.SetBluetoothPinCode(pinCode);
                    }

                    if (sendWakeupNulls != this._sendWakeupNullsBTMenu)
                    {
                        this._kdcReaderWrapper.kdcReader.EnableBluetoothWakeupNull(sendWakeupNulls);
                    }

                    if (btToggle != this._btToggleBTMenu)
                    {
                        this._kdcReaderWrapper.kdcReader.EnableBluetoothToggle(btToggle);
                    }

                    if (btDisconnectButton != this._btDisconnectButtonBTMenu)
                    {
                        this._kdcReaderWrapper.kdcReader.EnableBluetoothDisconnectButton(btDisconnectButton);
                    }

                    if (hidAutoLock != this._hidAutoLockBTMenu)
                    {
                        this._kdcReaderWrapper.kdcReader.SetHIDAutoLockTime(hidAutoLock);
                    }

                    if (hidKeyboard != this._hidKeyboardBTMenu)
                    {
                        this._kdcReaderWrapper.kdcReader.SetHIDKeyboardLayout(hidKeyboard);
                    }

                    if (hidInitDelay != this._hidInitDelayBTMenu)
                    {
                        // Reverses the load mapping: indexes 0 to 3 are sent as they are, index 4
                        // as 5 and index 5 as 10.
                        if (4 == hidInitDelay)
                        {
                            hidInitDelay = 5;
                        }
                        else if (5 <= hidInitDelay)
                        {
                            hidInitDelay = 10;
                        }

                        this._kdcReaderWrapper.kdcReader.SetHIDInitialDelay(hidInitDelay);
                    }

                    if (hidCharDelay != this._hidCharDelayBTMenu)
                    {
                        // Same reversal as above, then the product gives milliseconds: index 3
                        // sends 30, index 4 sends 50 and index 5 sends 100.
                        if (4 == hidCharDelay)
                        {
                            hidCharDelay = 5;
                        }
                        else if (5 <= hidCharDelay)
                        {
                            hidCharDelay = 10;
                        }

                        this._kdcReaderWrapper.kdcReader.SetHIDInterCharacterDelay(hidCharDelay * 10);
                    }

                    if (hidCtrlChar != this._hidCtrlCharBTMenu)
                    {
                        this._kdcReaderWrapper.kdcReader.SetHIDControlCharacter(hidCtrlChar);
                    }

                }

                // Closing is queued to the UI thread because this method runs on the worker.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Close();
                }));
            }
            catch (Exception ex)
            {
                // The window stays open after an error so the values can be saved again or
                // cancelled.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show(this, ex.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }));
            }
        }

        /// <summary>
        /// Runs the action on a BackgroundWorker once the modal progress window has loaded, and
        /// closes that window when the worker finishes. The caller blocks in ShowDialog until then,
        /// even though the action runs on another thread.
        /// </summary>
        private void ShowProgressWithAction(string text, Action<ProgressWindow> action)
        {
            var window = new ProgressWindow { Text = text };
            // Starting the worker from Loaded ensures the progress window exists before the work
            // can complete and close it.
            window.Loaded += (w, args) =>
            {
                var pw = (ProgressWindow)w;
                var worker = new System.ComponentModel.BackgroundWorker();
                worker.DoWork += (s, workerArgs) =>
                {
                    // Exceptions thrown here reach RunWorkerCompleted as an error, which is not
                    // checked; both shown actions catch their own errors.
                    action(pw);
                };
                // Done is set before Close, and RunWorkerCompleted is raised on the thread that
                // started the worker, here the UI thread.
                worker.RunWorkerCompleted += (s, workerArgs) =>
                {
                    pw.Done = true;
                    pw.Close();
                };
                worker.RunWorkerAsync();
            };
            // The progress window is centred on the application's main window, not on this
            // settings window.
            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Modal; returns only after the worker completes and closes the window.
            window.ShowDialog();
        }

        /// <summary>
        /// Raised when the box hits its lower limit; the text wraps to the maximum, for example 10
        /// for the power-on delay.
        /// </summary>
        private void _txtBoxBluetoothPowerOnTime_MinValueLimited(object sender, EventArgs e)
        {
            this._txtBoxBluetoothPowerOnTime.Text = this.BluetoothPowerOnTimeMax.ToString();
        }

        /// <summary>
        /// Raised at the upper limit; the text wraps to the minimum, 0.
        /// </summary>
        private void _txtBoxBluetoothPowerOnTime_MaxValueLimited(object sender, EventArgs e)
        {
            this._txtBoxBluetoothPowerOnTime.Text = this.BluetoothPowerOnTimeMin.ToString();
        }

        /// <summary>
        /// Same wrap-around for the power-off timeout: the lower limit jumps to 30.
        /// </summary>
        private void _txtBoxBluetoothPowerOffTime_MinValueLimited(object sender, EventArgs e)
        {
            this._txtBoxBluetoothPowerOffTime.Text = this.BluetoothPowerOffTimeMax.ToString();
        }

        /// <summary>
        /// The upper limit wraps to 1.
        /// </summary>
        private void _txtBoxBluetoothPowerOffTime_MaxValueLimited(object sender, EventArgs e)
        {
            this._txtBoxBluetoothPowerOffTime.Text = this.BluetoothPowerOffTimeMin.ToString();
        }

        /// <summary>
        /// The HID auto-lock lower limit wraps to 15.
        /// </summary>
        private void _txtBoxBluetoothHIDAutoLock_MinValueLimited(object sender, EventArgs e)
        {
            this._txtBoxBluetoothHIDAutoLock.Text = this.BluetoothHIDAutoLockTimeMax.ToString();
        }

        /// <summary>
        /// The HID auto-lock upper limit wraps to 0.
        /// </summary>
        private void _txtBoxBluetoothHIDAutoLock_MaxValueLimited(object sender, EventArgs e)
        {
            this._txtBoxBluetoothHIDAutoLock.Text = this.BluetoothHIDAutoLockTimeMin.ToString();
        }

        /// <summary>
        /// Saves behind a progress window; SetBluetoothMenu closes this settings window when it
        /// succeeds.
        /// </summary>
        private void _btnSaveBluetoothMenu_Click(object sender, RoutedEventArgs e)
        {
            ShowProgressWithAction("Bluetooth settings being updated...", (window) =>
            {
                SetBluetoothMenu();
            });
        }

        /// <summary>
        /// Closes without writing anything to the reader.
        /// </summary>
        private void _btnCancelBluetoothMenu_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
