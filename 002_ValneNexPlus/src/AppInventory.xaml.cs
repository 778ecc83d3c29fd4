/*
 * A WPF dialog for editing the inventory-mode settings of a KDC reader program and writing them to
 * the reader. The caller opens it through ShowDialog(owner, wrapper), which stores the reader
 * wrapper before Loaded runs, and Closing clears it. Loading fits the length spinner ranges and
 * the field-count control to the reader's model and features. The buttons import or export program
 * data files, load a lookup database file, or send the database and program data to the connected
 * reader. Each slow step runs on a background worker while ShowProgressWithAction keeps a modal
 * progress window open; dialogs needed from that thread are marshalled back to the UI thread.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using ValneNex.ApplicationProgram;
using ValneNex.Common;
using ElnoTra.KDC.SDK;

namespace ValneNex
{
    /// <summary>
    /// AppInventory.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AppInventory : Window
    {
        /// <summary>
        /// Length limits per reader type: on 1D models the minimum-length spinner spans 2 to 36 and
        /// the other length and position spinners reach 256; on 2D models the minimum spans 4 to 48
        /// and the others reach 2048.
        /// </summary>
        private const int MIN_1D_MIN_LENGTH = 2;
        private const int MAX_1D_MIN_LENGTH = 36;
        private const int MAX_1D_MAX_LENGTH = 256;
        private const int MIN_2D_MIN_LENGTH = 4;
        private const int MAX_2D_MIN_LENGTH = 48;
        private const int MAX_2D_MAX_LENGTH = 2048;
        /// <summary>
        /// Set by ShowDialog(owner, wrapper) and cleared on Closing; the loading step and the
        /// symbol button dereference it without a null check, so the dialog must be opened through
        /// that overload.
        /// </summary>
        private KDCReaderWrapper _kdcReaderWrapper;
        private bool _isAppProgramLoading = false;
        public ProgramData AppProgram { get; set; } = new ProgramData();
        public SynchronizeFieldSettings AppSynchronizeFieldSettings { get; set; } = new SynchronizeFieldSettings();

        public AppInventory()
        {
            // The window starts from the application's current program and forces its mode to
            // InventoryWithoutDB.
            AppProgram = SettingsApplication.AppProgram;
            AppProgram.appMode = AppMode.InventoryWithoutDB;
            // The window edits a local settings object; the shared settings are only changed when
            // the download step passes this object back to them and stores the app data.
            AppSynchronizeFieldSettings.Copy(MainWindow._appData.appSynchronizeFieldSettings);
            Loaded += AppInventory_Loaded;
            Closing += AppInventory_Closing;
            InitializeComponent();
            // Set after InitializeComponent so that XAML bindings to AppProgram and
            // AppSynchronizeFieldSettings resolve against this window.
            this.DataContext = this; // Required to make binding work
        }

        private void AppInventory_Loaded(object sender, RoutedEventArgs e)
        {
            // GetInventoryData runs on the worker thread and only queues the control changes, so
            // the progress window closes almost at once.
            ShowProgressWithAction("Getting Inventory Data...", (window) => {
                GetInventoryData(window);
            });
        }

        private void AppInventory_Closing(object sender, CancelEventArgs e)
        {
            // Dropping the wrapper on close means any later call that dereferences it fails until
            // ShowDialog(owner, wrapper) sets it again.
            _kdcReaderWrapper = null;
        }

        public void ShowDialog(Window owner, KDCReaderWrapper kdcReaderWrapper)
        {
            Owner = owner;
            // Must be assigned before ShowDialog, because the Loaded handler reads it to configure
            // the controls.
            _kdcReaderWrapper = kdcReaderWrapper;
            ShowDialog();
        }

        /// <summary>
        /// Called on the background worker; every control change is queued to the dispatcher
        /// because WPF controls may only be touched on the UI thread. The try only covers queuing,
        /// and the queued delegate runs later on the UI thread outside it.
        /// </summary>
        private void GetInventoryData(object obj)
        {
            try
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Number of field setting
                    if (_kdcReaderWrapper.IsInventoryNumberOfFieldsSupported == true)
                    {
                        _appInventoryFieldNumber.IsEnabled = true;
                    }
                    else
                    { // not supported
                        // Readers without a configurable field count are fixed at four fields, and
                        // the control is disabled so the value cannot be edited.
                        AppProgram.inventory.numberOfFields = 4;
                        _appInventoryFieldNumber.IsEnabled = false;
                    }

                    // The spinner Min and Max values come from the 1D or 2D constants above,
                    // picked by the reader model.
                    if (_kdcReaderWrapper.kdcReader.IsModel2D() == true)
                    {
                        _appInventoryMinLength.Min = MIN_2D_MIN_LENGTH;
                        // Only the 2D branch lifts a stored minimum that is below the new floor,
                        // for example a minLen of 2 becomes 4; the 1D branch leaves minLen as
                        // stored.
                        if (AppProgram.inventory.filter.minLen < MIN_2D_MIN_LENGTH)
                            AppProgram.inventory.filter.minLen = MIN_2D_MIN_LENGTH;
                        _appInventoryMinLength.Max = MAX_2D_MIN_LENGTH;
                        _appInventoryMaxLength.Min = MIN_2D_MIN_LENGTH;
                        _appInventoryMaxLength.Max = MAX_2D_MAX_LENGTH;
                        _appInventoryStartPosition.Max = MAX_2D_MAX_LENGTH;
                        _appInventoryPartialStart.Max = MAX_2D_MAX_LENGTH;
                        _appInventoryPartialLength.Max = MAX_2D_MAX_LENGTH;
                    }
                    else
                    {
                        _appInventoryMinLength.Min = MIN_1D_MIN_LENGTH;
                        _appInventoryMinLength.Max = MAX_1D_MIN_LENGTH;
                        _appInventoryMaxLength.Min = MIN_1D_MIN_LENGTH;
                        _appInventoryMaxLength.Max = MAX_1D_MAX_LENGTH;
                        _appInventoryStartPosition.Max = MAX_1D_MAX_LENGTH;
                        _appInventoryPartialStart.Max = MAX_1D_MAX_LENGTH;
                        _appInventoryPartialLength.Max = MAX_1D_MAX_LENGTH;
                    }
                }));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the chosen path, or an empty string when the dialog is cancelled or throws.
        /// </summary>
        private string BrowseDBLookupFile(string filter)
        {
            string filePathName = string.Empty;

            try
            {
                // Browse file
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Multiselect = false;
                openFileDialog.Filter = filter;
                openFileDialog.FileName = string.Empty;
                // Use KDB only file. Do not check path or file.
                openFileDialog.CheckPathExists = false;
                openFileDialog.CheckFileExists = false;

                bool? result = openFileDialog.ShowDialog();
                if (result == true)
                {
                    filePathName = openFileDialog.FileName;
                }
            }
            catch (Exception)
            {
            }
            return filePathName;
        }

        /// <summary>
        /// Returns true only when a lookup file was read and SetDBLookup returned zero or more. A
        /// cancelled dialog returns isUnselectAllow, and a missing file returns false.
        /// </summary>
        private bool ImportDBLookupFile(bool isUnselectAllow = true)
        {
            int result = -1;

            string browseDbLookupFile = (string)Application.Current.TryFindResource("browse_lookup_db");
            string filePath_FileName = BrowseDBLookupFile(browseDbLookupFile);
            if (filePath_FileName == string.Empty)
                return isUnselectAllow;

            if (File.Exists(filePath_FileName) == false)
            {
                return false;
            }

            // Opening the stream is outside the try, so an exception thrown while opening reaches
            // the caller instead of becoming -10.
            using (FileStream openFileStream = new FileStream(filePath_FileName, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    byte[] fileData = new byte[openFileStream.Length];
                    // The whole file is read with one Read call; an empty file reads zero bytes,
                    // leaves result at -1 and gives false.
                    if (openFileStream.Read(fileData, 0, fileData.Length) > 0)
                    {
                        // The record limit comes from the wrapper, with 800 used when the wrapper
                        // is null.
                        result = AppProgram.SetDBLookup(fileData, _kdcReaderWrapper?.MaxRecord ?? 800);
                    }
                }
                catch (Exception)
                {
                    result = -10;
                }
            }
            // Both -1 (nothing read) and -10 (exception) map to false.
            return result >= 0;
        }

        private void DownloadAppProgramWithInventory()
        {
            // The reader and the resource strings are fetched here on the UI thread, before the
            // worker starts, and the lambda captures them.
            ElnoTra.KDC.SDK.KDCReader kdcReader = _kdcReaderWrapper.kdcReader; // 프로퍼티 로컬 캐싱
            string waitProgress = (string)Application.Current.TryFindResource("wait_progress");
            string successTxt = (string)Application.Current.TryFindResource("upload_app_data_done");
            string failTxt = (string)Application.Current.TryFindResource("upload_app_data_fail");
            string uploadInventoryDone = (string)Application.Current.TryFindResource("upload_inventory_done");
            string clearInventoryDone = (string)Application.Current.TryFindResource("clear_inventory_done");

            // copy to appSettings from appProgram.synchronizeFieldSettings
            MainWindow._appData.appSynchronizeFieldSettings.Copy(AppSynchronizeFieldSettings);
            // The field settings are stored before any reader work, so they persist even if the
            // upload fails or the clear prompt is declined.
            MainWindow._appData.Store();

            // Database work runs first, then the program data upload; sending the database and
            // clearing it are exclusive, since the clear branch is only tested when no database is
            // set to download.
            ShowProgressWithAction(waitProgress, (window) =>
            {
                // A missing or disconnected reader skips every write, shows the failure text and
                // still closes the dialog after the pause.
                if (kdcReader != null && kdcReader.IsConnected() == true && AppProgram != null)
                {
                    if (AppProgram.inventory.isDBDownloaded == true)
                    {
                        byte[] dbLookup = AppProgram.GetDBLookup();
                        if (dbLookup != null && dbLookup.Length > 0)
                        {
                            // Readers whose limit is not the default 800 records use the extended
                            // call, which also receives the number of lookup entries minus one.
                            if(_kdcReaderWrapper.MaxRecord != 800)
                            {
                                kdcReader.SetApplicationDatabaseEx(dbLookup, AppProgram.inventory.lookupData.Count - 1);
                            }
                            else
                            {
                                kdcReader.SetApplicationDatabase(dbLookup);
                            }
                            window.Text = uploadInventoryDone;
                            Thread.Sleep(500);
                        }
                    }
                    else if (AppProgram.inventory.isClearDBRequired == true)
                    {
                        MessageBoxResult result = MessageBoxResult.No;
                        // Invoke blocks the worker until the user answers, so result holds the
                        // real choice when it is tested below.
                        Dispatcher.Invoke(new Action(() =>
                        {
                            string caption = (string)Application.Current.TryFindResource("warning");
                            string message = (string)Application.Current.TryFindResource("clear_inventory_db");
                            result = MessageBox.Show(this, message, caption, MessageBoxButton.YesNo, MessageBoxImage.Question);
                        }));
                        if (result == MessageBoxResult.No)
                        {
                            // Declining leaves the worker at once: the program data is not
                            // uploaded and the dialog stays open after the progress window closes.
                            return;
                        }
                        kdcReader.ClearApplicationDatabase();
                        AppProgram.inventory.isClearDBRequired = false;
                        window.Text = clearInventoryDone;
                        Thread.Sleep(500);
                    }
                    try
                    {
                        // Only an IndexOutOfRangeException is caught here; any other exception
                        // ends the worker, and ShowProgressWithAction shows its message, so the
                        // dialog does not close.
                        byte[] uploadFileData = AppProgram.GetData(_kdcReaderWrapper?.IsDBFourthFieldSupported ?? false);
                        kdcReader.SetApplicationData(uploadFileData);
                        window.Text = successTxt;
                        // Only a successful upload publishes this program back to
                        // SettingsApplication.
                        SettingsApplication.AppProgram = AppProgram;
                    }
                    catch (IndexOutOfRangeException)
                    {
                        window.Text = failTxt;
                    }
                }
                else
                {
                    window.Text = failTxt;
                }
                // The pause leaves the result text readable before the dialog closes itself
                // through the dispatcher.
                Thread.Sleep(1000);
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Close();
                }));
            });
        }

        /// <summary>
        /// Same behaviour as BrowseDBLookupFile: the chosen path, or an empty string on cancel or
        /// exception.
        /// </summary>
        private string BrowseToOpenFile(string filter)
        {
            string filePathName = string.Empty;

            try
            {
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Multiselect = false;
                openFileDialog.Filter = filter;
                openFileDialog.FileName = string.Empty;
                // Use KDC only file. Do not check path or file.
                openFileDialog.CheckPathExists = false;
                openFileDialog.CheckFileExists = false;

                bool? result = openFileDialog.ShowDialog();
                if (result == true)
                {
                    filePathName = openFileDialog.FileName;
                }
            }
            catch (Exception)
            {
            }
            return filePathName;
        }

        private void ImportApplication()
        {
            string browseApplicationData = (string)Application.Current.TryFindResource("browse_app_data");
            string filePath_FileName = BrowseToOpenFile(browseApplicationData);
            if (filePath_FileName == string.Empty)
                return;

            // The open dialog does not check existence, so a typed name for a missing file is
            // rejected here.
            if (File.Exists(filePath_FileName) == false)
            {
                string caption = (string)Application.Current.TryFindResource("warning");
                string message = $"{filePath_FileName}: Open failed !!!";
                MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            string waitImportApplication = (string)Application.Current.TryFindResource("wait_import_application");
            ShowProgressWithAction(waitImportApplication, (window) =>
            {
                using (FileStream openFileStream = new FileStream(filePath_FileName, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        // The file is first parsed into a throwaway ProgramData, so its app mode
                        // can be checked before AppProgram is overwritten.
                        byte[] fileData = new byte[openFileStream.Length];
                        if (openFileStream.Read(fileData, 0, fileData.Length) > 0)
                        {
                            //check different app mode
                            ProgramData checkProgram = new ProgramData();
                            checkProgram.SetDataEx(fileData, _kdcReaderWrapper?.IsDBFourthFieldSupported ?? false);
                            if (AppProgram.appMode != checkProgram.appMode)
                            {
                                string caption = (string)Application.Current.TryFindResource("warning");
                                string message = string.Format(
                                    (string)Application.Current.TryFindResource("different_app_mode_imported"),
                                    AppProgram.appMode.GetName()
                                );
                                MessageBoxResult result = MessageBoxResult.None;
                                // BeginInvoke does not wait, so the worker polls every 100 ms
                                // until the Yes/No box has set result.
                                Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    result = MessageBox.Show(this, message, caption, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                                }));
                                while (result == MessageBoxResult.None)
                                {
                                    Thread.Sleep(100);
                                }
                                if (result == MessageBoxResult.No)
                                {
                                    // Returning here also skips the one-second pause, and
                                    // AppProgram is left unchanged.
                                    return;
                                }
                            }
                            // The file is parsed a second time, now into the program the window is
                            // bound to.
                            AppProgram.SetData(fileData, _kdcReaderWrapper?.IsDBFourthFieldSupported ?? false);
                            switch (AppProgram.appMode)
                            {
                                case AppMode.OnetimeMasterSlave:
                                    break;
                                case AppMode.ContinuousMasterSlave:
                                    break;
                                case AppMode.PickBin:
                                    break;
                                case AppMode.DBLookup:
                                    break;
                                case AppMode.InventoryWithoutDB:
                                    break;
                                case AppMode.InventoryWithDB:
                                    break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // A read or parse failure is reported through Invoke, which blocks the
                        // worker until the box is dismissed.
                        string caption = (string)Application.Current.TryFindResource("warning");
                        string message = (string)Application.Current.TryFindResource("import_file_exception");
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }));
                    }
                }
                Thread.Sleep(1000);
            });
        }

        /// <summary>
        /// Returns the chosen save path, or an empty string on cancel or exception.
        /// </summary>
        private string BrowseToSaveFile(string filter)
        {
            string filePathName = string.Empty;

            try
            {
                Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
                saveFileDialog.Filter = filter;
                saveFileDialog.FileName = string.Empty;
                // Use KDC only file. Do not check path or file.
                saveFileDialog.CheckPathExists = false;
                saveFileDialog.CheckFileExists = false;

                bool? result = saveFileDialog.ShowDialog();
                if (result == true)
                {
                    filePathName = saveFileDialog.FileName;
                }
            }
            catch (Exception)
            {
            }
            return filePathName;
        }

        private void ExportApplication()
        {
            string browseApplicationData = (string)Application.Current.TryFindResource("browse_app_data");
            string filePath_FileName = BrowseToSaveFile(browseApplicationData);
            if (filePath_FileName == string.Empty)
                return;

            string waitExportApplication = (string)Application.Current.TryFindResource("wait_export_application");
            ShowProgressWithAction(waitExportApplication, (window) =>
            {
                MessageBoxResult result = MessageBoxResult.None;
                // Serialises the program with the same fourth-field flag that the download step
                // uses.
                byte[] exportData = AppProgram.GetData(_kdcReaderWrapper?.IsDBFourthFieldSupported ?? false);
                // A null result is reported, and the worker waits for the user before returning
                // without creating a file.
                if (exportData == null)
                {
                    string caption = (string)Application.Current.TryFindResource("warning");
                    string message = (string)Application.Current.TryFindResource("export_file_fail");
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        result = MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }));
                    // The polling loops keep the progress window open until each message box is
                    // dismissed; an OK box returns OK, never None.
                    while (result == MessageBoxResult.None)
                    {
                        Thread.Sleep(100);
                    }
                    return;
                }
                // FileMode.Create replaces an existing file of that name; an exception while
                // opening it is outside the try and is shown by ShowProgressWithAction instead.
                using (FileStream createFileStream = new FileStream(filePath_FileName, FileMode.Create))
                {
                    try
                    {
                        string caption = (string)Application.Current.TryFindResource("warning");
                        string exportFileDone = (string)Application.Current.TryFindResource("export_file_done");
                        string message = string.Format(exportFileDone, Path.GetFileName(filePath_FileName));
                        createFileStream.Write(exportData, 0, exportData.Length);
                        result = MessageBoxResult.None;
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            result = MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }));
                        while (result == MessageBoxResult.None)
                        {
                            Thread.Sleep(100);
                        }
                    }
                    catch (Exception)
                    {
                        string caption = (string)Application.Current.TryFindResource("warning");
                        string message = (string)Application.Current.TryFindResource("export_file_exception");
                        result = MessageBoxResult.None;
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            result = MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }));
                        while (result == MessageBoxResult.None)
                        {
                            Thread.Sleep(100);
                        }
                        return;
                    }
                }
            });
        }

        /// <summary>
        /// Shows a modal progress window owned by the main application window and runs the action
        /// on a BackgroundWorker once that window has loaded. ShowDialog blocks the caller until
        /// the worker completes and the window closes, so code after a call runs after the work is
        /// done.
        /// </summary>
        private void ShowProgressWithAction(string text, Action<ProgressWindow> action)
        {
            ProgressWindow progressWindow = new ProgressWindow() { Text = text };
            // The worker starts in Loaded, so the progress window is visible before the action
            // runs.
            progressWindow.Loaded += new RoutedEventHandler((w, args) =>
            {
                ProgressWindow pw = (ProgressWindow)w;
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += new DoWorkEventHandler((s, workerArgs) =>
                {
                    action(pw);
                });
                // Created on the UI thread, the worker raises this completion handler there, so
                // the progress window can be closed and a message box shown directly.
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((s, workerArgs) =>
                {
                    pw.Done = true;
                    pw.Close();
                    // Any exception the action let escape arrives here as Error and is shown as a
                    // warning.
                    if (workerArgs.Error != null)
                    {
                        MessageBox.Show(this, workerArgs.Error.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                });
                worker.RunWorkerAsync();
            });
            progressWindow.Owner = Application.Current.MainWindow;
            progressWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            progressWindow.ShowDialog();
        }

        /// <summary>
        /// Shared routed handler that reacts only to the select-symbol button; events from other
        /// sources are ignored.
        /// </summary>
        private void AppInventoryRoutedEventHandler(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == _appInventorySelectSymbolButton)
            {
                // The symbol dialog gets both current symbol values, the reader model and the
                // HanXin flag, and its result is written back only when it returns true.
                SymbolSettings symbolSettings = new SymbolSettings(AppProgram.inventory.filter.symbol, AppProgram.inventory.filter.symbol2
                    , _kdcReaderWrapper.kdcReader.IsModel2D() , _kdcReaderWrapper.IsHanXinEnabled);
                bool? result = symbolSettings.ShowDialog();
                if (result == true)
                {
                    AppProgram.inventory.filter.symbol = symbolSettings.symbol.symbol;
                    AppProgram.inventory.filter.symbol2 = symbolSettings.symbol.symbol2;
                }
            }
        }

        private void _chkBoxAppInventoryDownloadDB_Click(object sender, RoutedEventArgs e)
        {
            // Only a click that leaves isDBDownloaded true opens the file picker; cancelling it
            // returns false because isUnselectAllow is false.
            if (AppProgram.inventory.isDBDownloaded == true)
            {
                // No database chosen or read: the box is unchecked again
                AppProgram.inventory.isDBDownloaded = ImportDBLookupFile(isUnselectAllow: false);
            }
        }

        private void _btnAppInventoryImport_Click(object sender, RoutedEventArgs e)
        {
            ImportApplication();
        }

        private void _btnAppInventoryExport_Click(object sender, RoutedEventArgs e)
        {
            ExportApplication();
        }

        private void _btnAppInventoryDownload_Click(object sender, RoutedEventArgs e)
        {
            DownloadAppProgramWithInventory();
        }

        private void _btnAppInventoryCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing here skips the download step, so SettingsApplication.AppProgram is not
            // reassigned and the field settings are not stored.
            Close();
        }

    }
}
