/*
 * Holds the KDC application program, the selected mode plus one data object for every mode, and
 * turns it into bytes and back. GetData writes a four-byte header and then only the fields of the
 * selected mode. SetData checks the header, parses into fresh objects, and swaps them in only
 * after the whole buffer has been read, so a failed read leaves the current data untouched. The
 * two inventory modes are stored in memory as InventoryWithoutDB, with inventory.isDBDownloaded
 * carrying the difference. The lookup database is parsed from a comma-separated text file into the
 * list of the current mode and is serialized by itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace ValneNex.ApplicationProgram
{
    /// <summary>
    /// The application program that runs on the KDC: its mode and the data of each mode. It is read from the KDC,
    /// sent to it and exported to and imported from files as the same bytes (GetData/SetData), laid out as:
    /// 'K' 'A', a layout byte (1 with the fourth DB field, else 0), the mode, then the data of that mode in
    /// little-endian order (see Write/Read below). The lookup database goes to the KDC on its own (GetDBLookup).
    /// </summary>
    public class ProgramData : BindableData
    {
        #region Data of each mode

        /// <summary>
        /// One step of the generated application. In the buffer it is a flags byte, nextStep as one
        /// byte, the filter, then title and message as length-prefixed UTF-8.
        /// </summary>
        public class StepData : BindableData
        {
            private bool _isStepEnable;
            private bool _isNextStepEnable;
            private int _nextStep;
            private FilterData _filter = new FilterData();
            private string _title = string.Empty;
            private string _message = string.Empty;

            public bool isStepEnable { get { return _isStepEnable; } set { Set(ref _isStepEnable, value); } }
            public bool isNextStepEnable { get { return _isNextStepEnable; } set { Set(ref _isNextStepEnable, value); } }
            /// <summary>
            /// GetData writes this through ToByte, so a value outside 0–255 makes GetData throw.
            /// </summary>
            public int nextStep { get { return _nextStep; } set { Set(ref _nextStep, value); } }
            public FilterData filter { get { return _filter; } set { Set(ref _filter, value); } }
            /// <summary>
            /// Null is stored as empty so the UTF-8 encoding in Write(BinaryWriter, string) always
            /// gets a string; the same holds for message.
            /// </summary>
            public string title { get { return _title; } set { Set(ref _title, value ?? string.Empty); } }
            public string message { get { return _message; } set { Set(ref _message, value ?? string.Empty); } }
        }

        public class AppGenData
        {
            /// <summary>
            /// GetData and SetData both loop over steps, so every AppGenerate buffer holds exactly
            /// this many step records; changing it changes the byte layout.
            /// </summary>
            public const int STEP_COUNT = 3;

            public StepData[] steps { get; } = Enumerable.Range(0, STEP_COUNT).Select(i => new StepData()).ToArray();
        }

        public class PickBinData : BindableData
        {
            /// <summary>
            /// Written and read as six uint32 values in this order, 24 bytes in all.
            /// </summary>
            private uint _idSymbol, _idSymbol2, _pickSymbol, _pickSymbol2, _binSymbol, _binSymbol2;

            public uint idSymbol { get { return _idSymbol; } set { Set(ref _idSymbol, value); } }
            public uint idSymbol2 { get { return _idSymbol2; } set { Set(ref _idSymbol2, value); } }
            public uint pickSymbol { get { return _pickSymbol; } set { Set(ref _pickSymbol, value); } }
            public uint pickSymbol2 { get { return _pickSymbol2; } set { Set(ref _pickSymbol2, value); } }
            public uint binSymbol { get { return _binSymbol; } set { Set(ref _binSymbol, value); } }
            public uint binSymbol2 { get { return _binSymbol2; } set { Set(ref _binSymbol2, value); } }
        }

        public class DBLookupData : BindableData
        {
            private bool _isDBDownloaded;

            /// <summary>The records of the lookup database, each of one to four fields.</summary>
            public List<string[]> lookupData { get; set; } = new List<string[]>();

            /// <summary>
            /// Virtual so InventoryData can see the old value before it is replaced.
            /// </summary>
            public virtual bool isDBDownloaded { get { return _isDBDownloaded; } set { Set(ref _isDBDownloaded, value); } }
        }

        public class InventoryData : DBLookupData
        {
            /// <summary>
            /// Written as a single byte, so it must stay in 0–255.
            /// </summary>
            private int _numberOfFields = 4;
            private FilterData _filter = new FilterData();

            public int numberOfFields { get { return _numberOfFields; } set { Set(ref _numberOfFields, value); } }
            public FilterData filter { get { return _filter; } set { Set(ref _filter, value); } }

            /// <summary>The KDC still holds the database that is no longer wanted.</summary>
            public bool isClearDBRequired { get; set; }

            /// <summary>
            /// The override detects a database that is being dropped while still on the KDC.
            /// </summary>
            public override bool isDBDownloaded
            {
                get { return base.isDBDownloaded; }
                set
                {
                    // Only a true to false change sets the flag, and nothing here clears it. This
                    // check must run before the base setter, because it reads the old value: true
                    // then false sets the flag, false then false does not.
                    if (base.isDBDownloaded && !value)
                    {
                        isClearDBRequired = true;
                    }
                    base.isDBDownloaded = value;
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// One object per mode is kept at all times, although only the one for appMode goes into
        /// the buffer.
        /// </summary>
        private AppMode _appMode;
        private AppGenData _appGen;
        private MasterSlaveData _masterSlave;
        private PickBinData _pickBin;
        private DBLookupData _db;
        private InventoryData _inventory;

        public AppMode appMode { get { return _appMode; } set { Set(ref _appMode, value); } }
        public AppGenData appGen { get { return _appGen; } set { Set(ref _appGen, value); } }
        public MasterSlaveData masterSlave { get { return _masterSlave; } set { Set(ref _masterSlave, value); } }
        public PickBinData pickBin { get { return _pickBin; } set { Set(ref _pickBin, value); } }
        public DBLookupData db { get { return _db; } set { Set(ref _db, value); } }
        public InventoryData inventory { get { return _inventory; } set { Set(ref _inventory, value); } }

        #endregion

        public ProgramData()
        {
            Reset();
        }

        /// <summary>
        /// Replaces every mode's data with new default objects; each setter notifies when the value
        /// changes.
        /// </summary>
        public void Reset()
        {
            appMode = AppMode.AppGenerate;
            appGen = new AppGenData();
            masterSlave = new MasterSlaveData();
            pickBin = new PickBinData();
            db = new DBLookupData();
            inventory = new InventoryData();
        }

        #region Program bytes

        private const byte SIGNATURE_1 = (byte)'K';
        private const byte SIGNATURE_2 = (byte)'A';
        /// <summary>
        /// 255, because every string or field length goes out as a single byte.
        /// </summary>
        private const int MAX_FIELD_LENGTH = byte.MaxValue;

        /// <summary>
        /// The result is the header followed by the selected mode's section. For example, a
        /// master/slave program is 4 + 6 = 10 bytes and a pick/bin program is 4 + 24 = 28 bytes.
        /// </summary>
        public byte[] GetData(bool isDBFourthFieldSupported)
        {
            AppMode mode = appMode;
            // The inventory byte comes from isDBDownloaded and not from appMode. For example,
            // appMode InventoryWithoutDB with isDBDownloaded true is written as InventoryWithDB.
            if (mode.IsInventoryMode())
            {
                mode = inventory.isDBDownloaded ? AppMode.InventoryWithDB : AppMode.InventoryWithoutDB;
            }

            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(SIGNATURE_1);
                writer.Write(SIGNATURE_2);
                // SetData refuses a buffer whose layout byte differs from the caller's flag.
                writer.Write((byte)(isDBFourthFieldSupported ? 1 : 0));
                writer.Write((byte)mode);

                switch (mode)
                {
                    case AppMode.AppGenerate:
                        foreach (StepData step in appGen.steps)
                        {
                            // Bit 0 is the step's enable and bit 1 is next-step enable, so both
                            // set gives 3.
                            writer.Write((byte)((step.isStepEnable ? 1 : 0) | (step.isNextStepEnable ? 2 : 0)));
                            // ToByte throws on an out-of-range value, which aborts the whole
                            // GetData with nothing returned.
                            writer.Write(ToByte(step.nextStep));
                            Write(writer, step.filter);
                            Write(writer, step.title);
                            Write(writer, step.message);
                        }
                        break;
                    case AppMode.OnetimeMasterSlave:
                    case AppMode.ContinuousMasterSlave:
                        // BinaryWriter writes little-endian, so each value takes two bytes and
                        // must be in 0–65535.
                        writer.Write(ToUInt16(masterSlave.masterStart));
                        writer.Write(ToUInt16(masterSlave.slaveStart));
                        writer.Write(ToUInt16(masterSlave.compareLength));
                        break;
                    case AppMode.PickBin:
                        writer.Write(pickBin.idSymbol);
                        writer.Write(pickBin.idSymbol2);
                        writer.Write(pickBin.pickSymbol);
                        writer.Write(pickBin.pickSymbol2);
                        writer.Write(pickBin.binSymbol);
                        writer.Write(pickBin.binSymbol2);
                        break;
                    case AppMode.DBLookup:
                        // BinaryWriter writes a bool as one byte, 1 or 0.
                        writer.Write(db.isDBDownloaded);
                        break;
                    // After the conversion above, only the inventory modes reach this branch.
                    default:
                        writer.Write(ToByte(inventory.numberOfFields));
                        Write(writer, inventory.filter);
                        break;
                }

                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Reads a program written by GetData with the same DB field layout. An unreadable buffer leaves the data
        /// as it was and throws InvalidDataException.
        /// </summary>
        public void SetData(byte[] data, bool isDBFourthFieldSupported)
        {
            // The mode byte is cast to int because Enum.IsDefined needs the underlying type; any
            // byte from 0 to 6 is accepted.
            if (data == null || data.Length < 4 || data[0] != SIGNATURE_1 || data[1] != SIGNATURE_2
                || data[2] != (isDBFourthFieldSupported ? 1 : 0) || !Enum.IsDefined(typeof(AppMode), (int)data[3]))
            {
                throw new InvalidDataException("Not an application program of this KDC");
            }

            // Fresh objects for every mode. A failed read never touches the current data, and a
            // successful one resets every other mode to defaults, since the buffer holds only one
            // mode's section.
            AppMode mode = (AppMode)data[3];
            AppGenData newAppGen = new AppGenData();
            MasterSlaveData newMasterSlave = new MasterSlaveData();
            PickBinData newPickBin = new PickBinData();
            DBLookupData newDb = new DBLookupData();
            InventoryData newInventory = new InventoryData();

            // The reader starts after the four header bytes.
            using (BinaryReader reader = new BinaryReader(new MemoryStream(data, 4, data.Length - 4)))
            {
                try
                {
                    switch (mode)
                    {
                        case AppMode.AppGenerate:
                            foreach (StepData step in newAppGen.steps)
                            {
                                // Reads in the same order and widths that GetData writes.
                                byte flags = reader.ReadByte();
                                step.isStepEnable = (flags & 1) != 0;
                                step.isNextStepEnable = (flags & 2) != 0;
                                step.nextStep = reader.ReadByte();
                                step.filter = ReadFilter(reader);
                                step.title = ReadString(reader);
                                step.message = ReadString(reader);
                            }
                            break;
                        case AppMode.OnetimeMasterSlave:
                        case AppMode.ContinuousMasterSlave:
                            newMasterSlave.masterStart = reader.ReadUInt16();
                            newMasterSlave.slaveStart = reader.ReadUInt16();
                            newMasterSlave.compareLength = reader.ReadUInt16();
                            break;
                        case AppMode.PickBin:
                            newPickBin.idSymbol = reader.ReadUInt32();
                            newPickBin.idSymbol2 = reader.ReadUInt32();
                            newPickBin.pickSymbol = reader.ReadUInt32();
                            newPickBin.pickSymbol2 = reader.ReadUInt32();
                            newPickBin.binSymbol = reader.ReadUInt32();
                            newPickBin.binSymbol2 = reader.ReadUInt32();
                            break;
                        case AppMode.DBLookup:
                            // Any nonzero byte reads as true.
                            newDb.isDBDownloaded = reader.ReadBoolean();
                            break;
                        default:
                            newInventory.numberOfFields = reader.ReadByte();
                            newInventory.filter = ReadFilter(reader);
                            // The windows work an inventory program as InventoryWithoutDB, isDBDownloaded telling the database
                            newInventory.isDBDownloaded = mode == AppMode.InventoryWithDB;
                            // A buffer with InventoryWithDB comes back through GetData as the same
                            // byte, because isDBDownloaded was set from it above.
                            mode = AppMode.InventoryWithoutDB;
                            break;
                    }
                }
                catch (EndOfStreamException e)
                {
                    // EndOfStreamException from any ReadX call, or from ReadString on a short
                    // string, is reported as InvalidDataException.
                    throw new InvalidDataException("The application program is cut short", e);
                }

                // Extra bytes are refused as well. For example, an 11-byte master/slave buffer
                // fails here after its 10 bytes are read.
                if (reader.BaseStream.Position != reader.BaseStream.Length)
                {
                    throw new InvalidDataException("The application program is longer than its mode");
                }
            }

            // Reached only when the whole buffer parsed; appMode is set last, after the data it
            // selects.
            appGen = newAppGen;
            masterSlave = newMasterSlave;
            pickBin = newPickBin;
            db = newDb;
            inventory = newInventory;
            appMode = mode;
        }

        /// <summary>
        /// Reads an imported program: the same bytes as SetData.
        /// </summary>
        public void SetDataEx(byte[] data, bool isDBFourthFieldSupported)
        {
            SetData(data, isDBFourthFieldSupported);
        }

        /// <summary>
        /// Filter layout: a uint16 of 14 flags, with bit i for the flag at index i and bits 14–15
        /// zero, then symbol and symbol2 as uint32, five uint16 values, and dataValue. That is 20
        /// fixed bytes plus the string. ReadFilter must use the same bit order.
        /// </summary>
        private static void Write(BinaryWriter writer, FilterData filter)
        {
            bool[] flags =
            {
                filter.isFilterEnable, filter.disableScanButton, filter.displayStartingQuantity, filter.isCollateBeforePartialData,
                filter.isSymbolEnable, filter.isMinLenEnable, filter.isMaxLenEnable, filter.isCollationEnable,
                filter.isPartialDataEnable, filter.isNotSaveDuplicateData, filter.isPreviousScannedData, filter.isAllStoredData,
                filter.isNonCompliantEnable, filter.isNotMoveToNextStep
            };
            ushort bits = 0;
            for (int i = 0; i < flags.Length; i++)
            {
                // For example, only isFilterEnable and isSymbolEnable set give bits 0 and 4,
                // 0x0011.
                if (flags[i])
                    bits |= (ushort)(1 << i);
            }
            writer.Write(bits);
            writer.Write(filter.symbol);
            writer.Write(filter.symbol2);
            writer.Write(ToUInt16(filter.minLen));
            writer.Write(ToUInt16(filter.maxLen));
            writer.Write(ToUInt16(filter.dataPos));
            writer.Write(ToUInt16(filter.partialStart));
            writer.Write(ToUInt16(filter.partialLength));
            Write(writer, filter.dataValue);
        }

        /// <summary>
        /// The prefix is the UTF-8 byte count, not the character count, so "é" counts 2. Text over
        /// 255 bytes makes ToByte throw.
        /// </summary>
        private static void Write(BinaryWriter writer, string text)
        {
            byte[] value = Encoding.UTF8.GetBytes(text);
            writer.Write(ToByte(value.Length));
            writer.Write(value);
        }

        private static FilterData ReadFilter(BinaryReader reader)
        {
            ushort bits = reader.ReadUInt16();
            Func<int, bool> flag = i => (bits & (1 << i)) != 0;
            // The object initializer runs in written order, so the stream reads happen in the same
            // order as Write; reordering these lines would shift every field.
            FilterData filter = new FilterData
            {
                isFilterEnable = flag(0), disableScanButton = flag(1), displayStartingQuantity = flag(2), isCollateBeforePartialData = flag(3),
                isSymbolEnable = flag(4), isMinLenEnable = flag(5), isMaxLenEnable = flag(6), isCollationEnable = flag(7),
                isPartialDataEnable = flag(8), isNotSaveDuplicateData = flag(9), isPreviousScannedData = flag(10), isAllStoredData = flag(11),
                isNonCompliantEnable = flag(12), isNotMoveToNextStep = flag(13),
                symbol = reader.ReadUInt32(),
                symbol2 = reader.ReadUInt32(),
                minLen = reader.ReadUInt16(),
                maxLen = reader.ReadUInt16(),
                dataPos = reader.ReadUInt16(),
                partialStart = reader.ReadUInt16(),
                partialLength = reader.ReadUInt16(),
                dataValue = ReadString(reader)
            };
            return filter;
        }

        private static string ReadString(BinaryReader reader)
        {
            int length = reader.ReadByte();
            // ReadBytes returns fewer bytes at the end of the stream instead of throwing; the
            // length check turns that into EndOfStreamException for SetData to catch.
            byte[] value = reader.ReadBytes(length);
            if (value.Length != length)
            {
                throw new EndOfStreamException();
            }
            return Encoding.UTF8.GetString(value);
        }

        private static byte ToByte(int value)
        {
            // Throws IndexOutOfRangeException, which GetData does not catch, so it reaches the
            // caller; ToUInt16 does the same.
            if (value < 0 || value > byte.MaxValue)
                throw new IndexOutOfRangeException("A value of the application program is out of its range: " + value);
            return (byte)value;
        }

        private static ushort ToUInt16(int value)
        {
            if (value < 0 || value > ushort.MaxValue)
                throw new IndexOutOfRangeException("A value of the application program is out of its range: " + value);
            return (ushort)value;
        }

        #endregion

        #region Lookup database

        private const int MAX_FIELDS = 4;

        /// <summary>
        /// The mode at call time picks the list, inventory for the inventory modes and db
        /// otherwise, for both SetDBLookup and GetDBLookup.
        /// </summary>
        private DBLookupData LookupOfMode
        {
            get { return appMode.IsInventoryMode() ? inventory : db; }
        }

        /// <summary>
        /// Reads a lookup file: a text file of one record a line, each of one to four fields separated by commas
        /// (the key first). Returns the number of records, or a negative number when the file is refused: -1 it
        /// holds no record, -2 more than maxRecord records, -3 a malformed record.
        /// </summary>
        public int SetDBLookup(byte[] file, int maxRecord)
        {
            // A null file is read as empty, a leading BOM is dropped, and lines split on CRLF or
            // LF.
            string[] lines = Encoding.UTF8.GetString(file ?? new byte[0]).TrimStart('\uFEFF').Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            List<string[]> records = new List<string[]>();
            foreach (string line in lines)
            {
                // Blank or whitespace-only lines are skipped, so a trailing newline adds no
                // record.
                if (line.Trim().Length == 0)
                    continue;

                string[] fields = line.Split(',');
                // Fields are not trimmed and empty fields after the key are kept ("a,,b" has three
                // fields). Five fields ("A,B,C,D,E"), a blank key or a field over 255 UTF-8 bytes
                // returns -3 at once, before any count is checked.
                if (fields.Length > MAX_FIELDS || fields[0].Trim().Length == 0
                    || fields.Any(f => Encoding.UTF8.GetByteCount(f) > MAX_FIELD_LENGTH))
                {
                    return -3;
                }
                records.Add(fields);
            }

            // The order of refusal is malformed, then empty, then too many. For example, maxRecord
            // 0 with one good record gives -2.
            if (records.Count == 0)
                return -1;
            if (records.Count > maxRecord)
                return -2;

            // The list is replaced only on success; any refusal keeps the previous records.
            LookupOfMode.lookupData = records;
            return records.Count;
        }

        /// <summary>
        /// The lookup database as the KDC takes it: for each record, its number of fields, then each field as its
        /// length and its UTF-8 bytes.
        /// </summary>
        public byte[] GetDBLookup()
        {
            // There are no separators between records; each count byte tells how much follows. For
            // example, {"A1","é"} gives 02 02 41 31 02 C3 A9. An empty list gives an empty array.
            using (MemoryStream stream = new MemoryStream())
            {
                foreach (string[] record in LookupOfMode.lookupData)
                {
                    // These byte casts are unchecked; the limits of four fields and 255 bytes come
                    // from SetDBLookup's checks.
                    stream.WriteByte((byte)record.Length);
                    foreach (string field in record)
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(field);
                        stream.WriteByte((byte)bytes.Length);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
                return stream.ToArray();
            }
        }

        #endregion
    }
}
