// Stand-in for the KDC SDK and device: the enums of the SDK (ElnoTra.KDC.SDK) that ValneNex Plus uses, written from
// its callers. Where a caller casts a combo-box index, the values follow the order of that combo box.
namespace ElnoTra.KDC.SDK
{
    public enum DeviceClass { USB, BLE }

    public enum MultiLanguage { ENGLISH_ONLY, ENGLISH, GERMAN, FRENCH, ITALIAN, SPANISH, KOREAN, JAPANESE }

    public enum Volume { LOW, HIGH, NONE }

    public enum DataProcess { WEDGE_ONLY, WEDGE_STORE_ALWAYS, STORE_ONLY, STORE_IF_SENT, STORE_IF_NOT_SENT }

    public enum DataFormat { BARCODE_ONLY, PACKET_DATA }

    public enum DataTerminator { NONE, CR, LF, CRLF, TAB, RIGHT_ARROW, LEFT_ARROW, DOWN_ARROW, UP_ARROW }

    public enum AIMIDStatus { NONE, PREFIX, SUFFIX }

    public enum PartialDataAction { ERASE, SELECT }

    public enum SecurityLevel { ONE = 1, TWO, THREE, FOUR }

    public enum RereadDelay { CONTINUOUS, SHORT, MEDIUM, LONG, EXTRA_LONG }

    public enum MRZMode { MRZ_MODE_OCR, MRZ_MODE_MRZ }

    public enum MSRDataType { PAYLOAD, PACKET }

    public enum MSRDataEncryption { NONE, AES }

    public enum AESBitLengths { AES_128_BITS, AES_192_BITS, AES_256_BITS }

    public enum MSRCardType { ISO, OTHER, AAMVA }

    public enum MSRTrackSeparator { NONE, SPACE, COMMA, SEMICOLON, CR, LF, CRLF, TAB }

    public enum MSRTracks { TRACK_01, TRACK_02, TRACK_03 }

    public enum NFCDataFormat { NDEF_PAYLOAD_PACKET, NDEF_PAYLOAD }

    public enum HIDKeyboard { ENGLISH, GERMAN, FRENCH, ITALIAN, SPANISH, JAPANESE }

    public enum HIDControlCharacter { DISABLE, ALT_NUMPAD, CONTROL_CHARACTER, REPLACE }

    /// <summary>The Bluetooth profile, 0 to 7 (7: BLE SPP).</summary>
    public enum BluetoothProfile { }

    /// <summary>The delay of the Bluetooth auto power-on, in seconds (0 to 10).</summary>
    public enum BluetoothAutoPowerOnDelay { }

    public enum UHFModuleType { MODULE_0_5W_TYPE1, MODULE_0_5W_TYPE2, MODULE_1_0W_TYPE1, MODULE_1_0W_TYPE2, MODULE_1_0W_TYPE3, MODULE_1_0W_TYPE4 }

    /// <summary>The UHF power level, as an offset from the module's lowest dBm.</summary>
    public enum UHFPowerLevel { }

    public enum UHFDataFormat { BINARY, HEX }

    public enum UHFReadMode { RFID, BARCODE }

    public enum UHFDataType { EPC, PC_EPC, RSSI_EPC, RSSI_PC_EPC, TID, EPC_TID, PC_EPC_TID }

    /// <summary>The UHF region, 1 to 4 (US, KR, JP, EU); 0 or less is unknown.</summary>
    public enum UHFRegion { }

    public enum UHFReadTagMode { SINGLE, MULTIPLE, ACTIVE }

    public enum SDFindingRange { SD_FINDING_RANGE_DISABLE }

    public enum SDFindingSecurity { SD_FINDING_SECURITY_DISABLE, SD_FINDING_SECURITY_FIXED_KEY, SD_FINDING_SECURITY_CUSTOM_KEY }
}
