/*
 * Keeps the program's settings in one object and saves them in two places: a per-user registry key
 * holds the flat KTSettings values, and an XML file holds the list of KDCSettings. The constructor
 * fills in defaults and makes sure the file's folder exists. Load then reads the registry, works
 * out dataDestination from the synchronization flags and deserializes the list. Store does the
 * reverse, writing the file first and the registry second. Boolean groups are stored as two packed
 * bit masks, and each number as a four-byte little-endian binary value through GetByteArray and
 * GetUInt32Value. Every failure is caught and becomes a false result or is ignored, so callers see
 * only the bool that Load and Store return.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Win32;
using Setup;

namespace ValneNex
{
	/// <summary>
	/// Load and Store both work on the same public members, so whatever callers change between the
	/// two calls is what gets saved.
	/// </summary>
	public class AppData
	{
		/// <summary>
		/// Defaults are set before the folder check. Both steps swallow their own exceptions, so
		/// the object is still built when the folder cannot be created, and Store then fails when
		/// it opens the file.
		/// </summary>
		public AppData()
		{
			InitAppData();
			CheckAppDataPath();
		}

		/// <summary>
		/// Only comPort is used here: ReadRegistry sets it to "COMn" from the stored port number,
		/// and Store parses that number back out of it.
		/// </summary>
		public DeviceInfo connectedDeviceLatest { get; set; }

		/// <summary>
		/// Created empty; neither Load nor Store reads or writes it.
		/// </summary>
		public List<DeviceInfo> connectedDeviceList { get; set; }

		/// <summary>
		/// The only data saved to the XML file. Load replaces it with the deserialized list when
		/// the file parses; otherwise the previous list stays.
		/// </summary>
		public List<KDCSettings> kdcSettingsList { get; set; }

		/// <summary>
		/// Mirrors the four inventSyncField flags. ReadRegistry copies the flags into it, and
		/// WriteRegistry copies it back before packing, so at save time this object wins over
		/// ktSettings.
		/// </summary>
		public ApplicationProgram.SynchronizeFieldSettings appSynchronizeFieldSettings { get; set; }

		/// <summary>
		/// Gives every collection and sub-object a fresh instance so Load and Store can use them
		/// without null checks.
		/// </summary>
		private void InitAppData()
		{
			try
			{
				connectedDeviceLatest = new DeviceInfo();
				connectedDeviceList = new List<DeviceInfo>();
				kdcSettingsList = new List<KDCSettings>();
				// Reset before InitKTSettings so that any member it does not assign starts from
				// its type default.
				ktSettings = default(KTSettings);
				InitKTSettings();
				appSynchronizeFieldSettings = new ApplicationProgram.SynchronizeFieldSettings();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Creates the XML file's folder up front, because the StreamWriter in Store creates the
		/// file but not missing directories. Directory.CreateDirectory also builds missing parent
		/// folders; an error such as denied access is swallowed.
		/// </summary>
		private void CheckAppDataPath()
		{
			try
			{
				string directory = Path.GetDirectoryName(AppDataFilePath);
				if (!Directory.Exists(directory))
				{
					Directory.CreateDirectory(directory);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Factory defaults, used as they are only when the registry key is missing. If the key
		/// exists, ReadRegistry overwrites every member it reads, so a value missing from an
		/// existing key becomes 0, empty or false rather than keeping these numbers; for example,
		/// barcodeDelay goes from 50 to 0.
		/// </summary>
		private void InitKTSettings()
		{
			ktSettings.applicationSettings.appendDataToFile = true;
			ktSettings.applicationSettings.attachMasterSlaveFlag = false;
			ktSettings.applicationSettings.attachQty = false;
			ktSettings.applicationSettings.attachZeroQty = false;
			ktSettings.applicationSettings.combineStepData = false;
			ktSettings.applicationSettings.doNotSendCR = false;
			ktSettings.applicationSettings.inventSyncField_1 = false;
			ktSettings.applicationSettings.inventSyncField_2 = false;
			ktSettings.applicationSettings.inventSyncField_3 = false;
			ktSettings.applicationSettings.inventSyncField_4 = false;
			ktSettings.applicationSettings.inventSyncQuantity = false;
			ktSettings.applicationSettings.separateDateTime = false;
			ktSettings.applicationSettings.syncApplicationData = false;
			ktSettings.applicationSettings.syncNonCompliantData = false;
			// syncNormalData is stored as an inverted bit, so a missing flag word also reads back
			// as true for it.
			ktSettings.applicationSettings.syncNormalData = true;
			ktSettings.applicationSettings.syncZeroQty = false;

			ktSettings.synchronizationSettings.activeWindow = false;
			ktSettings.synchronizationSettings.attachSerialNo = false;
			ktSettings.synchronizationSettings.attachTimestamp = true;
			ktSettings.synchronizationSettings.attachType = true;
			ktSettings.synchronizationSettings.autoConnect = false;
			ktSettings.synchronizationSettings.autoSyncWhenConnected = true;
			ktSettings.synchronizationSettings.beepWhileSync = false;
			ktSettings.synchronizationSettings.burstModeSync = false;
			ktSettings.synchronizationSettings.confirmConnection = false;
			ktSettings.synchronizationSettings.confirmSync = false;
			ktSettings.synchronizationSettings.defaultLocation = true;
			ktSettings.synchronizationSettings.eraseDataFile = false;
			ktSettings.synchronizationSettings.excel = false;
			ktSettings.synchronizationSettings.keepBTConnection = false;
			ktSettings.synchronizationSettings.lastConnect = false;
			ktSettings.synchronizationSettings.minimizeOnStart = false;
			ktSettings.synchronizationSettings.filenamewithserial = false;
			ktSettings.synchronizationSettings.notepad = false;
			ktSettings.synchronizationSettings.openConnect = false;
			ktSettings.synchronizationSettings.saveToFile = false;
			ktSettings.synchronizationSettings.sendDataOnlyNewData = false;
			ktSettings.synchronizationSettings.sendToApplication = false;
			ktSettings.synchronizationSettings.specifyLocation = false;
			ktSettings.synchronizationSettings.syncSystemTime = false;
			ktSettings.synchronizationSettings.userDefinedApp = false;
			ktSettings.synchronizationSettings.useSelectedPort = false;
			ktSettings.synchronizationSettings.wedgeKeepData = false;
			ktSettings.synchronizationSettings.wedgeKeepDataIfNotSent = false;
			ktSettings.synchronizationSettings.wedgeKeepDataIfSent = false;
			ktSettings.synchronizationSettings.wedgeMode = false;
			ktSettings.synchronizationSettings.wedgeWithCopyPaste = false;

			// Numeric members are unsigned and stored as four-byte registry values. The delay
			// values keep these non-zero defaults only while ReadRegistry does not overwrite them.
			ktSettings.barcodeDelay = 50u;
			ktSettings.barcodeTerminator = 0u;
			ktSettings.characterDelay = 1u;
			ktSettings.connectedComPort = 0u;
			ktSettings.dataDelimiter = DataDelimiter.Tab;
			ktSettings.defaultDirectory = string.Empty;
			ktSettings.enableWedgeMode = 0u;
			ktSettings.fieldDelay = 50u;
			ktSettings.foundedComPorts = string.Empty;
			ktSettings.hhd1DSymbologySelection = 0u;
			ktSettings.hhd1stSymbologyOptions = 0u;
			ktSettings.hhd2DSymbologySelection = 0u;
			ktSettings.hhd2ndSymbologyOptions = 0u;
			ktSettings.initialDelay = 2u;
			ktSettings.isRunning = 0u;
			ktSettings.keepDataInKDC = 0u;
			ktSettings.elnotra = string.Empty;
			ktSettings.lastConnectedPort = 0u;
			ktSettings.locationOfQuantity = AttachQuantityLocation.End_Of_Field;
			ktSettings.locationOfSerialNo = SerialNumberLocation.End_Of_Record;
			ktSettings.minimumBarcodeLength = 0u;
			ktSettings.orderOfData = DataOrder.Data_Timestamp_Type;
			ktSettings.prefix = string.Empty;
			ktSettings.readingTimeout = 0u;
			ktSettings.recordDelimiter = RecordDelimiter.CRandLF;
			ktSettings.securityLevel = 0u;
			ktSettings.selectedPort = 0u;
			// Copies the current value of the static DefaultFilePath when the object is built;
			// reassigning that static field later does not change an AppData that already exists.
			ktSettings.specifiedFile = DefaultFilePath;
			ktSettings.suffix = string.Empty;
			ktSettings.symbologyOptions = 0u;
			ktSettings.symbologySelection = 0u;
			ktSettings.userDefineAppTitle = string.Empty;
			ktSettings.userDefineApplication = string.Empty;
			ktSettings.operationType = OperationType.Single;
			ktSettings.operationMode = OperationMode.Automatic;
			ktSettings.selectionMode = SelectionMode.All;
			ktSettings.socialDistanceBeep = 0u;
			// Load recomputes dataDestination from the synchronization flags whenever ReadRegistry
			// succeeds, so this default lasts only when ReadRegistry returns false.
			ktSettings.dataDestination = DataDestination.File;
		}

		/// <summary>
		/// Rebuilds a number from little-endian bytes: byte i is shifted left by 8*i bits and ORed
		/// in, so {0x32, 0x01, 0, 0} gives 0x32 | 0x0100 = 306. Null or empty input gives 0. A
		/// missing registry value, or one stored as a non-binary type, also ends up here as null
		/// through the caller's as-cast. Shorter arrays fill only the low bytes. C# masks a uint
		/// shift count to five bits, so a fifth byte would shift by 32 mod 32 = 0 and land in the
		/// lowest byte.
		/// </summary>
		private uint GetUInt32Value(byte[] data)
		{
			uint value = 0u;
			if (data != null && data.Length != 0)
			{
				for (int i = 0; i < data.Length; i++)
				{
					value |= (uint)data[i] << i * 8;
				}
			}
			return value;
		}

		/// <summary>
		/// Inverse of GetUInt32Value: it always returns four bytes, lowest first, so 306 becomes
		/// {0x32, 0x01, 0x00, 0x00}. Registry.SetValue stores a byte[] as a binary value, which is
		/// the form GetUInt32Value expects to read back.
		/// </summary>
		private byte[] GetByteArray(uint data)
		{
			byte[] bytes = new byte[4];
			for (int i = 0; i < bytes.Length; i++)
			{
				bytes[i] = (byte)(data >> i * 8 & 0xFFu);
			}
			return bytes;
		}

		/// <summary>
		/// Fills ktSettings, appSynchronizeFieldSettings and connectedDeviceLatest.comPort from the
		/// per-user key and returns true. False means the key is missing or a read threw; members
		/// assigned before the failure keep their new values and the rest keep their defaults.
		/// </summary>
		private bool ReadRegistry()
		{
			try
			{
				// Opened only to check that the key exists and to get its full name, starting with
				// HKEY_CURRENT_USER, which the static Registry.GetValue needs; the handle is
				// closed straight away.
				RegistryKey key = Registry.CurrentUser.OpenSubKey(VALNENEX_REGISTRY_PATH);
				if (key == null)
				{
					return false;
				}

				string keyName = key.Name;
				key.Close();
				// Numbers are read as byte arrays; a missing value returns the null default and
				// becomes 0.
				Func<string, uint> readValue = name => GetUInt32Value(Registry.GetValue(keyName, name, null) as byte[]);
				// A missing value returns string.Empty; a value of another registry type makes the
				// as-cast give null.
				Func<string, string> readString = name => Registry.GetValue(keyName, name, string.Empty) as string;

				// One value packs all the application booleans as bits. Each mask is tested on its
				// own, so the order of these lines does not matter.
				uint appFlags = readValue("Application Settings");
				ktSettings.applicationSettings.attachQty = (appFlags & (uint)KTApplicationSettingsMasking.ATTACH_QTY_MASKING) != 0u;
				ktSettings.applicationSettings.syncNonCompliantData = (appFlags & (uint)KTApplicationSettingsMasking.SYNC_NON_COMPLIANT_DATA_MASKING) != 0u;
				ktSettings.applicationSettings.combineStepData = (appFlags & (uint)KTApplicationSettingsMasking.COMBINE_STEP_DATA_MASKING) != 0u;
				// These two flags are inverted: a set bit means false, so with no bits set both
				// come out true. WriteRegistry sets the bit when the flag is false to match.
				ktSettings.applicationSettings.syncNormalData = (appFlags & (uint)KTApplicationSettingsMasking.SYNC_NORMAL_DATA_MASKING) == 0u;
				ktSettings.applicationSettings.syncApplicationData = (appFlags & (uint)KTApplicationSettingsMasking.SYNC_APPLICATION_DATA_MASKING) == 0u;
				ktSettings.applicationSettings.attachZeroQty = (appFlags & (uint)KTApplicationSettingsMasking.ATTACH_ZERO_QTY_MASKING) != 0u;
				ktSettings.applicationSettings.syncZeroQty = (appFlags & (uint)KTApplicationSettingsMasking.SYNC_ZERO_QTY_MASKING) != 0u;
				ktSettings.applicationSettings.appendDataToFile = (appFlags & (uint)KTApplicationSettingsMasking.APPEND_DATA_TO_FILE_MASKING) != 0u;
				ktSettings.applicationSettings.separateDateTime = (appFlags & (uint)KTApplicationSettingsMasking.SEPARATE_DATA_TIME_MASKING) != 0u;
				ktSettings.applicationSettings.inventSyncField_1 = (appFlags & (uint)KTApplicationSettingsMasking.INVENTORY_SYNC_FIELD_1_MASKING) != 0u;
				ktSettings.applicationSettings.inventSyncField_2 = (appFlags & (uint)KTApplicationSettingsMasking.INVENTORY_SYNC_FIELD_2_MASKING) != 0u;
				ktSettings.applicationSettings.inventSyncField_3 = (appFlags & (uint)KTApplicationSettingsMasking.INVENTORY_SYNC_FIELD_3_MASKING) != 0u;
				ktSettings.applicationSettings.inventSyncField_4 = (appFlags & (uint)KTApplicationSettingsMasking.INVENTORY_SYNC_FIELD_4_MASKING) != 0u;
				ktSettings.applicationSettings.inventSyncQuantity = (appFlags & (uint)KTApplicationSettingsMasking.INVENTORY_SYNC_QTY_MASKING) != 0u;
				ktSettings.applicationSettings.doNotSendCR = (appFlags & (uint)KTApplicationSettingsMasking.DO_NOT_SEND_CR_MASKING) != 0u;
				ktSettings.applicationSettings.attachMasterSlaveFlag = (appFlags & (uint)KTApplicationSettingsMasking.ATTACH_MASTER_SLAVE_FLAG_MASKING) != 0u;
				// This bit fills the applicationSettings copy of wedgeWithCopyPaste; the
				// synchronizationSettings copy has its own bit in the other mask.
				ktSettings.applicationSettings.wedgeWithCopyPaste = (appFlags & (uint)KTApplicationSettingsMasking.WEDGE_WITH_COPY_PASTE_MASKING) != 0u;

				// Keeps the field-sync object in step with the four flags just unpacked.
				appSynchronizeFieldSettings.isFirstFieldSync = ktSettings.applicationSettings.inventSyncField_1;
				appSynchronizeFieldSettings.isSecondFieldSync = ktSettings.applicationSettings.inventSyncField_2;
				appSynchronizeFieldSettings.isThirdFieldSync = ktSettings.applicationSettings.inventSyncField_3;
				appSynchronizeFieldSettings.isFourthFieldSync = ktSettings.applicationSettings.inventSyncField_4;

				ktSettings.barcodeDelay = readValue("Barcode Delay");
				ktSettings.barcodeTerminator = readValue("Barcode Terminator");
				ktSettings.characterDelay = readValue("Character Delay");
				ktSettings.connectedComPort = readValue("Connected COM Port");

				// Enum values are range-checked before the cast because casting any uint to an
				// enum succeeds. Here anything above Pipe falls back to Tab; the checks further
				// down follow the same pattern with their own fallbacks.
				uint dataDelimiter = readValue("Data Delimiter");
				if (dataDelimiter > (uint)DataDelimiter.Pipe)
				{
					dataDelimiter = (uint)DataDelimiter.Tab;
				}
				ktSettings.dataDelimiter = (DataDelimiter)dataDelimiter;

				ktSettings.defaultDirectory = readString("DefaultDirectory");
				ktSettings.enableWedgeMode = readValue("Enable Wedge Mode");
				ktSettings.fieldDelay = readValue("Field Delay");
				ktSettings.foundedComPorts = readString("Founded COM Ports");
				ktSettings.hhd1DSymbologySelection = readValue("HHP 1D SymbologySelection");
				ktSettings.hhd1stSymbologyOptions = readValue("HHP 1st SymbologyOptions");
				ktSettings.hhd2DSymbologySelection = readValue("HHP 2D SymbologySelection");
				ktSettings.hhd2ndSymbologyOptions = readValue("HHP 2nd SymbologyOptions");
				ktSettings.initialDelay = readValue("Initial Delay");
				ktSettings.isRunning = readValue("IsRunning");
				ktSettings.keepDataInKDC = readValue("Keep data in KDC");
				ktSettings.elnotra = readString("ElnoTra");

				ktSettings.lastConnectedPort = readValue("Last connected port");
				// Only 1 to 999 become a port name; for example, 7 gives "COM7". A value of 0 or a
				// larger number leaves comPort unchanged.
				if (ktSettings.lastConnectedPort > 0u && ktSettings.lastConnectedPort < 1000u)
				{
					connectedDeviceLatest.comPort = "COM" + ktSettings.lastConnectedPort.ToString();
				}

				uint locationOfQuantity = readValue("Location of Quantity");
				if (locationOfQuantity > (uint)AttachQuantityLocation.Start_Of_Field)
				{
					locationOfQuantity = (uint)AttachQuantityLocation.End_Of_Field;
				}
				ktSettings.locationOfQuantity = (AttachQuantityLocation)locationOfQuantity;

				uint locationOfSerialNo = readValue("Location of Serial No");
				if (locationOfSerialNo > (uint)SerialNumberLocation.Start_Of_Record)
				{
					locationOfSerialNo = (uint)SerialNumberLocation.End_Of_Record;
				}
				ktSettings.locationOfSerialNo = (SerialNumberLocation)locationOfSerialNo;

				ktSettings.minimumBarcodeLength = readValue("Minimum BarCode Length");

				uint orderOfData = readValue("Order of Data");
				// Values above Timestamp_Type_Data are replaced by Type_Data_Timestamp.
				if (orderOfData > (uint)DataOrder.Timestamp_Type_Data)
				{
					orderOfData = (uint)DataOrder.Type_Data_Timestamp;
				}
				ktSettings.orderOfData = (DataOrder)orderOfData;

				ktSettings.prefix = readString("PreFix");
				ktSettings.readingTimeout = readValue("Reading Timeout");

				uint recordDelimiter = readValue("Record Delimiter");
				// Values above CRandLF are replaced by None.
				if (recordDelimiter > (uint)RecordDelimiter.CRandLF)
				{
					recordDelimiter = (uint)RecordDelimiter.None;
				}
				ktSettings.recordDelimiter = (RecordDelimiter)recordDelimiter;

				ktSettings.securityLevel = readValue("Security Level");
				ktSettings.selectedPort = readValue("SelectedPort");
				ktSettings.specifiedFile = readString("Specified File");
				ktSettings.suffix = readString("Suffix");
				ktSettings.symbologyOptions = readValue("SymbologyOptions");
				ktSettings.symbologySelection = readValue("SymbologySelection");

				// The second packed word, for the synchronization booleans. The group is cleared
				// first and every member is then taken from these bits, so a missing value leaves
				// attachTimestamp and autoSyncWhenConnected false even though InitKTSettings set
				// both to true.
				uint syncFlags = readValue("Synchronization Settings");
				ktSettings.synchronizationSettings = default(KTSynchronizationSettings);
				ktSettings.synchronizationSettings.useSelectedPort = (syncFlags & (uint)KTSynchronizationSettingsMasking.USE_SELECTED_PORT_MASKING) != 0u;
				ktSettings.synchronizationSettings.autoConnect = (syncFlags & (uint)KTSynchronizationSettingsMasking.AUTO_CONNECT_MASKING) != 0u;
				ktSettings.synchronizationSettings.openConnect = (syncFlags & (uint)KTSynchronizationSettingsMasking.OPEN_CONNECT_MASKING) != 0u;
				ktSettings.synchronizationSettings.saveToFile = (syncFlags & (uint)KTSynchronizationSettingsMasking.SAVE_TO_FILE_MASKING) != 0u;
				// defaultLocation, activeWindow, excel, notepad and userDefinedApp are the five
				// flags Load checks to choose dataDestination.
				ktSettings.synchronizationSettings.defaultLocation = (syncFlags & (uint)KTSynchronizationSettingsMasking.DEFAULT_LOCATION_MASKING) != 0u;
				ktSettings.synchronizationSettings.specifyLocation = (syncFlags & (uint)KTSynchronizationSettingsMasking.SPECIFY_LOCATION_MASKING) != 0u;
				ktSettings.synchronizationSettings.attachType = (syncFlags & (uint)KTSynchronizationSettingsMasking.ATTACH_TYPE_MASKING) != 0u;
				ktSettings.synchronizationSettings.attachTimestamp = (syncFlags & (uint)KTSynchronizationSettingsMasking.ATTACH_TIME_STAMP_MASKING) != 0u;
				ktSettings.synchronizationSettings.eraseDataFile = (syncFlags & (uint)KTSynchronizationSettingsMasking.ERASE_DATA_FILE_MASKING) != 0u;
				ktSettings.synchronizationSettings.sendToApplication = (syncFlags & (uint)KTSynchronizationSettingsMasking.SEND_TO_APPLICATION_MASKING) != 0u;
				ktSettings.synchronizationSettings.activeWindow = (syncFlags & (uint)KTSynchronizationSettingsMasking.ACTIVE_WINDOW_MASKING) != 0u;
				ktSettings.synchronizationSettings.notepad = (syncFlags & (uint)KTSynchronizationSettingsMasking.NOTEPAD_MASKING) != 0u;
				ktSettings.synchronizationSettings.excel = (syncFlags & (uint)KTSynchronizationSettingsMasking.EXCEL_MASKING) != 0u;
				ktSettings.synchronizationSettings.userDefinedApp = (syncFlags & (uint)KTSynchronizationSettingsMasking.USER_DEFINED_APP_MASKING) != 0u;
				ktSettings.synchronizationSettings.sendDataOnlyNewData = (syncFlags & (uint)KTSynchronizationSettingsMasking.SEND_DATA_ONLY_NEW_DATA_MASKING) != 0u;
				ktSettings.synchronizationSettings.autoSyncWhenConnected = (syncFlags & (uint)KTSynchronizationSettingsMasking.AUTO_SYNC_WHEN_CONNECTED_MASKING) != 0u;
				ktSettings.synchronizationSettings.attachSerialNo = (syncFlags & (uint)KTSynchronizationSettingsMasking.ATTACH_SERIAL_NO_MASKING) != 0u;
				ktSettings.synchronizationSettings.syncSystemTime = (syncFlags & (uint)KTSynchronizationSettingsMasking.SYNC_SYSTEM_TIME_MASKING) != 0u;
				ktSettings.synchronizationSettings.wedgeMode = (syncFlags & (uint)KTSynchronizationSettingsMasking.WEDGE_MODE_MASKING) != 0u;
				ktSettings.synchronizationSettings.wedgeKeepData = (syncFlags & (uint)KTSynchronizationSettingsMasking.WEDGE_KEEP_DATA_MASKING) != 0u;
				ktSettings.synchronizationSettings.wedgeKeepDataIfSent = (syncFlags & (uint)KTSynchronizationSettingsMasking.WEDGE_KEEP_DATA_IF_SENT_MASKING) != 0u;
				ktSettings.synchronizationSettings.lastConnect = (syncFlags & (uint)KTSynchronizationSettingsMasking.LAST_CONNECT_MASKING) != 0u;
				ktSettings.synchronizationSettings.beepWhileSync = (syncFlags & (uint)KTSynchronizationSettingsMasking.BEEP_WHILE_SYNC_MASKING) != 0u;
				ktSettings.synchronizationSettings.confirmConnection = (syncFlags & (uint)KTSynchronizationSettingsMasking.CONFIRM_CONNECTION_MASKING) != 0u;
				ktSettings.synchronizationSettings.confirmSync = (syncFlags & (uint)KTSynchronizationSettingsMasking.CONFIRM_SYNC_MASKING) != 0u;
				ktSettings.synchronizationSettings.wedgeKeepDataIfNotSent = (syncFlags & (uint)KTSynchronizationSettingsMasking.WEDGE_KEEP_DATA_IF_NOT_SENT_MASKING) != 0u;
				ktSettings.synchronizationSettings.burstModeSync = (syncFlags & (uint)KTSynchronizationSettingsMasking.BURST_MODE_SYNC_MASKING) != 0u;
				ktSettings.synchronizationSettings.minimizeOnStart = (syncFlags & (uint)KTSynchronizationSettingsMasking.MINIMIZE_ON_START_MASKING) != 0u;
				ktSettings.synchronizationSettings.keepBTConnection = (syncFlags & (uint)KTSynchronizationSettingsMasking.KEEP_BT_CONNECTION_MASKING) != 0u;
				ktSettings.synchronizationSettings.wedgeWithCopyPaste = (syncFlags & (uint)KTSynchronizationSettingsMasking.WEDGE_WITH_COPY_PASTE_MASKING) != 0u;
				ktSettings.synchronizationSettings.filenamewithserial = (syncFlags & (uint)KTSynchronizationSettingsMasking.FILENAME_WITH_SERIAL_MASKING) != 0u;

				ktSettings.userDefineApplication = readString("Userdefined Application");
				ktSettings.userDefineAppTitle = readString("Userdefined App Title");

				uint operationType = readValue("Operation Type");
				// Out-of-range operation type, operation mode and selection mode values fall back
				// to Single, Automatic and All, the same values InitKTSettings uses.
				if (operationType > (uint)OperationType.Multiple)
				{
					operationType = (uint)OperationType.Single;
				}
				ktSettings.operationType = (OperationType)operationType;

				uint operationMode = readValue("Operation Mode");
				if (operationMode > (uint)OperationMode.Manual)
				{
					operationMode = (uint)OperationMode.Automatic;
				}
				ktSettings.operationMode = (OperationMode)operationMode;

				uint selectionMode = readValue("Selection Mode");
				if (selectionMode > (uint)SelectionMode.Selected)
				{
					selectionMode = (uint)SelectionMode.All;
				}
				ktSettings.selectionMode = (SelectionMode)selectionMode;

				ktSettings.socialDistanceBeep = readValue("Social Distance Beep");

				// The stored destination is clamped here, but Load then overwrites it with a value
				// derived from the synchronization flags.
				uint dataDestination = readValue("Data Destination");
				if (dataDestination > (uint)DataDestination.Application)
				{
					dataDestination = (uint)DataDestination.File;
				}
				ktSettings.dataDestination = (DataDestination)dataDestination;

				return true;
			}
			catch (Exception)
			{
				// Any exception, such as denied registry access, ends the read with false; values
				// already assigned are not rolled back.
				return false;
			}
		}

		/// <summary>
		/// Writes every ktSettings member to the per-user key, creating the key path if needed, and
		/// returns true when all writes succeed. Values are written one at a time, so a failure
		/// partway leaves the earlier values updated and returns false.
		/// </summary>
		private bool WriteRegistry()
		{
			try
			{
				// Opened read-only just to check whether the key exists; CreateSubKey below builds
				// the whole missing path in one call.
				RegistryKey key = Registry.CurrentUser.OpenSubKey(VALNENEX_REGISTRY_PATH);
				if (key == null)
				{
					key = Registry.CurrentUser.CreateSubKey(VALNENEX_REGISTRY_PATH);
					if (key == null)
					{
						return false;
					}
				}

				string keyName = key.Name;
				key.Close();
				// Numbers are always written as four-byte binary values through GetByteArray so
				// ReadRegistry can decode them; strings are stored as string values.
				Action<string, uint> writeValue = (name, value) => Registry.SetValue(keyName, name, GetByteArray(value));
				Action<string, string> writeString = (name, value) => Registry.SetValue(keyName, name, value);

				// appSynchronizeFieldSettings is the source of truth here and overrides whatever
				// the inventSyncField flags held.
				ktSettings.applicationSettings.inventSyncField_1 = appSynchronizeFieldSettings.isFirstFieldSync;
				ktSettings.applicationSettings.inventSyncField_2 = appSynchronizeFieldSettings.isSecondFieldSync;
				ktSettings.applicationSettings.inventSyncField_3 = appSynchronizeFieldSettings.isThirdFieldSync;
				ktSettings.applicationSettings.inventSyncField_4 = appSynchronizeFieldSettings.isFourthFieldSync;

				// Packs the application booleans into one word using the same masks ReadRegistry
				// tests, so a write followed by a read restores each flag.
				uint appFlags = 0u;
				if (ktSettings.applicationSettings.attachQty) appFlags |= (uint)KTApplicationSettingsMasking.ATTACH_QTY_MASKING;
				if (ktSettings.applicationSettings.syncNonCompliantData) appFlags |= (uint)KTApplicationSettingsMasking.SYNC_NON_COMPLIANT_DATA_MASKING;
				if (ktSettings.applicationSettings.combineStepData) appFlags |= (uint)KTApplicationSettingsMasking.COMBINE_STEP_DATA_MASKING;
				// Inverted to match ReadRegistry: the bit is set when the flag is false.
				if (!ktSettings.applicationSettings.syncNormalData) appFlags |= (uint)KTApplicationSettingsMasking.SYNC_NORMAL_DATA_MASKING;
				if (!ktSettings.applicationSettings.syncApplicationData) appFlags |= (uint)KTApplicationSettingsMasking.SYNC_APPLICATION_DATA_MASKING;
				if (ktSettings.applicationSettings.attachZeroQty) appFlags |= (uint)KTApplicationSettingsMasking.ATTACH_ZERO_QTY_MASKING;
				if (ktSettings.applicationSettings.syncZeroQty) appFlags |= (uint)KTApplicationSettingsMasking.SYNC_ZERO_QTY_MASKING;
				if (ktSettings.applicationSettings.appendDataToFile) appFlags |= (uint)KTApplicationSettingsMasking.APPEND_DATA_TO_FILE_MASKING;
				if (ktSettings.applicationSettings.separateDateTime) appFlags |= (uint)KTApplicationSettingsMasking.SEPARATE_DATA_TIME_MASKING;
				if (ktSettings.applicationSettings.inventSyncField_1) appFlags |= (uint)KTApplicationSettingsMasking.INVENTORY_SYNC_FIELD_1_MASKING;
				if (ktSettings.applicationSettings.inventSyncField_2) appFlags |= (uint)KTApplicationSettingsMasking.INVENTORY_SYNC_FIELD_2_MASKING;
				if (ktSettings.applicationSettings.inventSyncField_3) appFlags |= (uint)KTApplicationSettingsMasking.INVENTORY_SYNC_FIELD_3_MASKING;
				if (ktSettings.applicationSettings.inventSyncField_4) appFlags |= (uint)KTApplicationSettingsMasking.INVENTORY_SYNC_FIELD_4_MASKING;
				if (ktSettings.applicationSettings.inventSyncQuantity) appFlags |= (uint)KTApplicationSettingsMasking.INVENTORY_SYNC_QTY_MASKING;
				if (ktSettings.applicationSettings.doNotSendCR) appFlags |= (uint)KTApplicationSettingsMasking.DO_NOT_SEND_CR_MASKING;
				if (ktSettings.applicationSettings.attachMasterSlaveFlag) appFlags |= (uint)KTApplicationSettingsMasking.ATTACH_MASTER_SLAVE_FLAG_MASKING;
				if (ktSettings.applicationSettings.wedgeWithCopyPaste) appFlags |= (uint)KTApplicationSettingsMasking.WEDGE_WITH_COPY_PASTE_MASKING;
				writeValue("Application Settings", appFlags);

				writeValue("Barcode Delay", ktSettings.barcodeDelay);
				writeValue("Barcode Terminator", ktSettings.barcodeTerminator);
				writeValue("Character Delay", ktSettings.characterDelay);
				writeValue("Connected COM Port", ktSettings.connectedComPort);
				// Enums are written as their underlying number, and ReadRegistry clamps them when
				// reading them back.
				writeValue("Data Delimiter", (uint)ktSettings.dataDelimiter);
				writeString("DefaultDirectory", ktSettings.defaultDirectory);
				writeValue("Enable Wedge Mode", ktSettings.enableWedgeMode);
				writeValue("Field Delay", ktSettings.fieldDelay);
				writeString("Founded COM Ports", ktSettings.foundedComPorts);
				writeValue("HHP 1D SymbologySelection", ktSettings.hhd1DSymbologySelection);
				writeValue("HHP 1st SymbologyOptions", ktSettings.hhd1stSymbologyOptions);
				writeValue("HHP 2D SymbologySelection", ktSettings.hhd2DSymbologySelection);
				writeValue("HHP 2nd SymbologyOptions", ktSettings.hhd2ndSymbologyOptions);
				writeValue("Initial Delay", ktSettings.initialDelay);
				writeValue("IsRunning", ktSettings.isRunning);
				writeValue("Keep data in KDC", ktSettings.keepDataInKDC);
				writeString("ElnoTra", ktSettings.elnotra);
				// Store fills lastConnectedPort from connectedDeviceLatest.comPort just before
				// calling here, when comPort is not empty.
				writeValue("Last connected port", ktSettings.lastConnectedPort);
				writeValue("Location of Quantity", (uint)ktSettings.locationOfQuantity);
				writeValue("Location of Serial No", (uint)ktSettings.locationOfSerialNo);
				writeValue("Minimum BarCode Length", ktSettings.minimumBarcodeLength);
				writeValue("Order of Data", (uint)ktSettings.orderOfData);
				writeString("PreFix", ktSettings.prefix);
				writeValue("Reading Timeout", ktSettings.readingTimeout);
				writeValue("Record Delimiter", (uint)ktSettings.recordDelimiter);
				writeValue("Security Level", ktSettings.securityLevel);
				writeValue("SelectedPort", ktSettings.selectedPort);
				writeString("Specified File", ktSettings.specifiedFile);
				writeString("Suffix", ktSettings.suffix);
				writeValue("SymbologyOptions", ktSettings.symbologyOptions);
				writeValue("SymbologySelection", ktSettings.symbologySelection);

				// Same packing for the synchronization booleans; Store has already set the
				// destination flags among them from dataDestination.
				uint syncFlags = 0u;
				if (ktSettings.synchronizationSettings.useSelectedPort) syncFlags |= (uint)KTSynchronizationSettingsMasking.USE_SELECTED_PORT_MASKING;
				if (ktSettings.synchronizationSettings.autoConnect) syncFlags |= (uint)KTSynchronizationSettingsMasking.AUTO_CONNECT_MASKING;
				if (ktSettings.synchronizationSettings.openConnect) syncFlags |= (uint)KTSynchronizationSettingsMasking.OPEN_CONNECT_MASKING;
				if (ktSettings.synchronizationSettings.saveToFile) syncFlags |= (uint)KTSynchronizationSettingsMasking.SAVE_TO_FILE_MASKING;
				if (ktSettings.synchronizationSettings.defaultLocation) syncFlags |= (uint)KTSynchronizationSettingsMasking.DEFAULT_LOCATION_MASKING;
				if (ktSettings.synchronizationSettings.specifyLocation) syncFlags |= (uint)KTSynchronizationSettingsMasking.SPECIFY_LOCATION_MASKING;
				if (ktSettings.synchronizationSettings.attachType) syncFlags |= (uint)KTSynchronizationSettingsMasking.ATTACH_TYPE_MASKING;
				if (ktSettings.synchronizationSettings.attachTimestamp) syncFlags |= (uint)KTSynchronizationSettingsMasking.ATTACH_TIME_STAMP_MASKING;
				if (ktSettings.synchronizationSettings.eraseDataFile) syncFlags |= (uint)KTSynchronizationSettingsMasking.ERASE_DATA_FILE_MASKING;
				if (ktSettings.synchronizationSettings.sendToApplication) syncFlags |= (uint)KTSynchronizationSettingsMasking.SEND_TO_APPLICATION_MASKING;
				if (ktSettings.synchronizationSettings.activeWindow) syncFlags |= (uint)KTSynchronizationSettingsMasking.ACTIVE_WINDOW_MASKING;
				if (ktSettings.synchronizationSettings.notepad) syncFlags |= (uint)KTSynchronizationSettingsMasking.NOTEPAD_MASKING;
				if (ktSettings.synchronizationSettings.excel) syncFlags |= (uint)KTSynchronizationSettingsMasking.EXCEL_MASKING;
				if (ktSettings.synchronizationSettings.userDefinedApp) syncFlags |= (uint)KTSynchronizationSettingsMasking.USER_DEFINED_APP_MASKING;
				if (ktSettings.synchronizationSettings.sendDataOnlyNewData) syncFlags |= (uint)KTSynchronizationSettingsMasking.SEND_DATA_ONLY_NEW_DATA_MASKING;
				if (ktSettings.synchronizationSettings.autoSyncWhenConnected) syncFlags |= (uint)KTSynchronizationSettingsMasking.AUTO_SYNC_WHEN_CONNECTED_MASKING;
				if (ktSettings.synchronizationSettings.attachSerialNo) syncFlags |= (uint)KTSynchronizationSettingsMasking.ATTACH_SERIAL_NO_MASKING;
				if (ktSettings.synchronizationSettings.syncSystemTime) syncFlags |= (uint)KTSynchronizationSettingsMasking.SYNC_SYSTEM_TIME_MASKING;
				if (ktSettings.synchronizationSettings.wedgeMode) syncFlags |= (uint)KTSynchronizationSettingsMasking.WEDGE_MODE_MASKING;
				if (ktSettings.synchronizationSettings.wedgeKeepData) syncFlags |= (uint)KTSynchronizationSettingsMasking.WEDGE_KEEP_DATA_MASKING;
				if (ktSettings.synchronizationSettings.wedgeKeepDataIfSent) syncFlags |= (uint)KTSynchronizationSettingsMasking.WEDGE_KEEP_DATA_IF_SENT_MASKING;
				if (ktSettings.synchronizationSettings.lastConnect) syncFlags |= (uint)KTSynchronizationSettingsMasking.LAST_CONNECT_MASKING;
				if (ktSettings.synchronizationSettings.beepWhileSync) syncFlags |= (uint)KTSynchronizationSettingsMasking.BEEP_WHILE_SYNC_MASKING;
				if (ktSettings.synchronizationSettings.confirmConnection) syncFlags |= (uint)KTSynchronizationSettingsMasking.CONFIRM_CONNECTION_MASKING;
				if (ktSettings.synchronizationSettings.confirmSync) syncFlags |= (uint)KTSynchronizationSettingsMasking.CONFIRM_SYNC_MASKING;
				if (ktSettings.synchronizationSettings.wedgeKeepDataIfNotSent) syncFlags |= (uint)KTSynchronizationSettingsMasking.WEDGE_KEEP_DATA_IF_NOT_SENT_MASKING;
				if (ktSettings.synchronizationSettings.burstModeSync) syncFlags |= (uint)KTSynchronizationSettingsMasking.BURST_MODE_SYNC_MASKING;
				if (ktSettings.synchronizationSettings.minimizeOnStart) syncFlags |= (uint)KTSynchronizationSettingsMasking.MINIMIZE_ON_START_MASKING;
				if (ktSettings.synchronizationSettings.keepBTConnection) syncFlags |= (uint)KTSynchronizationSettingsMasking.KEEP_BT_CONNECTION_MASKING;
				if (ktSettings.synchronizationSettings.wedgeWithCopyPaste) syncFlags |= (uint)KTSynchronizationSettingsMasking.WEDGE_WITH_COPY_PASTE_MASKING;
				if (ktSettings.synchronizationSettings.filenamewithserial) syncFlags |= (uint)KTSynchronizationSettingsMasking.FILENAME_WITH_SERIAL_MASKING;
				writeValue("Synchronization Settings", syncFlags);

				writeString("Userdefined Application", ktSettings.userDefineApplication);
				writeString("Userdefined App Title", ktSettings.userDefineAppTitle);
				writeValue("Operation Type", (uint)ktSettings.operationType);
				writeValue("Operation Mode", (uint)ktSettings.operationMode);
				writeValue("Selection Mode", (uint)ktSettings.selectionMode);
				writeValue("Social Distance Beep", ktSettings.socialDistanceBeep);
				writeValue("Data Destination", (uint)ktSettings.dataDestination);

				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Returns true once the registry has been read, even when the XML file is missing or
		/// broken. False means ReadRegistry failed and the file was not opened. Calling it again
		/// re-reads everything over the current values.
		/// </summary>
		public bool Load()
		{
			bool result = false;
			XmlSerializer serializer = null;
			FileStream stream = null;
			bool deleteFile = false;
			try
			{
				if (ReadRegistry())
				{
					// The destination is chosen from the synchronization flags in this order of
					// priority, so with both excel and notepad set the result is Excel, and with
					// none of the five flags set it is Internal. sendToApplication is not tested,
					// but Store sets it only for Internal, and in that case all five flags checked
					// here are false.
					if (ktSettings.synchronizationSettings.defaultLocation)
					{
						ktSettings.dataDestination = DataDestination.File;
					}
					else if (ktSettings.synchronizationSettings.activeWindow)
					{
						ktSettings.dataDestination = DataDestination.Active;
					}
					else if (ktSettings.synchronizationSettings.excel)
					{
						ktSettings.dataDestination = DataDestination.Excel;
					}
					else if (ktSettings.synchronizationSettings.notepad)
					{
						ktSettings.dataDestination = DataDestination.Notepad;
					}
					else if (ktSettings.synchronizationSettings.userDefinedApp)
					{
						ktSettings.dataDestination = DataDestination.Application;
					}
					else
					{
						ktSettings.dataDestination = DataDestination.Internal;
					}
					// The result is fixed before the file is read, so a failed deserialization
					// does not change it.
					result = true;

					try
					{
						// A missing file is not an error; kdcSettingsList keeps its current
						// contents.
						FileInfo fileInfo = new FileInfo(AppDataFilePath);
						if (fileInfo.Exists)
						{
							stream = fileInfo.OpenRead();
							serializer = new XmlSerializer(typeof(List<KDCSettings>));
							// Assigned only after Deserialize returns, so a parse failure leaves
							// the old list in place.
							kdcSettingsList = (List<KDCSettings>)serializer.Deserialize(stream);
						}
					}
					catch (Exception)
					{
						// A file that cannot be read or parsed is marked for deletion so later
						// loads do not fail on it again.
						deleteFile = true;
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				// The stream is disposed before the delete below, because the open read handle
				// would otherwise block File.Delete.
				if (stream != null)
				{
					stream.Dispose();
					stream = null;
				}
				if (deleteFile && File.Exists(AppDataFilePath))
				{
					File.Delete(AppDataFilePath);
				}
			}
			return result;
		}

		/// <summary>
		/// Saves kdcSettingsList to the XML file, then adjusts ktSettings and writes it to the
		/// registry, returning the registry result. Because the file is written first, a later
		/// failure can leave a new file alongside old registry values, and the in-memory changes
		/// made here to ktSettings remain either way.
		/// </summary>
		public bool Store()
		{
			bool result = false;
			StreamWriter writer = null;
			try
			{
				// foundedComPorts and elnotra are cleared in every list entry before serializing,
				// so they never reach the XML file; the cleared values also stay in the in-memory
				// list.
				if (kdcSettingsList != null && kdcSettingsList.Count > 0)
				{
					for (int i = 0; i < kdcSettingsList.Count; i++)
					{
						// Each entry is read into a local, changed and stored back at the same
						// index, so the edit reaches the list even when KDCSettings is a value
						// type.
						KDCSettings settings = kdcSettingsList[i];
						settings.ktSettings.foundedComPorts = string.Empty;
						settings.ktSettings.elnotra = string.Empty;
						kdcSettingsList[i] = settings;
					}
				}

				// Passing false overwrites any existing file instead of appending; the folder was
				// created by CheckAppDataPath.
				writer = new StreamWriter(AppDataFilePath, false);
				XmlSerializer serializer = new XmlSerializer(typeof(List<KDCSettings>));
				serializer.Serialize(writer, kdcSettingsList);

				// Turns the single dataDestination into six flags, exactly one of them true, which
				// is the form Load reads back. For example, Excel sets only excel, and Internal
				// sets only sendToApplication.
				ktSettings.synchronizationSettings.defaultLocation = ktSettings.dataDestination == DataDestination.File;
				ktSettings.synchronizationSettings.sendToApplication = ktSettings.dataDestination == DataDestination.Internal;
				ktSettings.synchronizationSettings.activeWindow = ktSettings.dataDestination == DataDestination.Active;
				ktSettings.synchronizationSettings.excel = ktSettings.dataDestination == DataDestination.Excel;
				ktSettings.synchronizationSettings.notepad = ktSettings.dataDestination == DataDestination.Notepad;
				ktSettings.synchronizationSettings.userDefinedApp = ktSettings.dataDestination == DataDestination.Application;

				// Both sync kinds switched off is treated as both on, so the saved state always
				// syncs at least one kind. Because both bits are inverted, this stores neither
				// bit.
				if (!ktSettings.applicationSettings.syncNormalData && !ktSettings.applicationSettings.syncApplicationData)
				{
					ktSettings.applicationSettings.syncNormalData = true;
					ktSettings.applicationSettings.syncApplicationData = true;
				}

				// Recovers the port number by dropping the first three characters, so "COM12"
				// gives 12. If the rest is not a uint this throws, and the catch returns false
				// after the XML file is already written and before any registry write.
				if (!string.IsNullOrEmpty(connectedDeviceLatest.comPort))
				{
					ktSettings.lastConnectedPort = Convert.ToUInt32(connectedDeviceLatest.comPort.Substring(3));
				}

				result = WriteRegistry();
			}
			catch (Exception)
			{
			}
			finally
			{
				// Closes the file whether serialization, the port parse or the registry write
				// succeeded or not.
				if (writer != null)
				{
					writer.Dispose();
					writer = null;
				}
			}
			return result;
		}

		/// <summary>
		/// Fixed location of the XML file holding kdcSettingsList; CheckAppDataPath creates its
		/// folder.
		/// </summary>
		private const string AppDataFilePath = "C:\\ELNOTRA\\ValneNex Plus\\ValneNex.config";

		/// <summary>
		/// Static and writable, unlike the constants around it; InitKTSettings copies its current
		/// value into specifiedFile for each new AppData.
		/// </summary>
		internal static string DefaultFilePath = "C:\\myData\\ValneNex Plus\\sn_timestamp.txt";

		/// <summary>
		/// Relative to HKEY_CURRENT_USER, so each Windows user has separate settings.
		/// </summary>
		private const string VALNENEX_REGISTRY_PATH = "Software\\ELNOTRA\\ValneNex Plus\\Settings";

		/// <summary>
		/// A public field rather than a property, so its nested members can be assigned in place,
		/// as ReadRegistry, Load and Store do.
		/// </summary>
		public KTSettings ktSettings;
	}
}
