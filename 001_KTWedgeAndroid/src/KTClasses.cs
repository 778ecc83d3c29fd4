/*
 * Defines the settings model of the setup program: two uint bit-flag enums, several option enums,
 * the flag structs KTApplicationSettings and KTSynchronizationSettings, the KTSettings struct that
 * gathers every option, and the string names in KTRegistry. Each masking enum gives one bit to
 * each bool property of its matching flag struct, in the same order, so a whole flag struct fits
 * in a single uint. KTSettings nests both flag structs, and each of its fields has a KTRegistry
 * constant with a matching name, listed in the same order. No method here reads or writes any of
 * it; these types only fix the shape and numbering of the data.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Setup
{
    #region Enumeration, Constants and Structures

    /// <summary>
    /// Each member is one bit of a uint; bits 0 through 16 follow the declaration order of the 17
    /// bool properties of KTApplicationSettings, from attachQty to wedgeWithCopyPaste.
    /// </summary>
    enum KTApplicationSettingsMasking : uint
    {
        /// <summary>
        /// Example: a packed value of 5 has bits 0 and 2 set, so ANDing it with ATTACH_QTY_MASKING
        /// (1) or COMBINE_STEP_DATA_MASKING (4) gives nonzero and both flags read as on, while
        /// every other member gives zero.
        /// </summary>
        ATTACH_QTY_MASKING = 1 << 0,
        SYNC_NON_COMPLIANT_DATA_MASKING = 1 << 1,
        COMBINE_STEP_DATA_MASKING = 1 << 2,
        SYNC_NORMAL_DATA_MASKING = 1 << 3,
        SYNC_APPLICATION_DATA_MASKING = 1 << 4,
        ATTACH_ZERO_QTY_MASKING = 1 << 5,
        SYNC_ZERO_QTY_MASKING = 1 << 6,
        APPEND_DATA_TO_FILE_MASKING = 1 << 7,
        SEPARATE_DATA_TIME_MASKING = 1 << 8,
        INVENTORY_SYNC_FIELD_1_MASKING = 1 << 9,
        INVENTORY_SYNC_FIELD_2_MASKING = 1 << 10,
        INVENTORY_SYNC_FIELD_3_MASKING = 1 << 11,
        INVENTORY_SYNC_FIELD_4_MASKING = 1 << 12,
        INVENTORY_SYNC_QTY_MASKING = 1 << 13,
        DO_NOT_SEND_CR_MASKING = 1 << 14,
        ATTACH_MASTER_SLAVE_FLAG_MASKING = 1 << 15,
        /// <summary>
        /// The same option name also appears in the synchronization flags at bit 29, so the two
        /// enums give it different bit positions and a bit must be tested against the enum of the
        /// word it came from.
        /// </summary>
        WEDGE_WITH_COPY_PASTE_MASKING = 1 << 16
    }

    /// <summary>
    /// Bits 0 through 30 map, in order, to the 31 bool properties of KTSynchronizationSettings, and
    /// bit 31 has no member; a member at bit 31 would need a uint shift such as 1u &lt;&lt; 31,
    /// since the int expression 1 &lt;&lt; 31 is negative.
    /// </summary>
    enum KTSynchronizationSettingsMasking : uint
    {
        USE_SELECTED_PORT_MASKING = 1 << 0,
        AUTO_CONNECT_MASKING = 1 << 1,
        OPEN_CONNECT_MASKING = 1 << 2,
        SAVE_TO_FILE_MASKING = 1 << 3,
        DEFAULT_LOCATION_MASKING = 1 << 4,
        SPECIFY_LOCATION_MASKING = 1 << 5,
        ATTACH_TYPE_MASKING = 1 << 6,
        ATTACH_TIME_STAMP_MASKING = 1 << 7,
        ERASE_DATA_FILE_MASKING = 1 << 8,
        SEND_TO_APPLICATION_MASKING = 1 << 9,
        ACTIVE_WINDOW_MASKING = 1 << 10,
        NOTEPAD_MASKING = 1 << 11,
        EXCEL_MASKING = 1 << 12,
        USER_DEFINED_APP_MASKING = 1 << 13,
        SEND_DATA_ONLY_NEW_DATA_MASKING = 1 << 14,
        AUTO_SYNC_WHEN_CONNECTED_MASKING = 1 << 15,
        ATTACH_SERIAL_NO_MASKING = 1 << 16,
        SYNC_SYSTEM_TIME_MASKING = 1 << 17,
        WEDGE_MODE_MASKING = 1 << 18,
        WEDGE_KEEP_DATA_MASKING = 1 << 19,
        WEDGE_KEEP_DATA_IF_SENT_MASKING = 1 << 20,
        LAST_CONNECT_MASKING = 1 << 21,
        BEEP_WHILE_SYNC_MASKING = 1 << 22,
        CONFIRM_CONNECTION_MASKING = 1 << 23,
        CONFIRM_SYNC_MASKING = 1 << 24,
        WEDGE_KEEP_DATA_IF_NOT_SENT_MASKING = 1 << 25,
        BURST_MODE_SYNC_MASKING = 1 << 26,
        MINIMIZE_ON_START_MASKING = 1 << 27,
        KEEP_BT_CONNECTION_MASKING = 1 << 28,
        WEDGE_WITH_COPY_PASTE_MASKING = 1 << 29,
        FILENAME_WITH_SERIAL_MASKING = 1 << 30
    }

    /// <summary>
    /// The option enums below give no explicit values, so each member's number is its position
    /// counted from 0, and reordering members renumbers them.
    /// </summary>
    public enum AttachQuantityLocation
    {
        End_Of_Field,
        Start_Of_Field
    }
    /// <summary>
    /// Tab is 0, Comma is 2 and Pipe is 4.
    /// </summary>
    public enum DataDelimiter
    {
        Tab,
        Space,
        Comma,
        Semicolon,
        Pipe
    }

    /// <summary>
    /// File is 0 and Application is 5; Excel, at 3, comes before Notepad.
    /// </summary>
    public enum DataDestination
    {
        File,
        Internal,
        Active,
        Excel,
        Notepad,
        Application
    }

    /// <summary>
    /// Each member spells one of the six orderings of type, data and timestamp, and all six are
    /// present, from Type_Data_Timestamp at 0 to Timestamp_Type_Data at 5.
    /// </summary>
    public enum DataOrder
    {
        Type_Data_Timestamp,
        Type_Timestamp_Data,
        Data_Type_Timestamp,
        Data_Timestamp_Type,
        Timestamp_Data_Type,
        Timestamp_Type_Data
    }
    /// <summary>
    /// Automatic is 0 and Manual is 1.
    /// </summary>
    public enum OperationMode
    {
        Automatic,
        Manual
    }
    public enum OperationType
    {
        Single,
        Multiple
    }
    /// <summary>
    /// None is 0, so a zero-initialized value is None; CRandLF is 4.
    /// </summary>
    public enum RecordDelimiter
    {
        None,
        LF,
        CR,
        Tab,
        CRandLF
    }
    public enum SelectionMode
    {
        All,
        Selected
    }
    /// <summary>
    /// End_Of_Record comes first, so it is the zero value.
    /// </summary>
    public enum SerialNumberLocation
    {
        End_Of_Record,
        Start_Of_Record
    }

    /// <summary>
    /// All 17 flags are auto-properties on a struct, so default(KTApplicationSettings) has every
    /// flag false, which matches a packed value of 0.
    /// </summary>
    public struct KTApplicationSettings
    {
        public bool attachQty { get; set; }
        public bool syncNonCompliantData { get; set; }
        public bool combineStepData { get; set; }
        public bool syncNormalData { get; set; }
        public bool syncApplicationData { get; set; }
        public bool attachZeroQty { get; set; }
        public bool syncZeroQty { get; set; }
        public bool appendDataToFile { get; set; }
        public bool separateDateTime { get; set; }
        public bool inventSyncField_1 { get; set; }
        public bool inventSyncField_2 { get; set; }
        public bool inventSyncField_3 { get; set; }
        public bool inventSyncField_4 { get; set; }
        public bool inventSyncQuantity { get; set; }
        public bool doNotSendCR { get; set; }
        public bool attachMasterSlaveFlag { get; set; }
        public bool wedgeWithCopyPaste { get; set; }
    }

    /// <summary>
    /// A default KTSettings has every uint at 0, every string null, both flag structs all false,
    /// and each enum field at its first member, such as dataDelimiter Tab, recordDelimiter None and
    /// dataDestination File.
    /// </summary>
    public struct KTSettings
    {
        /// <summary>
        /// Because applicationSettings is a field rather than a property,
        /// settings.applicationSettings.attachQty = true changes the stored value in place, and
        /// assigning a whole KTSettings copies this nested struct along with it.
        /// </summary>
        public KTApplicationSettings applicationSettings;
        public uint barcodeDelay;
        public uint barcodeTerminator;
        public uint characterDelay;
        public uint connectedComPort;
        public DataDelimiter dataDelimiter;
        public string defaultDirectory;
        public uint enableWedgeMode;
        public uint fieldDelay;
        public string foundedComPorts;
        public uint hhd1DSymbologySelection;
        public uint hhd1stSymbologyOptions;
        public uint hhd2DSymbologySelection;
        public uint hhd2ndSymbologyOptions;
        public uint initialDelay;
        public uint isRunning;
        public uint keepDataInKDC;
        public string elnotra;
        public uint lastConnectedPort;
        public AttachQuantityLocation locationOfQuantity;
        public SerialNumberLocation locationOfSerialNo;
        public uint minimumBarcodeLength;
        public DataOrder orderOfData;
        public string prefix;
        public uint readingTimeout;
        public RecordDelimiter recordDelimiter;
        public uint securityLevel;
        public uint selectedPort;
        public string specifiedFile;
        public string suffix;
        public uint symbologyOptions;
        public uint symbologySelection;
        /// <summary>
        /// Also a field rather than a property, so its flags can be set in place the same way as
        /// applicationSettings.
        /// </summary>
        public KTSynchronizationSettings synchronizationSettings;
        public string userDefineAppTitle;
        public string userDefineApplication;
        public OperationType operationType;
        public OperationMode operationMode;
        public SelectionMode selectionMode;
        public uint socialDistanceBeep;
        public DataDestination dataDestination;
    }

    /// <summary>
    /// Every flag defaults to false, and the last one, filenamewithserial, pairs with
    /// FILENAME_WITH_SERIAL_MASKING at bit 30.
    /// </summary>
    public struct KTSynchronizationSettings
    {
        public bool useSelectedPort { get; set; }
        public bool autoConnect { get; set; }
        public bool openConnect { get; set; }
        public bool saveToFile { get; set; }
        public bool defaultLocation { get; set; }
        public bool specifyLocation { get; set; }
        public bool attachType { get; set; }
        public bool attachTimestamp { get; set; }
        public bool eraseDataFile { get; set; }
        public bool sendToApplication { get; set; }
        public bool activeWindow { get; set; }
        public bool notepad { get; set; }
        public bool excel { get; set; }
        public bool userDefinedApp { get; set; }
        public bool sendDataOnlyNewData { get; set; }
        public bool autoSyncWhenConnected { get; set; }
        public bool attachSerialNo { get; set; }
        public bool syncSystemTime { get; set; }
        public bool wedgeMode { get; set; }
        public bool wedgeKeepData { get; set; }
        public bool wedgeKeepDataIfSent { get; set; }
        public bool lastConnect { get; set; }
        public bool beepWhileSync { get; set; }
        public bool confirmConnection { get; set; }
        public bool confirmSync { get; set; }
        public bool wedgeKeepDataIfNotSent { get; set; }
        public bool burstModeSync { get; set; }
        public bool minimizeOnStart { get; set; }
        public bool keepBTConnection { get; set; }
        public bool wedgeWithCopyPaste { get; set; }
        public bool filenamewithserial { get; set; }
    }

    /// <summary>
    /// The values are given explicitly, so 0, 1 and 2 stay the same even if members are reordered.
    /// </summary>
    internal enum UserChoice
    {
        None = 0, 
        Install =1,
        Uninstall =2
    }


    /// <summary>
    /// Home is 0, so a default WindowMode is Home.
    /// </summary>
    internal enum WindowMode
    {
        Home,
        License,
        Close
    }
    #endregion


    #region Application & UI Classes

    public partial class App : Application
    {
    }
    #endregion

    #region KTRegistry

    /// <summary>
    /// The 40 constants follow the order of the 40 KTSettings fields, one name per field; some keep
    /// their own spelling and casing, such as "PreFix" and "DefaultDirectory", so any comparison or
    /// lookup by these names depends on that exact text.
    /// </summary>
    public class KTRegistry
    {
        /// <summary>
        /// APP_SETTINGS and SYNCHRONIZATION_SETTINGS name the two fields that hold flag structs;
        /// the other constants name uint, string or enum fields.
        /// </summary>
        public const string APP_SETTINGS = "Application Settings";
        public const string BARCODE_DELAY = "Barcode Delay";
        public const string BARCODE_TERMINATOR = "Barcode Terminator";
        public const string CHARACTER_DELAY = "Character Delay";
        public const string CONNECTED_COMPORT = "Connected COM Port";
        public const string DATA_DELIMITER = "Data Delimiter";
        public const string DEFAULT_DIRECTORY = "DefaultDirectory";
        public const string ENABLE_WEDGE_MODE = "Enable Wedge Mode";
        public const string FIELD_DELAY = "Field Delay";
        public const string FOUNDED_COM_PORTS = "Founded COM Ports";
        public const string HHP_1D_SYMBOLOGY_SELECTION = "HHP 1D SymbologySelection";
        public const string HHP_1ST_SYMBOLOGY_OPTIONS = "HHP 1st SymbologyOptions";
        public const string HHP_2D_SYMBOLOGY_SELECTION = "HHP 2D SymbologySelection";
        public const string HHP_2ND_SYMBOLOGY_OPTIONS = "HHP 2nd SymbologyOptions";
        public const string INITIAL_DELAY = "Initial Delay";
        public const string IS_RUNNING = "IsRunning";
        public const string KEEP_DATA_IN_KDC = "Keep data in KDC";
        public const string ELNOTRA = "ElnoTra";
        public const string LAST_CONNECTED_COMPORT = "Last connected port";
        public const string LOCATION_OF_QUANTITY = "Location of Quantity";
        public const string LOCATION_OF_SERIAL_NO = "Location of Serial No";
        public const string MIN_BARCODE_LENGTH = "Minimum BarCode Length";
        public const string ORDER_OF_DATA = "Order of Data";
        public const string PREFIX = "PreFix";
        public const string READING_TIMEOUT = "Reading Timeout";
        public const string RECORD_DELIMITER = "Record Delimiter";
        public const string SECURITY_LEVEL = "Security Level";
        public const string SELECTED_PORT = "SelectedPort";
        public const string SPECIFIED_FILE = "Specified File";
        public const string SUFFIX = "Suffix";
        public const string SYMBOLOGY_OPTIONS = "SymbologyOptions";
        public const string SYMBOLOGY_SELECTION = "SymbologySelection";
        public const string SYNCHRONIZATION_SETTINGS = "Synchronization Settings";
        public const string USER_DEFINED_APP_TITLE = "Userdefined App Title";
        public const string USER_DEFINED_APPLICATION = "Userdefined Application";
        public const string OPERATION_TYPE = "Operation Type";
        public const string OPERATION_MODE = "Operation Mode";
        public const string SELECTION_MODE = "Selection Mode";
        public const string SOCIAL_DIST_BEEP = "Social Distance Beep";
        public const string DATA_DESTINATION = "Data Destination";
    }
    #endregion
}
