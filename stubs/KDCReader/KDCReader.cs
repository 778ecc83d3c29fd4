// Stand-in for the KDC SDK (ElnoTra.KDC.SDK) and for the KDC at the other end of its connection, written from the
// calls ValneNex Plus makes; neither the SDK nor a device can be had here.
//
// The KDC it stands for is one plain model: a KDC200 (1D, Bluetooth SPP), serial number K200000001, firmware
// v3.12.0 (build 2020.05.27), Bluetooth firmware v1.2L6, 8 MB of external memory, no MSR, NFC, UHF, BLE or MFi.
// It has 2 MB of barcode memory, a record taking 32 bytes, and comes with the three barcodes of InitialBarcodes
// stored. Every setting keeps the value it is set to until SetFactoryDefault() brings back the initial values; bulk
// data (application program and database, bitmaps, configuration, Bluetooth hosts, fonts) is kept as given. On a
// reader that is not connected nothing changes and every getter returns its empty value.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElnoTra.KDC.SDK
{
    public class KDCReader : IDisposable
    {
        #region The KDC it stands for
        private const string MODEL_NAME = "KDC200";
        private const string SERIAL_NUMBER = "K200000001";
        private const string FIRMWARE_VERSION = "v3.12.0";
        private const string FIRMWARE_BUILD_VERSION = "2020.05.27";
        private const string BLUETOOTH_FIRMWARE_VERSION = "v1.2L6";
        private const string BLUETOOTH_MAC_ADDRESS = "0019010A2B3C";
        private const int EXTERNAL_MEMORY_SIZE = 8;
        private const int BARCODE_MEMORY = 2 * 1024 * 1024;
        private const int RECORD_SIZE = 32;
        private const int FLASH_SECTOR_SIZE = 256;
        private const int SYSTEM_CONFIGURATION_SIZE = 512;
        private const int BITMAP_COUNT = 100;
        private static readonly string[] InitialBarcodes = { "8801234567893", "4006381333931", "ABC-123" };
        #endregion

        #region Device state
        private readonly object _lock = new object();
        private readonly Dictionary<string, object> _settings = new Dictionary<string, object>();
        private readonly List<string> _storedBarcodes = new List<string>(InitialBarcodes);
        private readonly Dictionary<ushort, byte[]> _bitmaps = new Dictionary<ushort, byte[]>();
        private readonly Dictionary<uint, byte[]> _fontPages = new Dictionary<uint, byte[]>();
        private Dictionary<uint, byte[]> _fontTransaction;
        private byte[] _applicationData;
        private byte[] _applicationDatabase;
        private int _applicationDatabaseLastRecord = -1;
        private byte[] _flashSector = CreateConfiguration(FLASH_SECTOR_SIZE);
        private byte[] _systemConfiguration = CreateConfiguration(SYSTEM_CONFIGURATION_SIZE);
        private byte[] _bluetoothInformation = { 0xFE };
        private TimeSpan _clockOffset = TimeSpan.Zero;
        private string _portName;
        #endregion

        #region Connection
        public KDCReader()
        {
        }

        /// <summary>
        /// Connects to the KDC on a serial port ("COM&lt;n&gt;").
        /// </summary>
        public bool Connect(string portName)
        {
            lock (_lock)
            {
                if (string.IsNullOrEmpty(portName) || !portName.StartsWith("COM", StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                _portName = portName;
                return true;
            }
        }

        public void Disconnect()
        {
            lock (_lock)
            {
                _portName = null;
            }
        }

        public bool IsConnected()
        {
            lock (_lock)
            {
                return _portName != null;
            }
        }

        public void Dispose()
        {
            Disconnect();
        }

        public bool IsWakeupRequired { set { Keep("WakeupRequired", value); } }
        #endregion

        #region Kept values
        private T Value<T>(string name, T initial)
        {
            lock (_lock)
            {
                if (_portName == null)
                {
                    return typeof(T) == typeof(string) ? (T)(object)string.Empty : default(T);
                }
                object value;
                return _settings.TryGetValue(name, out value) ? (T)value : initial;
            }
        }

        private void Keep(string name, object value)
        {
            lock (_lock)
            {
                if (_portName != null)
                {
                    _settings[name] = value;
                }
            }
        }

        private T Device<T>(Func<T> read)
        {
            lock (_lock)
            {
                return _portName != null ? read() : default(T);
            }
        }

        private void Device(Action write)
        {
            lock (_lock)
            {
                if (_portName != null)
                {
                    write();
                }
            }
        }

        private static byte[] Copy(byte[] data)
        {
            return data == null ? null : (byte[])data.Clone();
        }

        /// <summary>
        /// A configuration page as the KDC keeps it: its signature 0x12346587 in bytes 3, 2, 0, 1 and, in the 512-byte
        /// system configuration, the sum of bytes 12 on in bytes 8 to 11 (all zero here).
        /// </summary>
        private static byte[] CreateConfiguration(int size)
        {
            byte[] page = new byte[size];
            page[0] = 0x65;
            page[1] = 0x87;
            page[2] = 0x34;
            page[3] = 0x12;
            return page;
        }
        #endregion

        #region Identity and capabilities
        public string ModelName { get { return Value("ModelName", MODEL_NAME); } }
        public string GetKDCModelName() { return ModelName; }
        public string GetSerialNumber() { return Value("SerialNumber", SERIAL_NUMBER); }
        public string GetFirmwareVersion() { return Value("FirmwareVersion", FIRMWARE_VERSION); }
        public string GetFirmwareBuildVersion() { return Value("FirmwareBuildVersion", FIRMWARE_BUILD_VERSION); }
        public string GetBluetoothFirmwareVersion() { return Value("BluetoothFirmwareVersion", BLUETOOTH_FIRMWARE_VERSION); }
        public string GetBluetoothMACAddress() { return Value("BluetoothMACAddress", BLUETOOTH_MAC_ADDRESS); }
        public int GetExternalMemorySize() { return Value("ExternalMemorySize", EXTERNAL_MEMORY_SIZE); }
        public bool IsMSRSupported() { return false; }
        public bool IsNFCSupported() { return false; }
        public bool IsNFCModuleAttached() { return false; }
        public bool IsUHFSupported() { return false; }
        public bool IsUHFModuleAttached() { return false; }
        public bool IsBLESupported() { return false; }
        public bool IsModel2D() { return false; }
        public bool IsiOSAuthenticationChipInstalled() { return false; }
        public bool IsMfiModeSupported() { return false; }
        public string GetUHFId() { return string.Empty; }
        public UHFModuleType GetUHFModuleType() { return Value("UHFModuleType", UHFModuleType.MODULE_0_5W_TYPE1); }
        public int GetBatteryLevel() { return Value("BatteryLevel", 100); }
        public int GetExtendedBatteryLevel() { return Value("ExtendedBatteryLevel", 0); }
        #endregion

        #region System
        public void SetFactoryDefault()
        {
            Device(() => _settings.Clear());
        }

        /// <summary>
        /// The KDC restarts: the connection drops.
        /// </summary>
        public void ResetKDCDevice()
        {
            Device(() => _portName = null);
        }

        public int GetNumberOfStoredBarcode() { return Device(() => _storedBarcodes.Count); }
        public int GetMemoryLeft() { return Device(() => (BARCODE_MEMORY - _storedBarcodes.Count * RECORD_SIZE) / 1024); }
        public void EraseMemory() { Device(() => _storedBarcodes.Clear()); }

        public DateTime GetTime() { return Device(() => DateTime.Now + _clockOffset); }
        public void SetTime(DateTime time) { Device(() => _clockOffset = time - DateTime.Now); }

        public int GetSleepTimeout() { return Value("SleepTimeout", 60); }
        public void SetSleepTimeout(int seconds) { Keep("SleepTimeout", seconds); }
        public Volume GetBeeperVolume() { return Value("BeeperVolume", Volume.HIGH); }
        public void SetBeeperVolume(Volume volume) { Keep("BeeperVolume", volume); }
        public bool ISMFiModeEnabled() { return Value("MFiMode", false); }
        public void EnableMFiMode(bool enable) { Keep("MFiMode", enable); }
        public bool IsBeepSoundEnabled() { return Value("BeepSound", true); }
        public void EnableBeepSound(bool enable) { Keep("BeepSound", enable); }
        public bool IsAutoEraseEnabled() { return Value("AutoErase", false); }
        public void EnableAutoErase(bool enable) { Keep("AutoErase", enable); }
        public bool IsMenuBarcodeStateEnabled() { return Value("MenuBarcodeState", false); }
        public void EnableMenuBarcodeState(bool enable) { Keep("MenuBarcodeState", enable); }
        public int GetUSBMode() { return Value("USBMode", 0x0001); }
        public void SetUSBMode(int mode) { Keep("USBMode", mode); }
        public MultiLanguage GetMultiLanguage() { return Value("MultiLanguage", MultiLanguage.ENGLISH_ONLY); }
        public void SetMultiLanguage(MultiLanguage language) { Keep("MultiLanguage", language); }
        public int GetHibernationTimeout() { return Value("HibernationTimeout", 0); }
        public void SetHibernationTimeout(int minutes) { Keep("HibernationTimeout", minutes); }
        #endregion

        #region Fonts and language strings
        public void BeginDownloadFontTransaction()
        {
            Device(() => _fontTransaction = new Dictionary<uint, byte[]>());
        }

        public void DownloadFontData(byte[] data, uint address)
        {
            Device(() =>
            {
                if (_fontTransaction != null && data != null)
                {
                    _fontTransaction[address] = Copy(data);
                }
            });
        }

        public void EndDownloadFontTransaction()
        {
            Device(() =>
            {
                if (_fontTransaction != null)
                {
                    foreach (KeyValuePair<uint, byte[]> page in _fontTransaction)
                    {
                        _fontPages[page.Key] = page.Value;
                    }
                    _fontTransaction = null;
                }
            });
        }

        public bool IsLanguageStringsAndFontsFound() { return Device(() => _fontPages.Count > 0); }
        #endregion

        #region Data process
        public DataProcess GetDataProcessMode() { return Value("DataProcessMode", DataProcess.WEDGE_STORE_ALWAYS); }
        public void SetDataProcessMode(DataProcess mode) { Keep("DataProcessMode", mode); }
        public DataFormat GetDataFormat() { return Value("DataFormat", DataFormat.BARCODE_ONLY); }
        public void SetDataFormat(DataFormat format) { Keep("DataFormat", format); }
        public string GetDataPrefix() { return Value("DataPrefix", string.Empty); }
        public void SetDataPrefix(string prefix) { Keep("DataPrefix", prefix ?? string.Empty); }
        public string GetDataSuffix() { return Value("DataSuffix", string.Empty); }
        public void SetDataSuffix(string suffix) { Keep("DataSuffix", suffix ?? string.Empty); }
        public AIMIDStatus GetAIMIDSetting() { return Value("AIMIDSetting", AIMIDStatus.NONE); }
        public void SetAIMIDSetting(AIMIDStatus status) { Keep("AIMIDSetting", status); }
        public DataTerminator GetDataTerminator() { return Value("DataTerminator", DataTerminator.CR); }
        public void SetDataTerminator(DataTerminator terminator) { Keep("DataTerminator", terminator); }
        public bool IsDuplicateCheckEnabled() { return Value("DuplicateCheck", false); }
        public void EnableDuplicateCheck(bool enable) { Keep("DuplicateCheck", enable); }
        public int GetPartialDataStartPosition() { return Value("PartialDataStartPosition", 1); }
        public void SetPartialDataStartPosition(int position) { Keep("PartialDataStartPosition", position); }
        public int GetPartialDataLength() { return Value("PartialDataLength", 0); }
        public void SetPartialDataLength(int length) { Keep("PartialDataLength", length); }
        public PartialDataAction GetPartialDataAction() { return Value("PartialDataAction", PartialDataAction.ERASE); }
        public void SetPartialDataAction(PartialDataAction action) { Keep("PartialDataAction", action); }
        public bool IsAgeVerifyEnabled() { return Value("AgeVerify", false); }
        public void EnableAgeVerify(bool enable) { Keep("AgeVerify", enable); }
        #endregion

        #region Scan options, barcode options and symbologies
        public int GetScanTimeout() { return Value("ScanTimeout", 3000); }
        public void SetScanTimeout(int milliseconds) { Keep("ScanTimeout", milliseconds); }
        public int GetMinimumBarcodeLength() { return Value("MinimumBarcodeLength", 2); }
        public void SetMinimumBarcodeLength(int length) { Keep("MinimumBarcodeLength", length); }
        public bool IsAutoTriggerEnabled() { return Value("AutoTrigger", false); }
        public void EnableAutoTrigger(bool enable) { Keep("AutoTrigger", enable); }
        public RereadDelay GetAutoTriggerRereadDelay() { return Value("AutoTriggerRereadDelay", RereadDelay.CONTINUOUS); }
        public void SetAutoTriggerRereadDelay(RereadDelay delay) { Keep("AutoTriggerRereadDelay", delay); }
        public bool IsScanIfConnectedEnabled() { return Value("ScanIfConnected", false); }
        public void EnableScanIfConnected(bool enable) { Keep("ScanIfConnected", enable); }
        public bool IsScanCenteringEnabled() { return Value("ScanCentering", false); }
        public void EnableScanCentering(bool enable) { Keep("ScanCentering", enable); }
        public SecurityLevel GetSecurityLevel() { return Value("SecurityLevel", SecurityLevel.ONE); }
        public void SetSecurityLevel(SecurityLevel level) { Keep("SecurityLevel", level); }
        public MRZMode GetMRZMode() { return Value("MRZMode", MRZMode.MRZ_MODE_OCR); }

        public KDCBarcodeOption GetBarcodeOption()
        {
            KDCBarcodeOption option = Value<KDCBarcodeOption>("BarcodeOption", null);
            return option != null ? option.Copy() : Device(() => new KDCBarcodeOption());
        }

        public void SetBarcodeOption(KDCBarcodeOption option)
        {
            if (option != null)
            {
                Keep("BarcodeOption", option.Copy());
            }
        }

        public KDCSymbology GetSymbology()
        {
            KDCSymbology symbology = Value<KDCSymbology>("Symbology", null);
            if (symbology != null)
            {
                return symbology.Copy();
            }
            return Device(() =>
            {
                KDCSymbology all = new KDCSymbology();
                foreach (Symbology each in all.GetAvailableSymbology())
                {
                    all.Enable(each);
                }
                return all;
            });
        }

        public void SetSymbology(KDCSymbology symbology)
        {
            if (symbology != null)
            {
                Keep("Symbology", symbology.Copy());
            }
        }

        public bool IsPDF417Enabled()
        {
            KDCSymbology symbology = GetSymbology();
            return symbology != null && symbology.GetSelectedSymbology().Contains(Symbology.PDF417);
        }
        #endregion

        #region MSR
        public MSRDataType GetMSRDataType() { return Value("MSRDataType", MSRDataType.PAYLOAD); }
        public void SetMSRDataType(MSRDataType type) { Keep("MSRDataType", type); }

        public KDCMSRTrack GetMSRTrackSelection()
        {
            byte[] tracks = Value<byte[]>("MSRTrackSelection", new byte[] { 0x07 });
            return tracks != null ? new KDCMSRTrack(tracks) : null;
        }

        public void SetMSRTrackSelection(KDCMSRTrack track)
        {
            if (track != null)
            {
                Keep("MSRTrackSelection", track.GetBytes());
            }
        }

        public bool IsMSRErrorBeepEnabled() { return Value("MSRErrorBeep", true); }
        public void EnableMSRErrorBeep(bool enable) { Keep("MSRErrorBeep", enable); }
        public MSRDataEncryption GetMSRDataEncryption() { return Value("MSRDataEncryption", MSRDataEncryption.NONE); }
        public void SetMSRDataEncryption(MSRDataEncryption encryption) { Keep("MSRDataEncryption", encryption); }
        public AESBitLengths GetAESKeyLength() { return Value("AESKeyLength", AESBitLengths.AES_128_BITS); }
        public void SetAESKeyLength(AESBitLengths length) { Keep("AESKeyLength", length); }
        public string GetAESKey() { return Value("AESKey", string.Empty); }
        public void SetAESKey(string key) { Keep("AESKey", key ?? string.Empty); }
        public MSRCardType GetMSRCardType() { return Value("MSRCardType", MSRCardType.ISO); }
        public void SetMSRCardType(MSRCardType type) { Keep("MSRCardType", type); }
        public MSRTrackSeparator GetMSRTrackSeparator() { return Value("MSRTrackSeparator", MSRTrackSeparator.NONE); }
        public void SetMSRTrackSeparator(MSRTrackSeparator separator) { Keep("MSRTrackSeparator", separator); }
        public bool IsMSRStartEndSentinelAttached() { return Value("MSRStartEndSentinel", false); }
        public void EnableMSRStartEndSentinelAttach(bool enable) { Keep("MSRStartEndSentinel", enable); }
        public int GetPartialDataMSRStartPosition() { return Value("PartialDataMSRStartPosition", 1); }
        public void SetPartialDataMSRStartPosition(int position) { Keep("PartialDataMSRStartPosition", position); }
        public int GetPartialDataMSRLength() { return Value("PartialDataMSRLength", 0); }
        public void SetPartialDataMSRLength(int length) { Keep("PartialDataMSRLength", length); }
        public PartialDataAction GetPartialDataMSRAction() { return Value("PartialDataMSRAction", PartialDataAction.ERASE); }
        public void SetPartialDataMSRAction(PartialDataAction action) { Keep("PartialDataMSRAction", action); }
        #endregion

        #region NFC
        public bool IsNFCPowerEnabled() { return Value("NFCPower", false); }
        public void EnableNFCPower(bool enable) { Keep("NFCPower", enable); }
        public NFCDataFormat GetNFCDataFormat() { return Value("NFCDataFormat", NFCDataFormat.NDEF_PAYLOAD); }
        public void SetNFCDataFormat(NFCDataFormat format) { Keep("NFCDataFormat", format); }
        public bool IsNFCUIDOnlyEnabled() { return Value("NFCUIDOnly", false); }
        public void EnableNFCUIDOnly() { Keep("NFCUIDOnly", true); }
        public void DisableNFCUIDOnly() { Keep("NFCUIDOnly", false); }
        #endregion

        #region Bluetooth and HID
        public bool IsBluetoothPowerEnabled() { return Value("BluetoothPower", true); }
        public void EnableBluetoothPower(bool enable) { Keep("BluetoothPower", enable); }
        public bool IsAutoConnectEnabled() { return Value("BluetoothAutoConnect", true); }
        public void EnableBluetoothAutoConnect(bool enable) { Keep("BluetoothAutoConnect", enable); }
        public bool IsBluetoothAutoReConnectEnabled() { return Value("BluetoothAutoReConnect", false); }
        public void EnableBluetoothAutoReConnect(bool enable) { Keep("BluetoothAutoReConnect", enable); }
        public bool IsAutoPowerOnEnabled() { return Value("BluetoothAutoPowerOn", false); }
        public void EnableBluetoothAutoPowerOn(bool enable) { Keep("BluetoothAutoPowerOn", enable); }
        public BluetoothAutoPowerOnDelay GetBluetoothAutoPowerOnDelay() { return Value("BluetoothAutoPowerOnDelay", (BluetoothAutoPowerOnDelay)0); }
        public void SetBluetoothAutoPowerOnDelay(BluetoothAutoPowerOnDelay delay) { Keep("BluetoothAutoPowerOnDelay", delay); }
        public bool IsBluetoothAutoPowerOffEnabled() { return Value("BluetoothAutoPowerOff", false); }
        public void EnableBluetoothAutoPowerOff(bool enable) { Keep("BluetoothAutoPowerOff", enable); }
        public bool IsBluetoothBeepWarningEnabled() { return Value("BluetoothBeepWarning", true); }
        public void EnableBluetoothBeepWarning(bool enable) { Keep("BluetoothBeepWarning", enable); }
        public int GetBluetoothAutoPowerOffTimeout() { return Value("BluetoothAutoPowerOffTimeout", 10); }
        public void SetBluetoothAutoPowerOffTimeout(int minutes) { Keep("BluetoothAutoPowerOffTimeout", minutes); }
        public bool IsPowerOffMessageEnabled() { return Value("BluetoothPowerOffMessage", false); }
        public void EnableBluetoothPowerOffMessage(bool enable) { Keep("BluetoothPowerOffMessage", enable); }
        public BluetoothProfile GetBluetoothProfile() { return Value("BluetoothProfile", (BluetoothProfile)0); }
        public void SetBluetoothProfile(BluetoothProfile profile) { Keep("BluetoothProfile", profile); }
        public string GetBluetoothPinCode() { return Value("BluetoothPinCode", "0000"); }
        public void SetBluetoothPinCode(string pinCode) { Keep("BluetoothPinCode", pinCode ?? string.Empty); }
        public bool IsWakeupNullsEnabled() { return Value("BluetoothWakeupNull", false); }
        public void EnableBluetoothWakeupNull(bool enable) { Keep("BluetoothWakeupNull", enable); }
        public bool IsBluetoothToggleEnabled() { return Value("BluetoothToggle", false); }
        public void EnableBluetoothToggle(bool enable) { Keep("BluetoothToggle", enable); }
        public bool IsBluetoothDisconnectButtonEnabled() { return Value("BluetoothDisconnectButton", false); }
        public void EnableBluetoothDisconnectButton(bool enable) { Keep("BluetoothDisconnectButton", enable); }
        public bool IsBluetoothAutoPairingEnabled() { return Value("BluetoothAutoPairing", false); }
        public void EnableBluetoothAutoPairing(bool enable) { Keep("BluetoothAutoPairing", enable); }
        public int GetHIDAutoLockTime() { return Value("HIDAutoLockTime", 0); }
        public void SetHIDAutoLockTime(int time) { Keep("HIDAutoLockTime", time); }
        public HIDKeyboard GetHIDKeyboardLayout() { return Value("HIDKeyboardLayout", HIDKeyboard.ENGLISH); }
        public void SetHIDKeyboardLayout(HIDKeyboard layout) { Keep("HIDKeyboardLayout", layout); }
        public int GetHIDInitialDelay() { return Value("HIDInitialDelay", 0); }
        public void SetHIDInitialDelay(int seconds) { Keep("HIDInitialDelay", seconds); }
        public int GetHIDInterCharacterDelay() { return Value("HIDInterCharacterDelay", 0); }
        public void SetHIDInterCharacterDelay(int milliseconds) { Keep("HIDInterCharacterDelay", milliseconds); }
        public HIDControlCharacter GetHIDControlCharacter() { return Value("HIDControlCharacter", HIDControlCharacter.DISABLE); }
        public void SetHIDControlCharacter(HIDControlCharacter character) { Keep("HIDControlCharacter", character); }
        public string GetBluetoothName() { return Value("BluetoothName", MODEL_NAME + " " + SERIAL_NUMBER); }

        public bool SetBluetoothName(string name)
        {
            if (!IsConnected() || string.IsNullOrEmpty(name))
            {
                return false;
            }
            Keep("BluetoothName", name);
            return true;
        }

        /// <summary>
        /// The registered hosts: the list as SetBluetoothInformation was given it, without its 4-byte header.
        /// </summary>
        public byte[] GetBluetoothInformation() { return Device(() => Copy(_bluetoothInformation)); }

        /// <summary>
        /// The hosts found in range: the stand-in has no radio, so the list is empty.
        /// </summary>
        public byte[] DiscoverBluetoothInformation() { return Device(() => new byte[] { 0xFE }); }

        /// <summary>
        /// Registers hosts: 0x55 0x55, the length of the rest (high, low byte), then the list, ended by 0xFE 0xFE.
        /// </summary>
        public void SetBluetoothInformation(byte[] data)
        {
            Device(() =>
            {
                if (data != null && data.Length > 4 && data[0] == 0x55 && data[1] == 0x55 && (data[2] << 8 | data[3]) == data.Length - 4)
                {
                    _bluetoothInformation = data.Skip(4).ToArray();
                }
            });
        }
        #endregion

        #region Configuration, bitmaps, application program and database
        public byte[] GetSystemConfiguration() { return Device(() => Copy(_systemConfiguration)); }

        public void SetSystemConfiguration(byte[] data)
        {
            Device(() =>
            {
                if (data != null && data.Length == SYSTEM_CONFIGURATION_SIZE)
                {
                    _systemConfiguration = Copy(data);
                }
            });
        }

        public byte[] GetFlashDataBySectorNumber(int sector)
        {
            return Device(() => sector == 1023 ? Copy(_flashSector) : new byte[FLASH_SECTOR_SIZE]);
        }

        public void SetFlashDataBySectorNumber(byte[] data, int sector)
        {
            Device(() =>
            {
                if (sector == 1023 && data != null && data.Length == FLASH_SECTOR_SIZE)
                {
                    _flashSector = Copy(data);
                }
            });
        }

        public byte[] GetBitmapByIndex(ushort index)
        {
            return Device(() =>
            {
                byte[] bitmap;
                return _bitmaps.TryGetValue(index, out bitmap) ? Copy(bitmap) : null;
            });
        }

        public void SetBitmapByIndex(byte[] bitmap, ushort index)
        {
            Device(() =>
            {
                if (bitmap != null && index >= 1 && index <= BITMAP_COUNT)
                {
                    _bitmaps[index] = Copy(bitmap);
                }
            });
        }

        public byte[] GetApplicationData() { return Device(() => Copy(_applicationData)); }
        public void SetApplicationData(byte[] data) { Device(() => _applicationData = Copy(data)); }

        public void SetApplicationDatabase(byte[] database)
        {
            Device(() =>
            {
                _applicationDatabase = Copy(database);
                _applicationDatabaseLastRecord = -1;
            });
        }

        public void SetApplicationDatabaseEx(byte[] database, int lastRecord)
        {
            Device(() =>
            {
                _applicationDatabase = Copy(database);
                _applicationDatabaseLastRecord = lastRecord;
            });
        }

        public void ClearApplicationDatabase()
        {
            Device(() =>
            {
                _applicationDatabase = null;
                _applicationDatabaseLastRecord = -1;
            });
        }
        #endregion

        #region UHF
        public bool IsUHFPowerEnabled() { return Value("UHFPower", false); }
        public void EnableUHFPower(bool enable) { Keep("UHFPower", enable); }
        public int GetUHFPowerLevelEx() { return Value("UHFPowerLevelEx", 0); }
        public void SetUHFPowerLevelEx(int level) { Keep("UHFPowerLevelEx", level); }
        public UHFPowerLevel GetUHFPowerLevel() { return Value("UHFPowerLevel", (UHFPowerLevel)0); }
        public void SetUHFPowerLevel(UHFPowerLevel level) { Keep("UHFPowerLevel", level); }
        public UHFDataFormat GetUHFDataFormat() { return Value("UHFDataFormat", UHFDataFormat.BINARY); }
        public void SetUHFDataFormat(UHFDataFormat format) { Keep("UHFDataFormat", format); }
        public UHFReadMode GetUHFReadMode() { return Value("UHFReadMode", UHFReadMode.RFID); }
        public void SetUHFReadMode(UHFReadMode mode) { Keep("UHFReadMode", mode); }
        public UHFDataType GetUHFDataType() { return Value("UHFDataType", UHFDataType.EPC); }
        public void SetUHFDataType(UHFDataType type) { Keep("UHFDataType", type); }
        public UHFRegion GetUHFRegion() { return Value("UHFRegion", (UHFRegion)1); }
        public void SetUHFRegion(UHFRegion region) { Keep("UHFRegion", region); }
        public bool IsUHFSmartHoppingEnabled() { return Value("UHFSmartHopping", false); }
        public void EnableUHFSmartHopping(bool enable) { Keep("UHFSmartHopping", enable); }
        public bool IsUHFDuplicateCheckEnabled() { return Value("UHFDuplicateCheck", false); }
        public void EnableUHFDuplicateCheck(bool enable) { Keep("UHFDuplicateCheck", enable); }
        public bool IsUHFStopActiveReadEnabled() { return Value("UHFStopActiveRead", false); }
        public void EnableUHFStopActiveRead(bool enable) { Keep("UHFStopActiveRead", enable); }
        public bool IsUHFStoreDataEnabled() { return Value("UHFStoreData", false); }
        public void EnableUHFStoreData(bool enable) { Keep("UHFStoreData", enable); }
        public bool IsUHFChargingEnabled() { return Value("UHFCharging", false); }
        public void EnableUHFCharging(bool enable) { Keep("UHFCharging", enable); }
        public bool IsUHFBurstModeEnabled() { return Value("UHFBurstMode", false); }
        public void EnableUHFBurstMode(bool enable) { Keep("UHFBurstMode", enable); }
        public bool IsUHFKeyEventEnabled() { return Value("UHFKeyEvent", false); }
        public void EnableUHFKeyEvent(bool enable) { Keep("UHFKeyEvent", enable); }
        public UHFReadTagMode GetUHFReadTagMode() { return Value("UHFReadTagMode", UHFReadTagMode.SINGLE); }
        public void SetUHFReadTagMode(UHFReadTagMode mode) { Keep("UHFReadTagMode", mode); }
        public int GetUHFReadingTimeout() { return Value("UHFReadingTimeout", 3000); }
        public void SetUHFReadingTimeout(int milliseconds) { Keep("UHFReadingTimeout", milliseconds); }
        public int GetUHFBeepCount() { return Value("UHFBeepCount", 1); }
        public void SetUHFBeepCount(int count) { Keep("UHFBeepCount", count); }
        #endregion

        #region Social-distance finding
        public SDFindingRange GetSDFindingRange() { return Value("SDFindingRange", SDFindingRange.SD_FINDING_RANGE_DISABLE); }
        public void SetSDFindingRange(SDFindingRange range) { Keep("SDFindingRange", range); }
        public SDFindingSecurity GetSDFindingSecurity() { return Value("SDFindingSecurity", SDFindingSecurity.SD_FINDING_SECURITY_DISABLE); }
        public void SetSDFindingSecurity(SDFindingSecurity security) { Keep("SDFindingSecurity", security); }
        public string GetSDFindingCustomKeyData() { return Value("SDFindingCustomKeyData", string.Empty); }
        public void SetSDFindingCustomKeyData(string key) { Keep("SDFindingCustomKeyData", key ?? string.Empty); }
        public bool IsSDFindingHostAlertEnabled() { return Value("SDFindingHostAlert", false); }
        public void EnableSDFindingHostAlert(bool enable) { Keep("SDFindingHostAlert", enable); }
        public bool IsSDFindingBeepEnabled() { return Value("SDFindingBeep", true); }
        public void EnableSDFindingBeep(bool enable) { Keep("SDFindingBeep", enable); }
        public bool IsSDFindingVibratorEnabled() { return Value("SDFindingVibrator", false); }
        public void EnableSDFindingVibrator(bool enable) { Keep("SDFindingVibrator", enable); }
        public bool IsSDFindingStoreEnabled() { return Value("SDFindingStore", false); }
        public void EnableSDFindingStore(bool enable) { Keep("SDFindingStore", enable); }
        #endregion
    }
}
