/*
 * Tests that AppData's Store and Load carry settings through a registry key under the current user
 * and the ValneNex.config file, and that each test starts and ends with both removed. Each test
 * fills or plants values, stores them, then loads a fresh AppData through Restart to see what
 * survived. Along the way the tests check how Store turns the data destination into
 * synchronization flags and repairs both sync methods being off. They also check how Load treats
 * bad enum values or a missing key.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Setup;
using ValneNex;
using Xunit;

namespace ValneNex.Tests
{
    /// <summary>
    /// AppData keeps the settings in the registry (Mono emulates it) and the per-KDC settings in ValneNex.config.
    /// </summary>
    public class AppDataTests : IDisposable
    {
        /// <summary>
        /// AnOutOfRangeEnumReadsBackAsItsDefault opens this key directly to plant raw values that
        /// Load then reads, and Dispose deletes it to reset state.
        /// </summary>
        private const string RegistryPath = "Software\\ELNOTRA\\ValneNex Plus\\Settings";
        private const string ConfigFile = "C:\\ELNOTRA\\ValneNex Plus\\ValneNex.config";

        /// <summary>
        /// xUnit builds a new instance for every test, so clearing here gives each test no registry
        /// key and no config file, even after an earlier run stopped before Dispose.
        /// </summary>
        public AppDataTests()
        {
            Dispose();
        }

        public void Dispose()
        {
            // The false argument makes a missing key no error, so this works on a clean machine
            // and when Dispose runs right after the constructor already cleared everything.
            Registry.CurrentUser.DeleteSubKeyTree(RegistryPath, false);
            File.Delete(ConfigFile);
        }

        /// <summary>
        /// Stands for a program restart: a new AppData sees only what Store persisted, and a Load
        /// returning false fails the calling test here.
        /// </summary>
        private static AppData Restart()
        {
            AppData appData = new AppData();
            Assert.True(appData.Load());
            return appData;
        }

        [Fact]
        public void SettingsSurviveARestart()
        {
            AppData appData = new AppData();
            appData.ktSettings.applicationSettings.attachQty = true;
            appData.ktSettings.applicationSettings.appendDataToFile = false;
            appData.ktSettings.synchronizationSettings.burstModeSync = true;
            appData.ktSettings.synchronizationSettings.autoSyncWhenConnected = false;
            appData.ktSettings.barcodeDelay = 120u;
            appData.ktSettings.prefix = "<";
            appData.ktSettings.suffix = ">";
            appData.ktSettings.orderOfData = DataOrder.Timestamp_Type_Data;
            appData.ktSettings.recordDelimiter = RecordDelimiter.Tab;
            appData.ktSettings.operationType = OperationType.Multiple;
            appData.appSynchronizeFieldSettings.isThirdFieldSync = true;
            appData.connectedDeviceLatest.comPort = "COM7";
            // One per-KDC entry, which the class summary places in ValneNex.config rather than the
            // registry, checks that the list and each entry's own ktSettings come back.
            KDCSettings kdc = new KDCSettings { nameAndNumber = "KDC200 K1234567" };
            kdc.ktSettings.prefix = "kdc";
            kdc.ktSettings.dataDelimiter = DataDelimiter.Semicolon;
            appData.kdcSettingsList.Add(kdc);
            Assert.True(appData.Store());

            AppData loaded = Restart();
            Assert.True(loaded.ktSettings.applicationSettings.attachQty);
            Assert.False(loaded.ktSettings.applicationSettings.appendDataToFile);
            Assert.True(loaded.ktSettings.synchronizationSettings.burstModeSync);
            Assert.False(loaded.ktSettings.synchronizationSettings.autoSyncWhenConnected);
            Assert.Equal(120u, loaded.ktSettings.barcodeDelay);
            Assert.Equal("<", loaded.ktSettings.prefix);
            Assert.Equal(">", loaded.ktSettings.suffix);
            Assert.Equal(DataOrder.Timestamp_Type_Data, loaded.ktSettings.orderOfData);
            Assert.Equal(RecordDelimiter.Tab, loaded.ktSettings.recordDelimiter);
            Assert.Equal(OperationType.Multiple, loaded.ktSettings.operationType);
            Assert.True(loaded.appSynchronizeFieldSettings.isThirdFieldSync);
            // isFirstFieldSync was never set, so this checks that an untouched flag loads as false
            // next to a set one.
            Assert.False(loaded.appSynchronizeFieldSettings.isFirstFieldSync);
            Assert.Equal("COM7", loaded.connectedDeviceLatest.comPort);
            KDCSettings loadedKdc = Assert.Single(loaded.kdcSettingsList);
            Assert.Equal("KDC200 K1234567", loadedKdc.nameAndNumber);
            Assert.Equal("kdc", loadedKdc.ktSettings.prefix);
            Assert.Equal(DataDelimiter.Semicolon, loadedKdc.ktSettings.dataDelimiter);
        }

        [Fact]
        public void DataDestinationTravelsAsTheSynchronizationFlags()
        {
            // Store is expected to write dataDestination as synchronization flags: Excel sets
            // excel and clears defaultLocation, and Restart checks that Load turns the flags back
            // into the enum.
            AppData appData = new AppData();
            appData.ktSettings.dataDestination = DataDestination.Excel;
            Assert.True(appData.Store());
            Assert.True(appData.ktSettings.synchronizationSettings.excel);
            Assert.False(appData.ktSettings.synchronizationSettings.defaultLocation);
            Assert.Equal(DataDestination.Excel, Restart().ktSettings.dataDestination);

            // The same object is stored again, so this Store must replace the Excel flags with
            // sendToApplication for the reload to give Internal.
            appData.ktSettings.dataDestination = DataDestination.Internal;
            Assert.True(appData.Store());
            Assert.True(appData.ktSettings.synchronizationSettings.sendToApplication);
            Assert.Equal(DataDestination.Internal, Restart().ktSettings.dataDestination);
        }

        [Fact]
        public void StoreTurnsBothSyncMethodsBackOnWhenBothAreOff()
        {
            // With both sync methods off, Store switches both back on before writing, so the
            // reloaded object has both true.
            AppData appData = new AppData();
            appData.ktSettings.applicationSettings.syncNormalData = false;
            appData.ktSettings.applicationSettings.syncApplicationData = false;
            Assert.True(appData.Store());

            AppData loaded = Restart();
            Assert.True(loaded.ktSettings.applicationSettings.syncNormalData);
            Assert.True(loaded.ktSettings.applicationSettings.syncApplicationData);
        }

        [Fact]
        public void AnOutOfRangeEnumReadsBackAsItsDefault()
        {
            // A first Store creates the key, so the values below land in a key Load will find.
            Assert.True(new AppData().Store());
            RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryPath, true);
            // Each value is written as a 4-byte binary with the number in the first byte, and Load
            // is expected to map each one to the member asserted below.
            key.SetValue("Location of Quantity", new byte[] { 2, 0, 0, 0 });
            key.SetValue("Data Delimiter", new byte[] { 5, 0, 0, 0 });
            key.SetValue("Operation Type", new byte[] { 2, 0, 0, 0 });
            key.Close();

            AppData loaded = Restart();
            Assert.Equal(AttachQuantityLocation.End_Of_Field, loaded.ktSettings.locationOfQuantity);
            Assert.Equal(DataDelimiter.Tab, loaded.ktSettings.dataDelimiter);
            Assert.Equal(OperationType.Single, loaded.ktSettings.operationType);
        }

        [Fact]
        public void LoadFailsWithoutTheRegistryKey()
        {
            // The constructor has just deleted the key, so Load has nothing to read and returns
            // false.
            Assert.False(new AppData().Load());
        }
    }
}
