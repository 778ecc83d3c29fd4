// Stand-in for the KDC SDK (ElnoTra.KDC.SDK) and for the KDCs at the other end of its connections, written from the
// calls ValneNex Plus makes; neither the SDK nor a device can be had here.
//
// Each serial port COM<n> is one KDC, kept for the life of the program: reconnecting, or a new reader on the same
// port, finds it as it was left. Its serial number is its model's prefix and n (COM7: K200000007). The number's
// parity chooses the model:
// - odd n: a KDC200, 1D, firmware v3.12.0 (build 2020.05.27), Bluetooth SPP firmware v1.3.0 (auto SPP pairing), no
//   MSR, NFC, UHF or BLE; its configuration page is flash sector 1023 (256 bytes);
// - even n: a KDC480, 2D, firmware v4.2.0R (build 2021.03.15; new architecture, its configuration page is the
//   512-byte system configuration), BLE Bluetooth firmware 050030 (Social Distance Finding), MSR, an NFC module and
//   a UHF module.
// Both read PDF417, have no iOS authentication chip or MFi, 8 MB of external memory and 2 MB of barcode memory (a
// record taking 32 bytes), and come with the three barcodes of InitialBarcodes stored. The two Bluetooth hosts in
// range of every KDC are those of HostsInRange. Every setting keeps the value it is set to until SetFactoryDefault()
// brings back the initial values, and the configuration page carries all of them (see PageSettings); bulk data
// (application program and database, bitmaps, Bluetooth hosts, fonts) is kept as given. On a reader that is not
// connected nothing changes and every getter returns its empty value.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ElnoTra.KDC.SDK
{
    public class KDCReader : IDisposable
    {
        #region The KDCs it stands for
        private class Model
        {
            public string Name, SerialPrefix, Firmware, FirmwareBuild, BluetoothFirmware;
            public bool Is2D, MSR, NFC, UHF, BLE, PDF417;
        }

        private static readonly Model Model1D = new Model
        {
            Name = "KDC200", SerialPrefix = "K200", Firmware = "v3.12.0", FirmwareBuild = "2020.05.27", BluetoothFirmware = "v1.3.0",
            PDF417 = true
        };

        private static readonly Model Model2D = new Model
        {
            Name = "KDC480", SerialPrefix = "K480", Firmware = "v4.2.0R", FirmwareBuild = "2021.03.15", BluetoothFirmware = "050030",
            Is2D = true, MSR = true, NFC = true, UHF = true, BLE = true, PDF417 = true
        };

        private const int EXTERNAL_MEMORY_SIZE = 8;
        private const int BARCODE_MEMORY = 2 * 1024 * 1024;
        private const int RECORD_SIZE = 32;
        private const int FLASH_SECTOR_SIZE = 256;
        private const int SYSTEM_CONFIGURATION_SIZE = 512;
        private const int BITMAP_COUNT = 100;
        private static readonly string[] InitialBarcodes = { "8801234567893", "4006381333931", "ABC-123" };

        /// <summary>The Bluetooth hosts in range: address and name.</summary>
        private static readonly string[,] HostsInRange = { { "00155D01A2B3", "OFFICE-PC" }, { "8C8590C4D5E6", "WAREHOUSE-TABLET" } };
        #endregion

        #region Device state
        /// <summary>One KDC: its model, its number and all it keeps.</summary>
        private class Device
        {
            public Model Model;
            public int Number;
            public readonly Dictionary<string, object> Settings = new Dictionary<string, object>();
            public readonly List<string> StoredBarcodes = new List<string>(InitialBarcodes);
            public readonly Dictionary<ushort, byte[]> Bitmaps = new Dictionary<ushort, byte[]>();
            public readonly Dictionary<uint, byte[]> FontPages = new Dictionary<uint, byte[]>();
            public Dictionary<uint, byte[]> FontTransaction;
            public byte[] ApplicationData;
            public byte[] ApplicationDatabase;
            public int ApplicationDatabaseLastRecord = -1;
            public byte[] BluetoothInformation = { 0xFE };
            public TimeSpan ClockOffset = TimeSpan.Zero;

            public string SerialNumber { get { return Model.SerialPrefix + Number.ToString("D6"); } }
        }

        private static readonly object _lock = new object();
        private static readonly Dictionary<int, Device> _devices = new Dictionary<int, Device>();
        private Device _device;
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
            Match port = Regex.Match(portName ?? string.Empty, @"^COM(\d{1,6})$", RegexOptions.IgnoreCase);
            if (!port.Success)
            {
                return false;
            }
            int number = int.Parse(port.Groups[1].Value);
            lock (_lock)
            {
                if (!_devices.TryGetValue(number, out _device))
                {
                    _device = new Device { Model = number % 2 == 1 ? Model1D : Model2D, Number = number };
                    _devices[number] = _device;
                }
                return true;
            }
        }

        public void Disconnect()
        {
            lock (_lock)
            {
                _device = null;
            }
        }

        public bool IsConnected()
        {
            lock (_lock)
            {
                return _device != null;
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
            return OnDevice(device =>
            {
                object value;
                return device.Settings.TryGetValue(name, out value) ? (T)value : initial;
            });
        }

        private void Keep(string name, object value)
        {
            OnDevice(device => device.Settings[name] = value);
        }

        private T OnDevice<T>(Func<Device, T> read)
        {
            lock (_lock)
            {
                if (_device == null)
                {
                    return typeof(T) == typeof(string) ? (T)(object)string.Empty : default(T);
                }
                return read(_device);
            }
        }

        private void OnDevice(Action<Device> write)
        {
            lock (_lock)
            {
                if (_device != null)
                {
                    write(_device);
                }
            }
        }

        private static byte[] Copy(byte[] data)
        {
            return data == null ? null : (byte[])data.Clone();
        }
        #endregion

        #region Identity and capabilities
        public string ModelName { get { return OnDevice(device => device.Model.Name); } }
        public string GetKDCModelName() { return ModelName; }
        public string GetSerialNumber() { return OnDevice(device => device.SerialNumber); }
        public string GetFirmwareVersion() { return OnDevice(device => device.Model.Firmware); }
        public string GetFirmwareBuildVersion() { return OnDevice(device => device.Model.FirmwareBuild); }
        public string GetBluetoothFirmwareVersion() { return OnDevice(device => device.Model.BluetoothFirmware); }
        public string GetBluetoothMACAddress() { return OnDevice(device => "0019010A" + device.Number.ToString("X4")); }
        public int GetExternalMemorySize() { return OnDevice(device => EXTERNAL_MEMORY_SIZE); }
        public bool IsMSRSupported() { return OnDevice(device => device.Model.MSR); }
        public bool IsNFCSupported() { return OnDevice(device => device.Model.NFC); }
        public bool IsNFCModuleAttached() { return OnDevice(device => device.Model.NFC); }
        public bool IsUHFSupported() { return OnDevice(device => device.Model.UHF); }
        public bool IsUHFModuleAttached() { return OnDevice(device => device.Model.UHF); }
        public bool IsBLESupported() { return OnDevice(device => device.Model.BLE); }
        public bool IsModel2D() { return OnDevice(device => device.Model.Is2D); }
        /// <summary>
        /// This and IsMfiModeSupported give a fixed false in this stub, for either model and with
        /// or without a connection, where the SDK reports what the connected device has.
        /// </summary>
        public bool IsiOSAuthenticationChipInstalled() { return false; }
        public bool IsMfiModeSupported() { return false; }
        /// <summary>
        /// A fixed empty string in this stub, even for the model with a UHF module, where the SDK
        /// reads the ID from the device.
        /// </summary>
        public string GetUHFId() { return string.Empty; }
        /// <summary>
        /// Nothing in this stub keeps a UHFModuleType, so every device reports MODULE_0_5W_TYPE1,
        /// with or without a UHF module, where the SDK reads the type from the device.
        /// </summary>
        public UHFModuleType GetUHFModuleType() { return Value("UHFModuleType", UHFModuleType.MODULE_0_5W_TYPE1); }
        /// <summary>
        /// Nothing in this stub keeps BatteryLevel or ExtendedBatteryLevel. A connected device
        /// therefore reports 100 here and 0 from GetExtendedBatteryLevel, and both are 0 without a
        /// connection, where the SDK reads the charge from the device.
        /// </summary>
        public int GetBatteryLevel() { return Value("BatteryLevel", 100); }
        public int GetExtendedBatteryLevel() { return Value("ExtendedBatteryLevel", 0); }
        #endregion

        #region System
        public void SetFactoryDefault()
        {
            OnDevice(device => device.Settings.Clear());
        }

        /// <summary>
        /// The KDC restarts: the connection drops.
        /// </summary>
        public void ResetKDCDevice()
        {
            OnDevice(device => _device = null);
        }

        public int GetNumberOfStoredBarcode() { return OnDevice(device => device.StoredBarcodes.Count); }
        public int GetMemoryLeft() { return OnDevice(device => (BARCODE_MEMORY - device.StoredBarcodes.Count * RECORD_SIZE) / 1024); }
        public void EraseMemory() { OnDevice(device => device.StoredBarcodes.Clear()); }

        public DateTime GetTime() { return OnDevice(device => DateTime.Now + device.ClockOffset); }
        public void SetTime(DateTime time) { OnDevice(device => device.ClockOffset = time - DateTime.Now); }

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
            OnDevice(device => device.FontTransaction = new Dictionary<uint, byte[]>());
        }

        public void DownloadFontData(byte[] data, uint address)
        {
            OnDevice(device =>
            {
                if (device.FontTransaction != null && data != null)
                {
                    device.FontTransaction[address] = Copy(data);
                }
            });
        }

        public void EndDownloadFontTransaction()
        {
            OnDevice(device =>
            {
                if (device.FontTransaction != null)
                {
                    foreach (KeyValuePair<uint, byte[]> page in device.FontTransaction)
                    {
                        device.FontPages[page.Key] = page.Value;
                    }
                    device.FontTransaction = null;
                }
            });
        }

        public bool IsLanguageStringsAndFontsFound() { return OnDevice(device => device.FontPages.Count > 0); }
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
        /// <summary>
        /// Nothing in this stub sets MRZMode, so every device reports MRZ_MODE_OCR, where the SDK
        /// reads the mode from the device.
        /// </summary>
        public MRZMode GetMRZMode() { return Value("MRZMode", MRZMode.MRZ_MODE_OCR); }

        public KDCBarcodeOption GetBarcodeOption()
        {
            KDCBarcodeOption option = Value<KDCBarcodeOption>("BarcodeOption", null);
            return option != null ? option.Copy() : OnDevice(device => new KDCBarcodeOption());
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
            return OnDevice(device =>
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

        /// <summary>
        /// Whether the model reads PDF417 (whether it is selected is GetSymbology's).
        /// </summary>
        public bool IsPDF417Enabled() { return OnDevice(device => device.Model.PDF417); }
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
        public string GetBluetoothName() { return Value("BluetoothName", ModelName + " " + GetSerialNumber()); }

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
        public byte[] GetBluetoothInformation() { return OnDevice(device => Copy(device.BluetoothInformation)); }

        /// <summary>
        /// The hosts found in range (HostsInRange), as GetBluetoothInformation lists hosts: for each, its address, a status
        /// byte (0x40: connected), its PIN, prefix and suffix each ended by 0xAA; 0xFE; then each name ended by 0xAA; 0xFE.
        /// </summary>
        public byte[] DiscoverBluetoothInformation()
        {
            return OnDevice(device =>
            {
                List<byte> list = new List<byte>();
                for (int i = 0; i < HostsInRange.GetLength(0); i++)
                {
                    list.AddRange(Encoding.ASCII.GetBytes(HostsInRange[i, 0]));
                    list.AddRange(new byte[] { 0x00, 0xAA, 0xAA, 0xAA });
                }
                list.Add(0xFE);
                for (int i = 0; i < HostsInRange.GetLength(0); i++)
                {
                    list.AddRange(Encoding.UTF8.GetBytes(HostsInRange[i, 1]));
                    list.Add(0xAA);
                }
                list.Add(0xFE);
                return list.ToArray();
            });
        }

        /// <summary>
        /// Registers hosts: 0x55 0x55, the length of the rest (high, low byte), then the list, ended by 0xFE 0xFE.
        /// </summary>
        public void SetBluetoothInformation(byte[] data)
        {
            OnDevice(device =>
            {
                if (data != null && data.Length > 4 && data[0] == 0x55 && data[1] == 0x55 && (data[2] << 8 | data[3]) == data.Length - 4)
                {
                    device.BluetoothInformation = data.Skip(4).ToArray();
                }
            });
        }
        #endregion

        #region Configuration page
        private const int CONFIGURATION_SECTOR = 1023;
        private const int FLASH_SECTOR_SETTINGS = 14;
        private const int SYSTEM_CONFIGURATION_SETTINGS = 23;

        /// <summary>
        /// The settings a configuration page carries: every name Keep stores, in this order.
        /// </summary>
        private static readonly string[] PageSettings =
        {
            "WakeupRequired", "SleepTimeout", "BeeperVolume", "MFiMode", "BeepSound", "AutoErase",
            "MenuBarcodeState", "USBMode", "MultiLanguage", "HibernationTimeout", "DataProcessMode",
            "DataFormat", "DataPrefix", "DataSuffix", "AIMIDSetting", "DataTerminator", "DuplicateCheck",
            "PartialDataStartPosition", "PartialDataLength", "PartialDataAction", "AgeVerify", "ScanTimeout",
            "MinimumBarcodeLength", "AutoTrigger", "AutoTriggerRereadDelay", "ScanIfConnected",
            "ScanCentering", "SecurityLevel", "BarcodeOption", "Symbology", "MSRDataType", "MSRTrackSelection",
            "MSRErrorBeep", "MSRDataEncryption", "AESKeyLength", "AESKey", "MSRCardType", "MSRTrackSeparator",
            "MSRStartEndSentinel", "PartialDataMSRStartPosition", "PartialDataMSRLength",
            "PartialDataMSRAction", "NFCPower", "NFCDataFormat", "NFCUIDOnly", "BluetoothPower",
            "BluetoothAutoConnect", "BluetoothAutoReConnect", "BluetoothAutoPowerOn",
            "BluetoothAutoPowerOnDelay", "BluetoothAutoPowerOff", "BluetoothBeepWarning",
            "BluetoothAutoPowerOffTimeout", "BluetoothPowerOffMessage", "BluetoothProfile", "BluetoothPinCode",
            "BluetoothWakeupNull", "BluetoothToggle", "BluetoothDisconnectButton", "BluetoothAutoPairing",
            "HIDAutoLockTime", "HIDKeyboardLayout", "HIDInitialDelay", "HIDInterCharacterDelay",
            "HIDControlCharacter", "BluetoothName", "UHFPower", "UHFPowerLevelEx", "UHFPowerLevel",
            "UHFDataFormat", "UHFReadMode", "UHFDataType", "UHFRegion", "UHFSmartHopping", "UHFDuplicateCheck",
            "UHFStopActiveRead", "UHFStoreData", "UHFCharging", "UHFBurstMode", "UHFKeyEvent",
            "UHFReadTagMode", "UHFReadingTimeout", "UHFBeepCount", "SDFindingRange", "SDFindingSecurity",
            "SDFindingCustomKeyData", "SDFindingHostAlert", "SDFindingBeep", "SDFindingVibrator",
            "SDFindingStore"
        };

        private enum PageTag { None, False, True, Number, Text, Bytes, Symbologies, BarcodeOptions }

        /// <summary>
        /// A configuration page: its signature 0x12346587 in bytes 3, 2, 0, 1, the serial number at serialOffset, and
        /// from settingsOffset the settings: a tag a setting of PageSettings, two to a byte (low nibble first; None for
        /// a setting at its initial value), then the value of each setting that has one, in the same order (a number
        /// 7 bits a byte, low first; a text or bytes after their length; a set of symbologies or barcode options as a
        /// 64-bit mask). Settings that don't fit the page throw.
        /// </summary>
        private static byte[] CreatePage(Device device, int size, int serialOffset, int settingsOffset)
        {
            byte[] page = new byte[size];
            page[0] = 0x65;
            page[1] = 0x87;
            page[2] = 0x34;
            page[3] = 0x12;
            Encoding.ASCII.GetBytes(device.SerialNumber).CopyTo(page, serialOffset);

            int tagsSize = (PageSettings.Length + 1) / 2;
            using (BinaryWriter writer = new BinaryWriter(new MemoryStream(page, settingsOffset + tagsSize, size - settingsOffset - tagsSize)))
            {
                for (int i = 0; i < PageSettings.Length; i++)
                {
                    object value;
                    PageTag tag = device.Settings.TryGetValue(PageSettings[i], out value) ? WriteSetting(writer, value) : PageTag.None;
                    page[settingsOffset + i / 2] |= (byte)((int)tag << (i % 2 * 4));
                }
            }
            return page;
        }

        private static PageTag WriteSetting(BinaryWriter writer, object value)
        {
            if (value is bool)
            {
                return (bool)value ? PageTag.True : PageTag.False;
            }
            if (value is string)
            {
                writer.Write((string)value);
                return PageTag.Text;
            }
            if (value is byte[])
            {
                writer.Write((byte)((byte[])value).Length);
                writer.Write((byte[])value);
                return PageTag.Bytes;
            }
            if (value is KDCSymbology)
            {
                writer.Write(Mask<Symbology>(((KDCSymbology)value).GetSelectedSymbology().Contains));
                return PageTag.Symbologies;
            }
            if (value is KDCBarcodeOption)
            {
                writer.Write(Mask<BarcodeOptions>(((KDCBarcodeOption)value).isEnabled));
                return PageTag.BarcodeOptions;
            }
            uint number = (uint)Convert.ToInt32(value);
            for (; number >= 0x80; number >>= 7)
            {
                writer.Write((byte)(number | 0x80));
            }
            writer.Write((byte)number);
            return PageTag.Number;
        }

        /// <summary>
        /// Sets the settings back from a page of CreatePage; a page that can't be read changes nothing.
        /// </summary>
        private static void ReadPage(Device device, byte[] page, int settingsOffset)
        {
            if (page[0] != 0x65 || page[1] != 0x87 || page[2] != 0x34 || page[3] != 0x12)
            {
                return;
            }

            Dictionary<string, object> settings = new Dictionary<string, object>();
            int tagsSize = (PageSettings.Length + 1) / 2;
            using (BinaryReader reader = new BinaryReader(new MemoryStream(page, settingsOffset + tagsSize, page.Length - settingsOffset - tagsSize)))
            {
                try
                {
                    for (int i = 0; i < PageSettings.Length; i++)
                    {
                        PageTag tag = (PageTag)(page[settingsOffset + i / 2] >> (i % 2 * 4) & 0x0F);
                        if (tag != PageTag.None)
                        {
                            settings[PageSettings[i]] = ReadSetting(reader, tag);
                        }
                    }
                }
                catch (Exception e) when (e is EndOfStreamException || e is InvalidDataException)
                {
                    return;
                }
            }

            device.Settings.Clear();
            foreach (KeyValuePair<string, object> setting in settings)
            {
                device.Settings[setting.Key] = setting.Value;
            }
        }

        private static object ReadSetting(BinaryReader reader, PageTag tag)
        {
            switch (tag)
            {
                case PageTag.False:
                case PageTag.True:
                    return tag == PageTag.True;
                case PageTag.Text:
                    return reader.ReadString();
                case PageTag.Bytes:
                    return reader.ReadBytes(reader.ReadByte());
                case PageTag.Symbologies:
                    KDCSymbology symbology = new KDCSymbology();
                    Unmask<Symbology>(reader.ReadUInt64(), symbology.Enable);
                    return symbology;
                case PageTag.BarcodeOptions:
                    KDCBarcodeOption option = new KDCBarcodeOption();
                    Unmask<BarcodeOptions>(reader.ReadUInt64(), option.Enable);
                    return option;
                case PageTag.Number:
                    uint number = 0;
                    byte part;
                    int shift = 0;
                    do
                    {
                        part = reader.ReadByte();
                        number |= (uint)(part & 0x7F) << shift;
                        shift += 7;
                    } while ((part & 0x80) != 0);
                    return (int)number;
                default:
                    throw new InvalidDataException("Not a setting tag: " + tag);
            }
        }

        private static ulong Mask<TEnum>(Func<TEnum, bool> isSet)
        {
            return Enum.GetValues(typeof(TEnum)).Cast<TEnum>().Where(isSet).Aggregate(0UL, (mask, each) => mask | 1UL << Convert.ToInt32(each));
        }

        private static void Unmask<TEnum>(ulong mask, Action<TEnum> set)
        {
            foreach (TEnum each in Enum.GetValues(typeof(TEnum)).Cast<TEnum>().Where(e => (mask >> Convert.ToInt32(e) & 1) != 0))
            {
                set(each);
            }
        }

        private static uint Checksum(byte[] page)
        {
            uint checksum = 0;
            for (int i = 12; i < page.Length; i++)
            {
                checksum += page[i];
            }
            return checksum;
        }
        #endregion

        #region Configuration, bitmaps, application program and database
        public byte[] GetSystemConfiguration()
        {
            return OnDevice(device =>
            {
                byte[] page = CreatePage(device, SYSTEM_CONFIGURATION_SIZE, 12, SYSTEM_CONFIGURATION_SETTINGS);
                uint checksum = Checksum(page);
                for (int i = 0; i < 4; i++)
                {
                    page[8 + i] = (byte)(checksum >> (24 - 8 * i));
                }
                return page;
            });
        }

        public void SetSystemConfiguration(byte[] data)
        {
            OnDevice(device =>
            {
                if (data != null && data.Length == SYSTEM_CONFIGURATION_SIZE && (uint)(data[8] << 24 | data[9] << 16 | data[10] << 8 | data[11]) == Checksum(data))
                {
                    ReadPage(device, data, SYSTEM_CONFIGURATION_SETTINGS);
                }
            });
        }

        public byte[] GetFlashDataBySectorNumber(int sector)
        {
            return OnDevice(device => sector == CONFIGURATION_SECTOR ? CreatePage(device, FLASH_SECTOR_SIZE, 4, FLASH_SECTOR_SETTINGS) : new byte[FLASH_SECTOR_SIZE]);
        }

        public void SetFlashDataBySectorNumber(byte[] data, int sector)
        {
            OnDevice(device =>
            {
                if (sector == CONFIGURATION_SECTOR && data != null && data.Length == FLASH_SECTOR_SIZE)
                {
                    ReadPage(device, data, FLASH_SECTOR_SETTINGS);
                }
            });
        }

        public byte[] GetBitmapByIndex(ushort index)
        {
            return OnDevice(device =>
            {
                byte[] bitmap;
                return device.Bitmaps.TryGetValue(index, out bitmap) ? Copy(bitmap) : null;
            });
        }

        public void SetBitmapByIndex(byte[] bitmap, ushort index)
        {
            OnDevice(device =>
            {
                if (bitmap != null && index >= 1 && index <= BITMAP_COUNT)
                {
                    device.Bitmaps[index] = Copy(bitmap);
                }
            });
        }

        public byte[] GetApplicationData() { return OnDevice(device => Copy(device.ApplicationData)); }
        public void SetApplicationData(byte[] data) { OnDevice(device => device.ApplicationData = Copy(data)); }

        public void SetApplicationDatabase(byte[] database)
        {
            OnDevice(device =>
            {
                device.ApplicationDatabase = Copy(database);
                device.ApplicationDatabaseLastRecord = -1;
            });
        }

        public void SetApplicationDatabaseEx(byte[] database, int lastRecord)
        {
            OnDevice(device =>
            {
                device.ApplicationDatabase = Copy(database);
                device.ApplicationDatabaseLastRecord = lastRecord;
            });
        }

        public void ClearApplicationDatabase()
        {
            OnDevice(device =>
            {
                device.ApplicationDatabase = null;
                device.ApplicationDatabaseLastRecord = -1;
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
