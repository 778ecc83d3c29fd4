using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Management;
using System.Windows;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;

namespace Setup
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        [DllImport("Shell32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, int nShowCmd);
        [DllImport("Shell32.dll")]
        public static extern int ShellExecuteA(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirecotry, int nShowCmd);

        private void StopKTProcess(string procName)
        {
            bool procFound = false;
            _procName = procName;

            foreach (Process proc in Process.GetProcesses())
            {
                if (proc.ProcessName.Contains(procName) && !proc.ProcessName.Contains(procName + "SMI"))
                {
                    _ktProcRunning = true;
                    procFound = true;
                    _exitEventHandled = false;
                    proc.EnableRaisingEvents = true;
                    proc.Exited += new EventHandler(KTProcess_Exited);
                    proc.Kill();

                    {
                        int timer = 0;
                        while (!_exitEventHandled)
                        {
                            Thread.Sleep(100);
                            timer = timer + 100;
                            if (timer > 60000)
                            {
                                // timeout for 60 seconds
                                break;
                            }
                        }
                    }

                    proc.Exited -= new EventHandler(KTProcess_Exited);
                    proc.Dispose();
                }
            }
            if (true == procFound)
            {
                if (true == _exitEventHandled)
                {
                    WriteToLog("\"" + procName + "\" stopped");
                }
                else
                {
                    WriteToLog("Failed to stop \"" + procName + "\"");
                }
            }
            else
            {
                WriteToLog("\"" + procName + "\" is not running, it might have been stopped already");
            }
        }
        private void KTProcess_Exited(object sender, EventArgs e)
        {
            _exitEventHandled = true;
            WriteToLog("\"" + _procName + "\" prcoess exited");
        }
        private void StartKTProcess(string fileName, string directory)
        {
            bool procStarted = false;

            using (Process proc = new Process())
            {
                ProcessStartInfo info = new ProcessStartInfo();
                info.WindowStyle = ProcessWindowStyle.Hidden;
                info.FileName = fileName;
                info.WorkingDirectory = directory;
                proc.StartInfo = info;
                int retryCount = 3;
                while (retryCount > 0)
                {
                    try
                    {
                        if (proc.Start())
                        {
                            foreach (Process p in Process.GetProcesses())
                            {
                                if (p.ProcessName.Contains("KTBLEPort"))
                                {
                                    procStarted = true;
                                    break;
                                }
                            }

                            if (true == procStarted)
                            {
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WriteToLog("[StartKTProcess] " + ex.Message);
                    }

                    retryCount = retryCount - 1;
                    Thread.Sleep(10 * 1000);
                }
            }

            if (true == procStarted)
            {
                WriteToLog(fileName + " started");
            }
            else
            {
                WriteToLog("Failed to start " + fileName);
            }
        }
        private string GetUninstallString(string productName)
        {
            string uninstallString = string.Empty;
            try
            {
                string uninstallKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
                string uninstallWOW6432NodeKeyPath = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
                try
                {
                    {
                        using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(uninstallKeyPath))
                        if (null != key)
                        {
                            String[] subKeyNames = key.GetSubKeyNames();
                            foreach (String k in subKeyNames)
                            {
                                if (!string.IsNullOrEmpty(k))
                                {
                                    using (RegistryKey kItem = key.OpenSubKey(k))
                                    if (null != kItem)
                                    {
                                        string displayName = Convert.ToString(kItem.GetValue("DisplayName"));
                                        if (string.Equals(displayName, productName, StringComparison.CurrentCultureIgnoreCase))
                                        {
                                            uninstallString = Convert.ToString(kItem.GetValue("UninstallString"));
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                { }
                if (string.IsNullOrEmpty(uninstallString))
                {
                    using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(uninstallWOW6432NodeKeyPath))
                    if (null != key)
                    {
                        String[] subKeyNames = key.GetSubKeyNames();
                        foreach (String k in subKeyNames)
                        {
                            if (!string.IsNullOrEmpty(k))
                            {
                                using (RegistryKey kItem = key.OpenSubKey(k))
                                if (null != kItem)
                                {
                                    string displayName = Convert.ToString(kItem.GetValue("DisplayName"));
                                    if (string.Equals(displayName, productName, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        uninstallString = Convert.ToString(kItem.GetValue("UninstallString"));
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                if (string.IsNullOrEmpty(uninstallString))
                {
                    WriteToLog("\"" + productName + "\" has not been installed!");
                }
                else
                {
                    uninstallString = uninstallString.Replace("/I", "/X");
                    uninstallString += " /quiet /qn";
                }
            }
            catch (Exception ex)
            {
                WriteToLog("GetUninstallString: " + ex.Message);
            }
            return uninstallString;
        }
        private void Uninstall(string arg)
        {
            try
            {
                _exitEventHandled = false;
                using (Process proc = new Process())
                {
                    ProcessStartInfo info = new ProcessStartInfo();
                    info.WindowStyle = ProcessWindowStyle.Hidden;
                    info.FileName = "cmd.exe";
                    info.Arguments = "/C " + arg;
                    proc.StartInfo = info;
                    proc.EnableRaisingEvents = true;
                    proc.Exited += new EventHandler(Uninstall_Proc_Exited);
                    proc.Start();

                    int timer = 0;
                    while (!_exitEventHandled)
                    {
                        Thread.Sleep(100);
                        timer = timer + 100;
                        if (timer > 60000)
                        {
                            // timeout for 60 seconds
                            break;
                        }
                    }
                    proc.Exited -= new EventHandler(Uninstall_Proc_Exited);
                }
                if (true == _exitEventHandled)
                {
                    WriteToLog("Uninstallation completed");
                }
                else
                {
                    WriteToLog("Uninstallation may not be completed, Timeout (60sec) occurred");
                }
            }
            catch
            { }
        }
        private void Uninstall_Proc_Exited(object sender, EventArgs e)
        {
            _exitEventHandled = true;
        }
        private void Install(string fileName)
        {
            string exePath = string.Empty;
            string arg = string.Empty;
            try
            {
                // CopyEmbeddedFile extracted the installers to the working directory
                exePath = Directory.GetCurrentDirectory();
                arg = "\"" + exePath + "\\" + fileName + "\"";
                _exitEventHandled = false;
                using (Process proc = new Process())
                {
                    ProcessStartInfo info = new ProcessStartInfo();
                    info.WindowStyle = ProcessWindowStyle.Hidden;
                    info.FileName = "cmd.exe";
                    info.Arguments = "/C msiexec /i " + arg + " /quiet /norestart";
                    proc.StartInfo = info;
                    proc.EnableRaisingEvents = true;
                    proc.Exited += new EventHandler(Install_Proc_Exited);
                    proc.Start();

                    int timer = 0;
                    while (!_exitEventHandled)
                    {
                        Thread.Sleep(100);
                        timer = timer + 100;
                        if (timer > 60000)
                        {
                            // timeout for 60 seconds
                            break;
                        }
                    }
                    proc.Exited -= new EventHandler(Install_Proc_Exited);
                }

                if (true == _exitEventHandled)
                {
                    WriteToLog("Installation completed");
                }
                else
                {
                    WriteToLog("Installation may not be completed, Timeout (60sec) occurred");
                }
            }
            catch
            { }
        }
        private void Install_Proc_Exited(object sender, EventArgs e)
        {
            _exitEventHandled = true;
            WriteToLog("\"Install\" prcoess exited");
        }
        private void DeleteKTBLEPortSMILogFile()
        {
            try
            {
                string logFileName = @"C:\ElnoTra\KTBLEServer\KTBLEServerSMILog.txt";
                if (true == File.Exists(logFileName))
                {
                    File.Delete(logFileName);
                }
                logFileName = @"C:\ElnoTra\KTBLEPort\KTBLEPortSMILog.txt";
                if (true == File.Exists(logFileName))
                {
                    File.Delete(logFileName);
                    WriteToLog("KTBLEPortSMI log file deleted");
                }
            }
            catch (Exception ex)
            {
                WriteToLog("[DeleteKTBLEPortSMILogFile] " + ex.Message);
            }
        }
        private void WriteToLog(string message)
        {
#if DEBUG
			try
			{
				Debug.WriteLine("[Setup] " + message);
			}
			catch
			{ }
#endif
        }
        private void RemoveUnwantedFiles()
        {
            try
            {
                string ktShortcut;
                ktShortcut = @"C:\Users\Public\Desktop\KTBLEPort.lnk";
                if (File.Exists(ktShortcut))
                {
                    File.Delete(ktShortcut);
                }
            }
            catch
            {

            }
        }

        #region Data
        private const string NAMESPACE = "Setup.Files";
        private const string VALNENEX_REGISTRY_PATH = @"Software\ELNOTRA\ValneNex Plus\Settings";
        private const string DefaultFilePath = @"C:\myData\ValneNex Plus\sn_timestamp.txt";
        private KTSettings _ktSettings;
        private WindowMode _windowMode;
        private UserChoice _userChoice;
        private string _procName = string.Empty;
        private readonly string VALNENEX_ROOT_FOLDER;
        private readonly string VALNENEX_INSTALLER_FILE = "ValneNexInstaller.msi";
        private readonly string KTBLEPORT_INSTALLER_FILE = "KTBLEPortInstaller.msi";
        private readonly string KDC_DRIVER_INF_FOLDER;
        #endregion
        #region Heading Data
        private readonly string HOME_HEADING = "Welcome to the ValneNex Plus Setup Wizard";
        private readonly string LICENSE_HEADING = "License Agreement";
        #endregion
        #region Information Data
        private readonly string HOME_INFO = "Select whether you want to install or uninstall ValneNex Plus.";
        private readonly string LICENSE_INFO = "Please take a moment to read the license agreement now. If you accept the terms below, click \"I Agree\", then \"Next\". Otherwise click \"Cancel\".";
        #endregion

        public MainWindow()
        {
            if (Environment.Is64BitOperatingSystem)
            { 
                VALNENEX_ROOT_FOLDER = @"C:\Program Files (x86)\ELNOTRA";
                KDC_DRIVER_INF_FOLDER = @"C:\Program Files (x86)\ELNOTRA\ValneNex Plus\INF";
            }
            else
            {
                VALNENEX_ROOT_FOLDER = @"C:\Program Files\ELNOTRA";
                KDC_DRIVER_INF_FOLDER = @"C:\Program Files\ELNOTRA\ValneNex Plus\INF";
            }
            
            InitializeComponent();
            this.Loaded += MainWindow_Loaded;
            this.Closing += MainWindow_Closing;
        }
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                InitApp();
                InitKTSettings();
            }
            catch (Exception)
            {

            }
        }
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (true == File.Exists(VALNENEX_INSTALLER_FILE))
                {
                    File.Delete(VALNENEX_INSTALLER_FILE);
                }
                if (true == File.Exists(KTBLEPORT_INSTALLER_FILE))
                {
                    File.Delete(KTBLEPORT_INSTALLER_FILE);
                }
            }
            catch (Exception)
            { }
        }
        private void InitApp()
        {
            _txtInfoHome.Text = HOME_INFO;
            _radioBtnInstall.Content = "Install ValneNex Plus";
            _radioBtnInstall.IsChecked = true;
            _radioBtnUninstall.Content = "Uninstall ValneNex Plus";

            _txtInfoLicense.Text = LICENSE_INFO;
            _radioBtnNoAgree.IsChecked = true;
            _radioBtnNoAgree.Content = "I Do Not Agree";
            _radioBtnAgree.Content = "I Agree";

            _windowMode = WindowMode.Home;
            _userChoice = UserChoice.Install;
            _ktSettings = new KTSettings();

            _btnCancel.Content = "Cancel";
            _btnBack.Content = "< Back";
            _btnNext.Content = "Next >";
            ProcessWindowMode();
            CopyEmbeddedFile(VALNENEX_INSTALLER_FILE);
            CopyEmbeddedFile(KTBLEPORT_INSTALLER_FILE);

            string[] resourceNames = this.GetType().Assembly.GetManifestResourceNames();
            foreach (string resName in resourceNames)
            {
                if (resName.Equals(NAMESPACE + ".license.txt"))
                {
                    using (Stream stream = this.GetType().Assembly.GetManifestResourceStream(resName))
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            _txtLicense.Text = reader.ReadToEnd();
                            break;
                        }
                    }
                }
            }
        }
        private void InitKTSettings()
        {
            _ktSettings.applicationSettings.appendDataToFile = true;
            _ktSettings.applicationSettings.attachMasterSlaveFlag = false;
            _ktSettings.applicationSettings.attachQty = false;
            _ktSettings.applicationSettings.attachZeroQty = false;
            _ktSettings.applicationSettings.combineStepData = false;
            _ktSettings.applicationSettings.doNotSendCR = false;
            _ktSettings.applicationSettings.inventSyncField_1 = false;
            _ktSettings.applicationSettings.inventSyncField_2 = false;
            _ktSettings.applicationSettings.inventSyncField_3 = false;
            _ktSettings.applicationSettings.inventSyncField_4 = false;
            _ktSettings.applicationSettings.inventSyncQuantity = false;
            _ktSettings.applicationSettings.separateDateTime = false;
            _ktSettings.applicationSettings.syncApplicationData = false;
            _ktSettings.applicationSettings.syncNonCompliantData = false;
            _ktSettings.applicationSettings.syncNormalData = true;
            _ktSettings.applicationSettings.syncZeroQty = false;
            _ktSettings.synchronizationSettings.activeWindow = false;
            _ktSettings.synchronizationSettings.attachSerialNo = false;
            _ktSettings.synchronizationSettings.attachTimestamp = true;
            _ktSettings.synchronizationSettings.attachType = true;
            _ktSettings.synchronizationSettings.autoConnect = false;
            _ktSettings.synchronizationSettings.autoSyncWhenConnected = true;
            _ktSettings.synchronizationSettings.beepWhileSync = false;
            _ktSettings.synchronizationSettings.burstModeSync = false;
            _ktSettings.synchronizationSettings.confirmConnection = false;
            _ktSettings.synchronizationSettings.confirmSync = false;
            _ktSettings.synchronizationSettings.defaultLocation = true;
            _ktSettings.synchronizationSettings.eraseDataFile = false;
            _ktSettings.synchronizationSettings.excel = false;
            _ktSettings.synchronizationSettings.keepBTConnection = false;
            _ktSettings.synchronizationSettings.lastConnect = false;
            _ktSettings.synchronizationSettings.minimizeOnStart = false;
            _ktSettings.synchronizationSettings.filenamewithserial = false;
            _ktSettings.synchronizationSettings.notepad = false;
            _ktSettings.synchronizationSettings.openConnect = false;
            _ktSettings.synchronizationSettings.saveToFile = false;
            _ktSettings.synchronizationSettings.sendDataOnlyNewData = false;
            _ktSettings.synchronizationSettings.sendToApplication = false;
            _ktSettings.synchronizationSettings.specifyLocation = false;
            _ktSettings.synchronizationSettings.syncSystemTime = false;
            _ktSettings.synchronizationSettings.userDefinedApp = false;
            _ktSettings.synchronizationSettings.useSelectedPort = false;
            _ktSettings.synchronizationSettings.wedgeKeepData = false;
            _ktSettings.synchronizationSettings.wedgeKeepDataIfNotSent = false;
            _ktSettings.synchronizationSettings.wedgeKeepDataIfSent = false;
            _ktSettings.synchronizationSettings.wedgeMode = false;
            _ktSettings.synchronizationSettings.wedgeWithCopyPaste = false;
            _ktSettings.barcodeDelay = 50;
            _ktSettings.barcodeTerminator = 0;
            _ktSettings.characterDelay = 1;
            _ktSettings.connectedComPort = 0;
            _ktSettings.dataDelimiter = DataDelimiter.Tab;
            _ktSettings.defaultDirectory = string.Empty;
            _ktSettings.enableWedgeMode = 0;// Wedge Mode = OFF
            _ktSettings.fieldDelay = 50;
            _ktSettings.foundedComPorts = string.Empty;
            _ktSettings.hhd1DSymbologySelection = 0;
            _ktSettings.hhd1stSymbologyOptions = 0;
            _ktSettings.hhd2DSymbologySelection = 0;
            _ktSettings.hhd2ndSymbologyOptions = 0;
            _ktSettings.initialDelay = 2;
            _ktSettings.isRunning = 0;
            _ktSettings.keepDataInKDC = 0;
            _ktSettings.elnotra = string.Empty;
            _ktSettings.lastConnectedPort = 0;
            _ktSettings.locationOfQuantity = AttachQuantityLocation.End_Of_Field;
            _ktSettings.locationOfSerialNo = SerialNumberLocation.End_Of_Record;
            _ktSettings.minimumBarcodeLength = 0;
            _ktSettings.orderOfData = DataOrder.Data_Timestamp_Type;
            _ktSettings.prefix = string.Empty;
            _ktSettings.readingTimeout = 0;
            _ktSettings.recordDelimiter = RecordDelimiter.CRandLF;
            _ktSettings.securityLevel = 0;
            _ktSettings.selectedPort = 0;
            _ktSettings.specifiedFile = DefaultFilePath;
            _ktSettings.suffix = string.Empty;
            _ktSettings.symbologyOptions = 0;
            _ktSettings.symbologySelection = 0;
            _ktSettings.userDefineAppTitle = string.Empty;
            _ktSettings.userDefineApplication = string.Empty;
            _ktSettings.operationType = OperationType.Single;
            _ktSettings.operationMode = OperationMode.Automatic;
            _ktSettings.selectionMode = SelectionMode.All;
            _ktSettings.socialDistanceBeep = 0; //Off
            _ktSettings.dataDestination = DataDestination.File; // You should not change this value.
        }
        private uint GetUInt32Value(byte[] data)
        {
            uint value = 0;

            if (data != null && data.Length > 0)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    value |= ((uint)data[i]) << (i * 8);
                }
            }

            return value;
        }
        private byte[] GetByteArray(uint data)
        {
            byte[] byteArray = new byte[4]; // uint : 32bit (4byte)
            for (int i = 0; i < byteArray.Length; i++)
            {
                byteArray[i] = (byte)((data >> (i * 8)) & 0xFF);
            }
            return byteArray;
        }
        private bool ReadRegistry()
        {
            RegistryKey key = null;
            try
            {
                key = Registry.CurrentUser.OpenSubKey(VALNENEX_REGISTRY_PATH);
                if (null == key)
                {
                    return false;
                }

                byte[] data;
                uint value;

                //------------------------------------------------
                // ValneNex Plus Application Settings
                //------------------------------------------------
                data = Registry.GetValue(key.Name, "Application Settings", null)as byte[];
                uint applicationSettings = GetUInt32Value(data);
                _ktSettings.applicationSettings.attachQty = (applicationSettings & (uint)KTApplicationSettingsMasking.ATTACH_QTY_MASKING) != 0;
                _ktSettings.applicationSettings.syncNonCompliantData = (applicationSettings & (uint)KTApplicationSettingsMasking.SYNC_NON_COMPLIANT_DATA_MASKING) != 0;
                _ktSettings.applicationSettings.combineStepData = (applicationSettings & (uint)KTApplicationSettingsMasking.COMBINE_STEP_DATA_MASKING) != 0;
                _ktSettings.applicationSettings.syncNormalData = !((applicationSettings & (uint)KTApplicationSettingsMasking.SYNC_NORMAL_DATA_MASKING) != 0);
                _ktSettings.applicationSettings.syncApplicationData = !((applicationSettings & (uint)KTApplicationSettingsMasking.SYNC_APPLICATION_DATA_MASKING) != 0);
                _ktSettings.applicationSettings.attachZeroQty = (applicationSettings & (uint)KTApplicationSettingsMasking.ATTACH_ZERO_QTY_MASKING) != 0;
                _ktSettings.applicationSettings.syncZeroQty = (applicationSettings & (uint)KTApplicationSettingsMasking.SYNC_ZERO_QTY_MASKING) != 0;
                _ktSettings.applicationSettings.appendDataToFile = (applicationSettings & (uint)KTApplicationSettingsMasking.APPEND_DATA_TO_FILE_MASKING) != 0;
                _ktSettings.applicationSettings.separateDateTime = (applicationSettings & (uint)KTApplicationSettingsMasking.SEPARATE_DATA_TIME_MASKING) != 0;
                _ktSettings.applicationSettings.inventSyncField_1 = (applicationSettings & (uint)KTApplicationSettingsMasking.INVENTORY_SYNC_FIELD_1_MASKING) != 0;
                _ktSettings.applicationSettings.inventSyncField_2 = (applicationSettings & (uint)KTApplicationSettingsMasking.INVENTORY_SYNC_FIELD_2_MASKING) != 0;
                _ktSettings.applicationSettings.inventSyncField_3 = (applicationSettings & (uint)KTApplicationSettingsMasking.INVENTORY_SYNC_FIELD_3_MASKING) != 0;
                _ktSettings.applicationSettings.inventSyncField_4 = (applicationSettings & (uint)KTApplicationSettingsMasking.INVENTORY_SYNC_FIELD_4_MASKING) != 0;
                _ktSettings.applicationSettings.inventSyncQuantity = (applicationSettings & (uint)KTApplicationSettingsMasking.INVENTORY_SYNC_QTY_MASKING) != 0;
                _ktSettings.applicationSettings.doNotSendCR = (applicationSettings & (uint)KTApplicationSettingsMasking.DO_NOT_SEND_CR_MASKING) != 0;
                _ktSettings.applicationSettings.attachMasterSlaveFlag = (applicationSettings & (uint)KTApplicationSettingsMasking.ATTACH_MASTER_SLAVE_FLAG_MASKING) != 0;
                _ktSettings.applicationSettings.wedgeWithCopyPaste = (applicationSettings & (uint)KTApplicationSettingsMasking.WEDGE_WITH_COPY_PASTE_MASKING) != 0;

                //------------------------------------------------
                data = Registry.GetValue(key.Name, "Barcode Delay", null )as byte[];
                value = GetUInt32Value(data);
                _ktSettings.barcodeDelay = value;

                //------------------------------------------------
                data = Registry.GetValue(key.Name, "Barcode Terminator", null) as byte[];
                value = GetUInt32Value(data);
                _ktSettings.barcodeTerminator = value;

                //------------------------------------------------
                data = Registry.GetValue(key.Name, "Character Delay", null) as byte[];
                value = GetUInt32Value(data);
                _ktSettings.characterDelay = value;

                //------------------------------------------------
                data = Registry.GetValue(key.Name, "Connected COM Port", null) as byte[];
                value = GetUInt32Value(data);
                _ktSettings.connectedComPort = value;

                //------------------------------------------------
                data = Registry.GetValue(key.Name, "Data Delimiter", null) as byte[];
                value = GetUInt32Value(data);
                if (value > (uint)DataDelimiter.Pipe)
                {
                    value = (uint)DataDelimiter.Tab; // DEFAULT_DATA_DELIMITER
                }
                _ktSettings.dataDelimiter = (DataDelimiter)value;

                _ktSettings.defaultDirectory = Registry.GetValue(key.Name, "DefaultDirectory", string.Empty) as string;

                //------------------------------------------------
                data = Registry.GetValue(key.Name, "Enable Wedge Mode", null) as byte[];
                value = GetUInt32Value(data);
                _ktSettings.enableWedgeMode = value;


                //------------------------------------------------
                data = Registry.GetValue(key.Name, "Field Delay", null) as byte[];
                value = GetUInt32Value(data);
                _ktSettings.fieldDelay = value;

                _ktSettings.foundedComPorts = Registry.GetValue(key.Name, "Founded COM Ports", string.Empty) as string;


                //------------------------------------------------
                data = Registry.GetValue(key.Name, "HHP 1D SymbologySelection", null) as byte[];
                value = GetUInt32Value(data);
                _ktSettings.hhd1DSymbologySelection = value;


                data = Registry.GetValue(key.Name, "HHP 1st SymbologyOptions", null) as byte[];
                value = GetUInt32Value(data);
                _ktSettings.hhd1stSymbologyOptions = value;


                //------------------------------------------------
                data = Registry.GetValue(key.Name, "HHP 2D SymbologySelection", null) as byte[];
                value = GetUInt32Value(data);
                _ktSettings.hhd2DSymbologySelection = value;


                //------------------------------------------------
                data = Registry.GetValue(key.Name, "HHP 2nd SymbologyOptions", null) as byte[];
                value = GetUInt32Value(data);
                _ktSettings.hhd2ndSymbologyOptions = value;


                //------------------------------------------------
                data = Registry.GetValue(key.Name, "Initial Delay", null) as byte[];
                value = GetUInt32Value(data);
                _ktSettings.initialDelay = value;

                //------------------------------------------------
                data = Registry.GetValue(key.Name, "IsRunning", null) as byte[];
                value = GetUInt32Value(data);
                _ktSettings.isRunning = value;


                //------------------------------------------------
                data = Registry.GetValue(key.Name, "Keep data in KDC", null) as byte[];
                value = GetUInt32Value(data);
                _ktSettings.keepDataInKDC = value;

                _ktSettings.elnotra = Registry.GetValue(key.Name, "ElnoTra", string.Empty) as string;

                //------------------------------------------------
                data = Registry.GetValue(key.Name, "Last connected port", null) as byte[];
                value = GetUInt32Value(data);
                _ktSettings.lastConnectedPort = value;


                //------------------------------------------------
                data = Registry.GetValue(key.Name, "Location of Quantity", null) as byte[];
                value = GetUInt32Value(data);
                if (value > (uint)AttachQuantityLocation.Start_Of_Field)
                {
                    value = (uint)AttachQuantityLocation.End_Of_Field; // DEFAULT_LOCATION_OF_QUANTITY
                }
                _ktSettings.locationOfQuantity = (AttachQuantityLocation)value;


                //------------------------------------------------
                data = Registry.GetValue(key.Name, "Location of Serial No", null) as byte[];
                value = GetUInt32Value(data);
                if (value > (uint)SerialNumberLocation.Start_Of_Record)
                {
                    value = (uint)SerialNumberLocation.End_Of_Record; // DEFAULT_LOCATION_OF_SERIAL_NO
                }
                _ktSettings.locationOfSerialNo = (SerialNumberLocation)value;

                //------------------------------------------------
                data = Registry.GetValue(key.Name, "Minimum BarCode Length", null) as byte[];
                value = GetUInt32Value(data);
                _ktSettings.minimumBarcodeLength = value;


                //------------------------------------------------
                data = Registry.GetValue(key.Name, "Order of Data", null) as byte[];
                value = GetUInt32Value(data);
                if (value > (uint)DataOrder.Timestamp_Type_Data)
                {
                    value = (uint)DataOrder.Data_Timestamp_Type; // DEFAULT_DATA_ORDER
                }
                _ktSettings.orderOfData = (DataOrder)value;

                _ktSettings.prefix = Registry.GetValue(key.Name, "PreFix", string.Empty) as string;

                //------------------------------------------------
                data = Registry.GetValue(key.Name, "Reading Timeout", null) as byte[];
                value = GetUInt32Value(data);
                _ktSettings.readingTimeout = value;


                //------------------------------------------------
                data = Registry.GetValue(key.Name, "Record Delimiter", null) as byte[];
                value = GetUInt32Value(data);
                if (value > (uint)RecordDelimiter.CRandLF)
                {
                    value = (uint)RecordDelimiter.CRandLF; // DEFAULT_RECORD_DELIMITER
                }
                _ktSettings.recordDelimiter = (RecordDelimiter)value;

                //------------------------------------------------
                data = Registry.GetValue(key.Name, "Security Level", null) as byte[];
                value = GetUInt32Value(data);
                _ktSettings.securityLevel = value;

                //------------------------------------------------
                data = Registry.GetValue(key.Name, "SelectedPort", null) as byte[];
                value = GetUInt32Value(data);
                _ktSettings.selectedPort = value;

                _ktSettings.specifiedFile = Registry.GetValue(key.Name, "Specified File", string.Empty) as string;

                _ktSettings.suffix = Registry.GetValue(key.Name, "Suffix", string.Empty) as string;

                //------------------------------------------------
                data = Registry.GetValue(key.Name, "SymbologyOptions", null) as byte[];
                value = GetUInt32Value(data);
                _ktSettings.symbologyOptions = value;


                //------------------------------------------------
                data = Registry.GetValue(key.Name, "SymbologySelection", null) as byte[];
                value = GetUInt32Value(data);
                _ktSettings.symbologySelection = value;


                //------------------------------------------------
                data = Registry.GetValue(key.Name, "Synchronization Settings", null) as byte[];
                value = GetUInt32Value(data);

                _ktSettings.synchronizationSettings = new KTSynchronizationSettings();
                _ktSettings.synchronizationSettings.useSelectedPort = (value & (uint)KTSynchronizationSettingsMasking.USE_SELECTED_PORT_MASKING) != 0;
                _ktSettings.synchronizationSettings.autoConnect = (value & (uint)KTSynchronizationSettingsMasking.AUTO_CONNECT_MASKING) != 0;
                _ktSettings.synchronizationSettings.openConnect = (value & (uint)KTSynchronizationSettingsMasking.OPEN_CONNECT_MASKING) != 0;
                _ktSettings.synchronizationSettings.saveToFile = (value & (uint)KTSynchronizationSettingsMasking.SAVE_TO_FILE_MASKING) != 0;
                _ktSettings.synchronizationSettings.defaultLocation = (value & (uint)KTSynchronizationSettingsMasking.DEFAULT_LOCATION_MASKING) != 0;
                _ktSettings.synchronizationSettings.specifyLocation = (value & (uint)KTSynchronizationSettingsMasking.SPECIFY_LOCATION_MASKING) != 0;
                _ktSettings.synchronizationSettings.attachType = (value & (uint)KTSynchronizationSettingsMasking.ATTACH_TYPE_MASKING) != 0;
                _ktSettings.synchronizationSettings.attachTimestamp = (value & (uint)KTSynchronizationSettingsMasking.ATTACH_TIME_STAMP_MASKING) != 0;
                _ktSettings.synchronizationSettings.eraseDataFile = (value & (uint)KTSynchronizationSettingsMasking.ERASE_DATA_FILE_MASKING) != 0;
                _ktSettings.synchronizationSettings.sendToApplication = (value & (uint)KTSynchronizationSettingsMasking.SEND_TO_APPLICATION_MASKING) != 0;
                _ktSettings.synchronizationSettings.activeWindow = (value & (uint)KTSynchronizationSettingsMasking.ACTIVE_WINDOW_MASKING) != 0;
                _ktSettings.synchronizationSettings.notepad = (value & (uint)KTSynchronizationSettingsMasking.NOTEPAD_MASKING) != 0;
                _ktSettings.synchronizationSettings.excel = (value & (uint)KTSynchronizationSettingsMasking.EXCEL_MASKING) != 0;
                _ktSettings.synchronizationSettings.userDefinedApp = (value & (uint)KTSynchronizationSettingsMasking.USER_DEFINED_APP_MASKING) != 0;
                _ktSettings.synchronizationSettings.sendDataOnlyNewData = (value & (uint)KTSynchronizationSettingsMasking.SEND_DATA_ONLY_NEW_DATA_MASKING) != 0;
                _ktSettings.synchronizationSettings.autoSyncWhenConnected = (value & (uint)KTSynchronizationSettingsMasking.AUTO_SYNC_WHEN_CONNECTED_MASKING) != 0;
                _ktSettings.synchronizationSettings.attachSerialNo = (value & (uint)KTSynchronizationSettingsMasking.ATTACH_SERIAL_NO_MASKING) != 0;
                _ktSettings.synchronizationSettings.syncSystemTime = (value & (uint)KTSynchronizationSettingsMasking.SYNC_SYSTEM_TIME_MASKING) != 0;
                _ktSettings.synchronizationSettings.wedgeMode = (value & (uint)KTSynchronizationSettingsMasking.WEDGE_MODE_MASKING) != 0;
                _ktSettings.synchronizationSettings.wedgeKeepData = (value & (uint)KTSynchronizationSettingsMasking.WEDGE_KEEP_DATA_MASKING) != 0;
                _ktSettings.synchronizationSettings.wedgeKeepDataIfSent = (value & (uint)KTSynchronizationSettingsMasking.WEDGE_KEEP_DATA_IF_SENT_MASKING) != 0;
                _ktSettings.synchronizationSettings.lastConnect = (value & (uint)KTSynchronizationSettingsMasking.LAST_CONNECT_MASKING) != 0;
                _ktSettings.synchronizationSettings.beepWhileSync = (value & (uint)KTSynchronizationSettingsMasking.BEEP_WHILE_SYNC_MASKING) != 0;
                _ktSettings.synchronizationSettings.confirmConnection = (value & (uint)KTSynchronizationSettingsMasking.CONFIRM_CONNECTION_MASKING) != 0;
                _ktSettings.synchronizationSettings.confirmSync = (value & (uint)KTSynchronizationSettingsMasking.CONFIRM_SYNC_MASKING) != 0;
                _ktSettings.synchronizationSettings.wedgeKeepDataIfNotSent = (value & (uint)KTSynchronizationSettingsMasking.WEDGE_KEEP_DATA_IF_NOT_SENT_MASKING) != 0;
                _ktSettings.synchronizationSettings.burstModeSync = (value & (uint)KTSynchronizationSettingsMasking.BURST_MODE_SYNC_MASKING) != 0;
                _ktSettings.synchronizationSettings.minimizeOnStart = (value & (uint)KTSynchronizationSettingsMasking.MINIMIZE_ON_START_MASKING) != 0;
                _ktSettings.synchronizationSettings.keepBTConnection = (value & (uint)KTSynchronizationSettingsMasking.KEEP_BT_CONNECTION_MASKING) != 0;
                _ktSettings.synchronizationSettings.wedgeWithCopyPaste = (value & (uint)KTSynchronizationSettingsMasking.WEDGE_WITH_COPY_PASTE_MASKING) != 0;
                _ktSettings.synchronizationSettings.filenamewithserial = (value & (uint)KTSynchronizationSettingsMasking.FILENAME_WITH_SERIAL_MASKING) != 0;


                _ktSettings.userDefineApplication = Registry.GetValue(key.Name, "Userdefined Application", string.Empty) as string;

                _ktSettings.userDefineAppTitle = Registry.GetValue(key.Name, "Userdefined App Title", string.Empty) as string;

                //------------------------------------------------
                data = Registry.GetValue(key.Name, "Operation Type", null) as byte[];
                value = GetUInt32Value(data);
                if (value > (uint)OperationType.Multiple)
                {
                    value = (uint)OperationType.Single; // DEFAULT_OPERATION_TYPE
                }
                _ktSettings.operationType = (OperationType)value;

                //------------------------------------------------
                data = Registry.GetValue(key.Name, "Operation Mode", null) as byte[];
                value = GetUInt32Value(data);
                if (value > (uint)OperationMode.Manual)
                {
                    value = (uint)OperationMode.Automatic; // DEFAULT_OPERATION_MODE
                }
                _ktSettings.operationMode = (OperationMode)value;

                //------------------------------------------------
                data = Registry.GetValue(key.Name, "Selection Mode", null) as byte[];
                value = GetUInt32Value(data);
                if (value > (uint)SelectionMode.Selected)
                {
                    value = (uint)SelectionMode.All; // DEFAULT_SELECTION_MODE;
                }
                _ktSettings.selectionMode = (SelectionMode)value;

                //------------------------------------------------
                data = Registry.GetValue(key.Name, "Social Distance Beep", null) as byte[];
                value = GetUInt32Value(data);
                _ktSettings.socialDistanceBeep = value;

                //------------------------------------------------
                data = Registry.GetValue(key.Name, "Data Destination", null) as byte[];
                value = GetUInt32Value(data);
                if (value > (uint)DataDestination.Application)
                {
                    value = (uint)DataDestination.File; // DEFAULT_DATA_DESTINATION
                }
                _ktSettings.dataDestination = (DataDestination)value;

            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
        private bool WriteRegistry()
        {

            RegistryKey key = null;

            try
            {
                key = Registry.CurrentUser.OpenSubKey(VALNENEX_REGISTRY_PATH);
                if (null == key)
                {
                    key = Registry.CurrentUser.CreateSubKey(VALNENEX_REGISTRY_PATH);
                    if (null == key)
                    {
                        return false;
                    }
                }

                uint value;
                byte[] byteArray;

                //------------------------------------------------
                // ValneNex Plus Application Settings
                //------------------------------------------------
                value = ((_ktSettings.applicationSettings.attachQty == true) ? (uint)KTApplicationSettingsMasking.ATTACH_QTY_MASKING : 0) |
                        ((_ktSettings.applicationSettings.syncNonCompliantData == true) ? (uint)KTApplicationSettingsMasking.SYNC_NON_COMPLIANT_DATA_MASKING : 0) |
                        ((_ktSettings.applicationSettings.combineStepData == true) ? (uint)KTApplicationSettingsMasking.COMBINE_STEP_DATA_MASKING : 0) |
                        ((_ktSettings.applicationSettings.syncNormalData == true) ? 0 : (uint)KTApplicationSettingsMasking.SYNC_NORMAL_DATA_MASKING) |
                        ((_ktSettings.applicationSettings.syncApplicationData == true) ? 0 : (uint)KTApplicationSettingsMasking.SYNC_APPLICATION_DATA_MASKING) |
                        ((_ktSettings.applicationSettings.attachZeroQty == true) ? (uint)KTApplicationSettingsMasking.ATTACH_ZERO_QTY_MASKING : 0) |
                        ((_ktSettings.applicationSettings.syncZeroQty == true) ? (uint)KTApplicationSettingsMasking.SYNC_ZERO_QTY_MASKING : 0) |
                        ((_ktSettings.applicationSettings.appendDataToFile == true) ? (uint)KTApplicationSettingsMasking.APPEND_DATA_TO_FILE_MASKING : 0) |
                        ((_ktSettings.applicationSettings.separateDateTime == true) ? (uint)KTApplicationSettingsMasking.SEPARATE_DATA_TIME_MASKING : 0) |
                        ((_ktSettings.applicationSettings.inventSyncField_1 == true) ? (uint)KTApplicationSettingsMasking.INVENTORY_SYNC_FIELD_1_MASKING : 0) |
                        ((_ktSettings.applicationSettings.inventSyncField_2 == true) ? (uint)KTApplicationSettingsMasking.INVENTORY_SYNC_FIELD_2_MASKING : 0) |
                        ((_ktSettings.applicationSettings.inventSyncField_3 == true) ? (uint)KTApplicationSettingsMasking.INVENTORY_SYNC_FIELD_3_MASKING : 0) |
                        ((_ktSettings.applicationSettings.inventSyncField_4 == true) ? (uint)KTApplicationSettingsMasking.INVENTORY_SYNC_FIELD_4_MASKING : 0) |
                        ((_ktSettings.applicationSettings.inventSyncQuantity == true) ? (uint)KTApplicationSettingsMasking.INVENTORY_SYNC_QTY_MASKING : 0) |
                        ((_ktSettings.applicationSettings.doNotSendCR == true) ? (uint)KTApplicationSettingsMasking.DO_NOT_SEND_CR_MASKING : 0) |
                        ((_ktSettings.applicationSettings.wedgeWithCopyPaste == true) ? (uint)KTApplicationSettingsMasking.WEDGE_WITH_COPY_PASTE_MASKING : 0) |
                        ((_ktSettings.applicationSettings.attachMasterSlaveFlag == true) ? (uint)KTApplicationSettingsMasking.ATTACH_MASTER_SLAVE_FLAG_MASKING : 0);
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "Application Settings", byteArray);

                //------------------------------------------------
                value = _ktSettings.barcodeDelay;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "Barcode Delay", byteArray);

                //------------------------------------------------
                value = _ktSettings.barcodeTerminator;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "Barcode Terminator", byteArray);

                //------------------------------------------------
                value = _ktSettings.characterDelay;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "Character Delay", byteArray);

                //------------------------------------------------
                value = _ktSettings.connectedComPort;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "Connected COM Port", byteArray);

                //------------------------------------------------
                value = (uint)_ktSettings.dataDelimiter;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "Data Delimiter", byteArray);

                Registry.SetValue(key.Name, "DefaultDirectory", _ktSettings.defaultDirectory);

                //------------------------------------------------
                value = _ktSettings.enableWedgeMode;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "Enable Wedge Mode", byteArray);

                //------------------------------------------------
                value = _ktSettings.fieldDelay;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "Field Delay", byteArray);

                Registry.SetValue(key.Name, "Founded COM Ports", _ktSettings.foundedComPorts);

                //------------------------------------------------
                value = _ktSettings.hhd1DSymbologySelection;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "HHP 1D SymbologySelection", byteArray);

                //------------------------------------------------
                value = _ktSettings.hhd1stSymbologyOptions;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "HHP 1st SymbologyOptions", byteArray);

                //------------------------------------------------
                value = _ktSettings.hhd2DSymbologySelection;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "HHP 2D SymbologySelection", byteArray);

                //------------------------------------------------
                value = _ktSettings.hhd2ndSymbologyOptions;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "HHP 2nd SymbologyOptions", byteArray);

                //------------------------------------------------
                value = _ktSettings.initialDelay;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "Initial Delay", byteArray);

                //------------------------------------------------
                value = _ktSettings.isRunning;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "IsRunning", byteArray);

                //------------------------------------------------
                value = _ktSettings.keepDataInKDC;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "Keep data in KDC", byteArray);

                Registry.SetValue(key.Name, "ElnoTra", _ktSettings.elnotra);

                //------------------------------------------------
                value = _ktSettings.lastConnectedPort;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "Last connected port", byteArray);

                //------------------------------------------------
                value = (uint)_ktSettings.locationOfQuantity;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "Location of Quantity", byteArray);

                //------------------------------------------------
                value = (uint)_ktSettings.locationOfSerialNo;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "Location of Serial No", byteArray);

                //------------------------------------------------
                value = _ktSettings.minimumBarcodeLength;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "Minimum BarCode Length", byteArray);

                //------------------------------------------------
                value = (uint)_ktSettings.orderOfData;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "Order of Data", byteArray);

                Registry.SetValue(key.Name, "PreFix", _ktSettings.prefix);

                //------------------------------------------------
                value = _ktSettings.readingTimeout;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "Reading Timeout", byteArray);

                //------------------------------------------------
                value = (uint)_ktSettings.recordDelimiter;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "Record Delimiter", byteArray);

                //------------------------------------------------
                value = _ktSettings.securityLevel;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "Security Level", byteArray);

                //------------------------------------------------
                value = _ktSettings.selectedPort;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "SelectedPort", byteArray);

                Registry.SetValue(key.Name, "Specified File", _ktSettings.specifiedFile);

                Registry.SetValue(key.Name, "Suffix", _ktSettings.suffix);

                //------------------------------------------------
                value = _ktSettings.symbologyOptions;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "SymbologyOptions", byteArray);

                //------------------------------------------------
                value = _ktSettings.symbologySelection;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "SymbologySelection", byteArray);

                //------------------------------------------------
                value = ((_ktSettings.synchronizationSettings.useSelectedPort) ? (uint)KTSynchronizationSettingsMasking.USE_SELECTED_PORT_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.autoConnect) ? (uint)KTSynchronizationSettingsMasking.AUTO_CONNECT_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.openConnect) ? (uint)KTSynchronizationSettingsMasking.OPEN_CONNECT_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.saveToFile) ? (uint)KTSynchronizationSettingsMasking.SAVE_TO_FILE_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.defaultLocation) ? (uint)KTSynchronizationSettingsMasking.DEFAULT_LOCATION_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.specifyLocation) ? (uint)KTSynchronizationSettingsMasking.SPECIFY_LOCATION_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.attachType) ? (uint)KTSynchronizationSettingsMasking.ATTACH_TYPE_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.attachTimestamp) ? (uint)KTSynchronizationSettingsMasking.ATTACH_TIME_STAMP_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.eraseDataFile) ? (uint)KTSynchronizationSettingsMasking.ERASE_DATA_FILE_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.sendToApplication) ? (uint)KTSynchronizationSettingsMasking.SEND_TO_APPLICATION_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.activeWindow) ? (uint)KTSynchronizationSettingsMasking.ACTIVE_WINDOW_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.notepad) ? (uint)KTSynchronizationSettingsMasking.NOTEPAD_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.excel) ? (uint)KTSynchronizationSettingsMasking.EXCEL_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.userDefinedApp) ? (uint)KTSynchronizationSettingsMasking.USER_DEFINED_APP_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.sendDataOnlyNewData) ? (uint)KTSynchronizationSettingsMasking.SEND_DATA_ONLY_NEW_DATA_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.autoSyncWhenConnected) ? (uint)KTSynchronizationSettingsMasking.AUTO_SYNC_WHEN_CONNECTED_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.attachSerialNo) ? (uint)KTSynchronizationSettingsMasking.ATTACH_SERIAL_NO_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.syncSystemTime) ? (uint)KTSynchronizationSettingsMasking.SYNC_SYSTEM_TIME_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.wedgeMode) ? (uint)KTSynchronizationSettingsMasking.WEDGE_MODE_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.wedgeKeepData) ? (uint)KTSynchronizationSettingsMasking.WEDGE_KEEP_DATA_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.wedgeKeepDataIfSent) ? (uint)KTSynchronizationSettingsMasking.WEDGE_KEEP_DATA_IF_SENT_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.lastConnect) ? (uint)KTSynchronizationSettingsMasking.LAST_CONNECT_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.beepWhileSync) ? (uint)KTSynchronizationSettingsMasking.BEEP_WHILE_SYNC_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.confirmConnection) ? (uint)KTSynchronizationSettingsMasking.CONFIRM_CONNECTION_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.confirmSync) ? (uint)KTSynchronizationSettingsMasking.CONFIRM_SYNC_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.wedgeKeepDataIfNotSent) ? (uint)KTSynchronizationSettingsMasking.WEDGE_KEEP_DATA_IF_NOT_SENT_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.burstModeSync) ? (uint)KTSynchronizationSettingsMasking.BURST_MODE_SYNC_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.minimizeOnStart) ? (uint)KTSynchronizationSettingsMasking.MINIMIZE_ON_START_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.keepBTConnection) ? (uint)KTSynchronizationSettingsMasking.KEEP_BT_CONNECTION_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.wedgeWithCopyPaste) ? (uint)KTSynchronizationSettingsMasking.WEDGE_WITH_COPY_PASTE_MASKING : 0) |
                        ((_ktSettings.synchronizationSettings.filenamewithserial) ? (uint)KTSynchronizationSettingsMasking.FILENAME_WITH_SERIAL_MASKING : 0);
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "Synchronization Settings", byteArray);

                Registry.SetValue(key.Name, "Userdefined Application", _ktSettings.userDefineApplication);

                Registry.SetValue(key.Name, "Userdefined App Title", _ktSettings.userDefineAppTitle);

                //------------------------------------------------
                value = (uint)_ktSettings.operationType;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "Operation Type", byteArray);

                //------------------------------------------------
                value = (uint)_ktSettings.operationMode;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "Operation Mode", byteArray);

                //------------------------------------------------
                value = (uint)_ktSettings.selectionMode;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "Selection Mode", byteArray);

                //------------------------------------------------
                value = _ktSettings.socialDistanceBeep;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "Social Distance Beep", byteArray);

                //------------------------------------------------
                value = (uint)_ktSettings.dataDestination;
                byteArray = GetByteArray(value);
                Registry.SetValue(key.Name, "Data Destination", byteArray);



            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        private void ProcessWindowMode()
        {
            try
            {
                if (_windowMode == WindowMode.Home)
                {
                    _btnCancel.IsEnabled = true;
                    _btnBack.IsEnabled = false;
                    _btnNext.IsEnabled = true;

                    _txtHeading.Text = HOME_HEADING;

                    _panelClose.Visibility = System.Windows.Visibility.Collapsed;
                    _panelLicense.Visibility = System.Windows.Visibility.Collapsed;
                    _panelHome.Visibility = System.Windows.Visibility.Visible;
                }
                else if (_windowMode == WindowMode.License)
                {
                    _btnCancel.IsEnabled = true;
                    _btnBack.IsEnabled = true;
                    _btnNext.IsEnabled = false;
                    _radioBtnNoAgree.IsChecked = true;

                    _txtHeading.Text = LICENSE_HEADING;

                    _panelClose.Visibility = System.Windows.Visibility.Collapsed;
                    _panelHome.Visibility = System.Windows.Visibility.Collapsed;
                    _panelLicense.Visibility = System.Windows.Visibility.Visible;
                }
            }
            catch
            {
            }
        }
        private void CopyEmbeddedFile(string fileName)
        {
            string[] resourceNames = this.GetType().Assembly.GetManifestResourceNames();
            foreach (string resName in resourceNames)
            {
                if (resName.Equals(NAMESPACE + "." + fileName))
                {
                    using (Stream stream = this.GetType().Assembly.GetManifestResourceStream(resName))
                    {
                        using (FileStream fStream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                        {
                            stream.CopyTo(fStream);
                            break;
                        }
                    }
                }
            }
        }
        private void InstallDriver(string directory)
        {
            try
            {
                string appName = Environment.Is64BitOperatingSystem ? "dpinst64.exe" : "dpinst32.exe";
                ShellExecuteA(IntPtr.Zero, "open", appName, "/LM /SW", directory, 6);
            }
            catch (Exception)
            {
            }
        }

        private void Setup()
        {
            try
            {
                BackgroundWorker worker = new BackgroundWorker();
                worker.WorkerSupportsCancellation = true;
                worker.WorkerReportsProgress = true;

                worker.DoWork += (s, workerArgs) =>
                {
                    bool status = false;
                    WaitWindow waitWindow = null;

                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        waitWindow = new WaitWindow();
                        waitWindow.ShowWait(this);
                    }));

                    try
                    {
                        bool uninstallationStarted = false;
                        string uninstallString = string.Empty;

                        Thread.Sleep(1000);
                        DeleteKTBLEPortSMILogFile();
                        StopKTProcess("ValneNex Plus");
                        StopKTProcess("KTBLEPort");
                        if (false == _ktProcRunning || true == _exitEventHandled)
                        {
                            ReadRegistry();
                            string lastUninstallString = string.Empty;
                            while (true)
                            {
                                uninstallString = GetUninstallString("ValneNex Plus");
                                if (string.IsNullOrEmpty(uninstallString))
                                {
                                    break;
                                }
                                if (uninstallString == lastUninstallString)
                                {
                                    throw new Exception("\"ValneNex Plus\" is still installed");
                                }
                                lastUninstallString = uninstallString;
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    waitWindow._txtWait.Text = "Uninstalling ValneNex Plus...";
                                }));
                                uninstallationStarted = true;
                                Uninstall(uninstallString);
                                Thread.Sleep(1000);
                            }
                            try
                            {
                                string directory = @"C:\ELNOTRA\ValneNex Plus";
                                if (true == Directory.Exists(directory))
                                {
                                    Directory.Delete(directory, true);
                                }
                            }
                            catch
                            { }
                            uninstallString = GetUninstallString("KTBLEServer");
                            if (false == string.IsNullOrEmpty(uninstallString))
                            {
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    waitWindow._txtWait.Text = "Uninstalling KTBLEServer...";
                                }));
                                uninstallationStarted = true;
                                Uninstall(uninstallString);
                                Thread.Sleep(1000);
                                try
                                {
                                    string directory = @"C:\ElnoTra\KTBLEServer";
                                    if (true == Directory.Exists(directory))
                                    {
                                        Directory.Delete(directory, true);
                                    }
                                }
                                catch
                                { }
                            }

                            //Remove Virtual BLE Port
                            if (UserChoice.Uninstall == _userChoice)
                            {
                                string[] comPorts = GetBLEPorts();
                                if (null != comPorts)
                                {
                                    for (int i = 0; i < comPorts.Length; i++)
                                    {
                                        RemoveBLEPort(comPorts[i]);
                                    }
                                }
                            }

                            uninstallString = GetUninstallString("KTBLEPort");
                            if (false == string.IsNullOrEmpty(uninstallString))
                            {
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    waitWindow._txtWait.Text = "Uninstalling KTBLEPort...";
                                }));
                                uninstallationStarted = true;
                                Uninstall(uninstallString);
                                Thread.Sleep(1000);
                                try
                                {
                                    string directory = @"C:\ElnoTra\KTBLEPort";
                                    if (true == Directory.Exists(directory))
                                    {
                                        Directory.Delete(directory, true);
                                    }
                                }
                                catch
                                { }
                            }

                            //Remove Root Folder
                            try
                            {
                                if (true == Directory.Exists(VALNENEX_ROOT_FOLDER))
                                {
                                    Directory.Delete(VALNENEX_ROOT_FOLDER, true);
                                    Thread.Sleep(1000);
                                }
                            }
                            catch
                            { }

                            if (UserChoice.Install == _userChoice)
                            {
                                if (uninstallationStarted)
                                {
                                    Thread.Sleep(5000);
                                }
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    waitWindow._txtWait.Text = "Installing ValneNex Plus...";
                                }));
                                Install(VALNENEX_INSTALLER_FILE);
                                Thread.Sleep(1000);
                                WriteRegistry();

                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    waitWindow._txtWait.Text = "Installing KDC Driver...";
                                }));
                                InstallDriver(KDC_DRIVER_INF_FOLDER);

                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    waitWindow._txtWait.Text = "Installing KTBLEPort...";
                                }));
                                Install(KTBLEPORT_INSTALLER_FILE);
                                Thread.Sleep(1000);
                                Thread.Sleep(3000);
                                StartKTProcess("KTBLEPort.exe", VALNENEX_ROOT_FOLDER + @"\KTBLEPort");
                            }
                            status = true;
                        }
                    }
                    catch
                    { }

                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            if (null != waitWindow)
                            {
                                waitWindow.Close();
                                waitWindow = null;
                            }
                        }
                        catch
                        { }
                        try
                        {
                            string statusString = "Uninstallation";
                            if (UserChoice.Install == _userChoice)
                            {
                                statusString = "Installation";
                            }
                            if (status)
                            {
                                statusString += " Completed";
                            }
                            else
                            {
                                statusString += " Failed";
                            }
                            MessageWindow msg = new MessageWindow();
                            msg.ShowMessage(this, string.Format("\n{0}.", statusString), MessageBoxButton.OK);
                            _txtHeading.Text = statusString;
                            _txtInfoClose.Text = "Click \"Close\" to exit.";
                        }
                        catch
                        { }
                        _btnNext.Content = "Close";
                        _btnNext.IsEnabled = true;
                        _btnCancel.Visibility = System.Windows.Visibility.Hidden;
                        _btnBack.Visibility = System.Windows.Visibility.Hidden;
                        _panelHome.Visibility = System.Windows.Visibility.Hidden;
                        _panelLicense.Visibility = System.Windows.Visibility.Hidden;
                        _panelClose.Visibility = System.Windows.Visibility.Visible;
                        _windowMode = WindowMode.Close;
                    }));
                };

                worker.ProgressChanged += new ProgressChangedEventHandler
                (
                    BackgroundWorker_ProgressChanged
                );

                worker.RunWorkerAsync();
            }
            catch
            { }
        }
        private string[] GetBLEPorts()
        {
            try
            {
                List<string> ports = new List<string>();
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity");
                foreach (ManagementObject device in searcher.Get())
                {
                    if (null != device)
                    {
                        object caption = device.GetPropertyValue("Caption");
                        if (null != caption)
                        {
                            string strCaption = caption.ToString();
                            if (false == string.IsNullOrEmpty(strCaption))
                            {
                                if (strCaption.Contains("ElnoTra (BLE) Data Collector") &&
                                    strCaption.Contains("(COM"))
                                {
                                    string comPortName = strCaption.Substring(strCaption.LastIndexOf("(COM")).Replace("(", string.Empty).Replace(")", string.Empty);
                                    ports.Add(comPortName);
                                }
                            }
                        }
                    }
                }

                if (ports.Count > 0)
                {
                    return ports.ToArray();
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
        private void RemoveBLEPort(string comPort)
        {
            try
            {
                string deviceId = string.Empty;
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity");
                foreach (ManagementObject device in searcher.Get())
                {
                    if (null != device)
                    {
                        object caption = device.GetPropertyValue("Caption");
                        if (null != caption)
                        {
                            string strCaption = caption.ToString();
                            if (false == string.IsNullOrEmpty(strCaption))
                            {
                                if (strCaption.Contains("ElnoTra (BLE) Data Collector") &&
                                    strCaption.Contains("(COM"))
                                {
                                    string comPortName = strCaption.Substring(strCaption.LastIndexOf("(COM")).Replace("(", string.Empty).Replace(")", string.Empty);
                                    if (comPortName == comPort)
                                    {
                                        deviceId = device.GetPropertyValue("DeviceID").ToString();
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                if (string.IsNullOrEmpty(deviceId))
                {
                    return;
                }

                using (Process proc = new Process())
                {
                    string[] fields = deviceId.Split(new char[] { '\\' });
                    ProcessStartInfo info = new ProcessStartInfo();
                    info.WindowStyle = ProcessWindowStyle.Hidden;
                    info.FileName = VALNENEX_ROOT_FOLDER + @"\KTBLEPort\devcon.exe";
                    info.Arguments = "remove @ROOT\\PORTS\\" + fields[2];
                    proc.StartInfo = info;
                    proc.EnableRaisingEvents = false;
                    proc.Start();
                    proc.WaitForExit();
                }
            }
            catch (Exception)
            { }
        }
        private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }
        private void _radioBtnInstall_Click(object sender, RoutedEventArgs e)
        {
            _userChoice = UserChoice.Install;
        }
        private void _radioBtnUninstall_Click(object sender, RoutedEventArgs e)
        {
            _userChoice = UserChoice.Uninstall;
        }

        private void _radioBtnNoAgree_Click(object sender, RoutedEventArgs e)
        {
            _btnNext.IsEnabled = false;
        }
        private void _radioBtnAgree_Click(object sender, RoutedEventArgs e)
        {
            _btnNext.IsEnabled = true;
        }
        public static bool YESorOK;
        private bool _exitEventHandled = false;
        private bool _ktProcRunning = false;
        private void _btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                YESorOK = false;
                MessageWindow msg = new MessageWindow();
                msg.ShowMessage(this, "\nThe installation is not yet completed. Are you sure that you want to exit?", MessageBoxButton.YesNo);
                if (YESorOK)
                {
                    System.Windows.Application.Current.Shutdown();
                }
            }
            catch
            { }
        }

        private void _btnBack_Click(object sender, RoutedEventArgs e)
        {
            if (_windowMode == WindowMode.License)
            {
                _windowMode = WindowMode.Home;
                ProcessWindowMode();
            }
        }

        private void _btnNext_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_windowMode == WindowMode.Close)
                {
                    System.Windows.Application.Current.Shutdown();
                }
                else
                {
                    if (_windowMode == WindowMode.Home &&
                        _userChoice == UserChoice.Install)
                    {
                        _windowMode = WindowMode.License;
                        ProcessWindowMode();
                    }
                    else
                    {
                        string statusString = "Uninstallation";
                        if (UserChoice.Install == _userChoice)
                        {
                            statusString = "Installation";
                        }
                        YESorOK = false;
                        MessageWindow msg = new MessageWindow();
                        msg.ShowMessage(this, string.Format("\nConfirm {0}. Click \"OK\" to proceed.", statusString), MessageBoxButton.OKCancel);
                        if (false == YESorOK)
                        {
                            return;
                        }
                        foreach (Process proc in Process.GetProcesses())
                        {
                            if (proc.ProcessName.Contains("ValneNex Plus"))
                            {
                                MessageWindow msg2 = new MessageWindow();
                                msg2.ShowMessage(this, "\n\"ValneNex Plus\" is found running.\nPlease close the \"ValneNex Plus\" and try " + statusString.ToLower() + " again.", MessageBoxButton.OK);
                                return;
                            }
                        }
                        _btnNext.IsEnabled = false;
                        _btnBack.IsEnabled = false;
                        _btnCancel.IsEnabled = false;
                        Setup();
                    }
                }
            }
            catch
            { }
        }
    }
}
