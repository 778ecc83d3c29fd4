/*
 * Tests that a ProgramData exported with GetData and imported with SetData comes back the same for
 * every AppMode, with and without the fourth-field layout. They also check that a malformed file
 * is refused without changing the program and that an out-of-range value cannot be exported.
 * SetDBLookup is checked for how it splits a lookup file into records and what codes it returns.
 * Smaller tests cover the mode names and the selection of barcode symbologies.
 */
using System.IO;
using System.Linq;
using System.Text;
using ValneNex.ApplicationProgram;
using Xunit;

namespace ValneNex.Tests
{
    /// <summary>
    /// The application program as the application windows export it to a file and import it again.
    /// </summary>
    public class ProgramDataTests
    {
        /// <summary>
        /// Fills fields in the section of every mode, so one sample tests whichever section the
        /// mode exports. The message includes a non-ASCII check mark to test text encoding. The
        /// database flag is set only for InventoryWithDB.
        /// </summary>
        private static ProgramData Sample(AppMode mode)
        {
            ProgramData program = new ProgramData { appMode = mode };
            program.appGen.steps[1].isStepEnable = true;
            program.appGen.steps[1].isNextStepEnable = true;
            program.appGen.steps[1].nextStep = 2;
            program.appGen.steps[1].title = "Location";
            program.appGen.steps[2].message = "Scan the item ✓";
            FilterData filter = program.appGen.steps[2].filter;
            filter.isFilterEnable = true;
            filter.isMinLenEnable = true;
            filter.minLen = 4;
            filter.maxLen = 256;
            filter.dataPos = 3;
            filter.dataValue = "AB-1";
            filter.symbol = 0x81;
            filter.isNotMoveToNextStep = true;
            program.masterSlave.masterStart = 2;
            program.masterSlave.compareLength = 8;
            program.pickBin.binSymbol2 = 0x800;
            program.db.isDBDownloaded = true;
            program.inventory.numberOfFields = 3;
            program.inventory.filter.partialStart = 5;
            program.inventory.isDBDownloaded = mode == AppMode.InventoryWithDB;
            return program;
        }

        [Theory]
        [InlineData(AppMode.AppGenerate, false)]
        [InlineData(AppMode.OnetimeMasterSlave, true)]
        [InlineData(AppMode.ContinuousMasterSlave, false)]
        [InlineData(AppMode.PickBin, true)]
        [InlineData(AppMode.DBLookup, false)]
        [InlineData(AppMode.InventoryWithoutDB, true)]
        [InlineData(AppMode.InventoryWithDB, false)]
        public void AnExportedProgramImportsAsTheSameProgram(AppMode mode, bool fourthField)
        {
            // The same fourthField flag must be used for export and import; a file read with the
            // other flag is refused.
            byte[] file = Sample(mode).GetData(fourthField);
            // The windows work an inventory program with its database as InventoryWithoutDB and isDBDownloaded
            AppMode expected = mode == AppMode.InventoryWithDB ? AppMode.InventoryWithoutDB : mode;

            // SetDataEx is checked here only for the mode it reads.
            ProgramData probe = new ProgramData();
            probe.SetDataEx(file, fourthField);
            Assert.Equal(expected, probe.appMode);

            ProgramData imported = new ProgramData();
            imported.SetData(file, fourthField);
            Assert.Equal(expected, imported.appMode);
            Assert.Equal(mode == AppMode.InventoryWithDB, imported.inventory.isDBDownloaded);
            // Exporting the imported program again must give the identical bytes, so no exported
            // field is lost or changed.
            Assert.Equal(file, imported.GetData(fourthField));
        }

        [Fact]
        public void AnImportKeepsTheFieldsOfItsMode()
        {
            ProgramData imported = new ProgramData();
            imported.SetData(Sample(AppMode.AppGenerate).GetData(true), true);
            Assert.True(imported.appGen.steps[1].isNextStepEnable);
            Assert.Equal(2, imported.appGen.steps[1].nextStep);
            Assert.Equal("Location", imported.appGen.steps[1].title);
            Assert.Equal("Scan the item ✓", imported.appGen.steps[2].message);
            FilterData filter = imported.appGen.steps[2].filter;
            Assert.True(filter.isFilterEnable && filter.isMinLenEnable && filter.isNotMoveToNextStep);
            Assert.Equal(new[] { 4, 256, 3 }, new[] { filter.minLen, filter.maxLen, filter.dataPos });
            Assert.Equal("AB-1", filter.dataValue);
            Assert.Equal(0x81u, filter.symbol);

            // A second import into the same object replaces the inventory section with values from
            // the new file.
            imported.SetData(Sample(AppMode.InventoryWithDB).GetData(false), false);
            Assert.Equal(3, imported.inventory.numberOfFields);
            Assert.Equal(5, imported.inventory.filter.partialStart);
        }

        [Fact]
        public void AnUnreadableProgramIsRefusedAndLeavesTheDataAsItWas()
        {
            ProgramData program = Sample(AppMode.PickBin);
            byte[] file = Sample(AppMode.AppGenerate).GetData(false);

            // A file one byte short, one byte long, read with the wrong layout flag, or null must
            // each throw InvalidDataException.
            Assert.Throws<InvalidDataException>(() => program.SetData(file.Take(file.Length - 1).ToArray(), false));
            Assert.Throws<InvalidDataException>(() => program.SetData(file.Concat(new byte[] { 0 }).ToArray(), false));
            Assert.Throws<InvalidDataException>(() => program.SetData(file, true));
            Assert.Throws<InvalidDataException>(() => program.SetData(null, false));
            // All four refusals must leave the mode and the pick-bin symbols as they were.
            Assert.Equal(AppMode.PickBin, program.appMode);
            Assert.Equal(0x800u, program.pickBin.binSymbol2);
        }

        [Fact]
        public void AValueOutOfItsRangeCannotBeExported()
        {
            ProgramData program = Sample(AppMode.OnetimeMasterSlave);
            program.masterSlave.compareLength = 70000;
            // Exporting a compare length of 70000 must throw IndexOutOfRangeException.
            Assert.Throws<System.IndexOutOfRangeException>(() => program.GetData(false));
        }

        [Fact]
        public void UncheckingTheInventoryDatabaseRequiresClearingIt()
        {
            ProgramData program = new ProgramData();
            program.SetData(Sample(AppMode.InventoryWithDB).GetData(false), false);
            program.inventory.isDBDownloaded = false;
            Assert.True(program.inventory.isClearDBRequired);
            // Byte 3 of the export holds the mode, so the program is written out as an inventory
            // without a database.
            Assert.Equal(AppMode.InventoryWithoutDB, (AppMode)program.GetData(false)[3]);
        }

        [Fact]
        public void ALookupFileGoesToTheKDCRecordByRecord()
        {
            ProgramData program = new ProgramData { appMode = AppMode.DBLookup };
            // One record ends in CRLF and is followed by a blank line; the last record ends in LF.
            // The blank line does not count, so there are two records.
            byte[] file = Encoding.UTF8.GetBytes("8801234567893,Milk,1.20\r\n\r\n4006381333931,Pen,0.80,Blue\n");

            Assert.Equal(2, program.SetDBLookup(file, 800));
            Assert.Equal(2, program.db.lookupData.Count);
            // Each record starts with its field count, and each field starts with its length. The
            // first record is 3, then 13 "8801234567893", 4 "Milk", 4 "1.20". The second is 4,
            // then 13, 3 "Pen", 4 "0.80", 4 "Blue".
            byte[] expected = new byte[] { 3, 13 }.Concat(Encoding.UTF8.GetBytes("8801234567893"))
                .Concat(new byte[] { 4 }).Concat(Encoding.UTF8.GetBytes("Milk"))
                .Concat(new byte[] { 4 }).Concat(Encoding.UTF8.GetBytes("1.20"))
                .Concat(new byte[] { 4, 13 }).Concat(Encoding.UTF8.GetBytes("4006381333931"))
                .Concat(new byte[] { 3 }).Concat(Encoding.UTF8.GetBytes("Pen"))
                .Concat(new byte[] { 4 }).Concat(Encoding.UTF8.GetBytes("0.80"))
                .Concat(new byte[] { 4 }).Concat(Encoding.UTF8.GetBytes("Blue")).ToArray();
            Assert.Equal(expected, program.GetDBLookup());

            // The mode selects which lookup list is filled: the inventory list gets the new record
            // and the DB lookup list keeps its two records.
            program.appMode = AppMode.InventoryWithoutDB;
            Assert.Equal(1, program.SetDBLookup(Encoding.UTF8.GetBytes("A1"), 800));
            Assert.Single(program.inventory.lookupData);
            Assert.Equal(2, program.db.lookupData.Count);

            // A file saved with a byte order mark keys its first record without the mark
            Assert.Equal(1, program.SetDBLookup(new byte[] { 0xEF, 0xBB, 0xBF }.Concat(Encoding.UTF8.GetBytes("A1")).ToArray(), 800));
            Assert.Equal("A1", program.inventory.lookupData[0][0]);
        }

        [Fact]
        public void AnOversizedOrMalformedLookupFileIsRefused()
        {
            ProgramData program = new ProgramData { appMode = AppMode.DBLookup };
            // A return of -2 means the file has too many records (three against a limit of two). A
            // return of -3 means a bad record: five fields, an empty key, or a 256-character
            // field. A return of -1 means the file has no records.
            Assert.Equal(-2, program.SetDBLookup(Encoding.UTF8.GetBytes("A\nB\nC"), 2));
            Assert.Equal(-3, program.SetDBLookup(Encoding.UTF8.GetBytes("A,1,2,3,4"), 800));
            Assert.Equal(-3, program.SetDBLookup(Encoding.UTF8.GetBytes(",name"), 800));
            Assert.Equal(-3, program.SetDBLookup(Encoding.UTF8.GetBytes("A," + new string('x', 256)), 800));
            Assert.Equal(-1, program.SetDBLookup(Encoding.UTF8.GetBytes("\r\n"), 800));
            // None of the refused files may add records.
            Assert.Empty(program.db.lookupData);
        }

        [Fact]
        public void AppModesHaveTheirNamesAndInventoryModesAreKnown()
        {
            Assert.Equal("Customized Application", AppMode.AppGenerate.GetName());
            Assert.Equal("Master/Slave", AppMode.ContinuousMasterSlave.GetName());
            Assert.Equal("Inventory W/ DB", AppMode.InventoryWithDB.GetName());
            Assert.True(AppMode.InventoryWithoutDB.IsInventoryMode());
            Assert.False(AppMode.DBLookup.IsInventoryMode());
        }

        [Fact]
        public void SelectingAllSymbologiesLeavesOutHanXinWhereTheEngineLacksIt()
        {
            // The third argument says whether the engine supports HanXin. SelectAll(true) selects
            // it, SelectAll(false) does not. Rebuilding from the same bits with false must clear
            // it.
            Symbol2Data symbols = new Symbol2Data(0, 0, true);
            symbols.SelectAll(false);
            Assert.False(symbols.hanxin);
            symbols.SelectAll(true);
            Assert.True(symbols.hanxin);
            Assert.False(new Symbol2Data(symbols.symbol, symbols.symbol2, false).hanxin);

            Symbol1Data symbols1D = new Symbol1Data(0, 0);
            symbols1D.SelectAll(true);
            // Selecting all 1D symbologies must leave the bit for "Unknown" clear. UnselectAll
            // must clear both words.
            Assert.Equal(0u, symbols1D.symbol & (1u << System.Array.IndexOf(OldValneNex.BarcodeTypeNames, "Unknown")));
            symbols1D.UnselectAll();
            Assert.Equal(0u, symbols1D.symbol | symbols1D.symbol2);
        }
    }
}
