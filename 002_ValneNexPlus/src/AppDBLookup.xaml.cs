/*
 * Runs the modal window for the DB lookup application mode. It loads a lookup database file into
 * the program data taken from SettingsApplication, imports and exports application data files, and
 * sends the lookup database plus application data to a connected reader. The reader wrapper
 * reaches the window only through the ShowDialog(owner, wrapper) overload, so the reader actions
 * depend on that call. Slow work goes through ShowProgressWithAction, which runs it on a
 * BackgroundWorker while a modal progress window pumps the UI thread. The worker posts message
 * boxes back through the Dispatcher and polls a local result until the user answers. Three value
 * converters for XAML bindings follow the window class.
 */
using ValneNex.ApplicationProgram;
using ValneNex.Common;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using Microsoft.Win32;
using ElnoTra.KDC.SDK;

namespace ValneNex
{
    public partial class AppDBLookup : Window
    {
        /// <summary>
        /// Bound through DataContext; the constructor replaces this initial instance at once with
        /// the program data held by SettingsApplication.
        /// </summary>
        public ProgramData AppProgram { get; set; } = new ProgramData();
        /// <summary>
        /// Null unless the window was opened with ShowDialog(owner, wrapper).
        /// DownloadAppProgramWithLookup dereferences it without a null check, while the import,
        /// export and DB-file paths fall back to defaults when it is null.
        /// </summary>
        private KDCReaderWrapper _kdcReaderWrapper;

        public AppDBLookup()
        {
            // The mode is set on the settings object before any import, so a later import can
            // compare the file's mode against DBLookup.
            AppProgram = SettingsApplication.AppProgram;
            AppProgram.appMode = ApplicationProgram.AppMode.DBLookup;

            Loaded += AppDBLookup_Loaded;
            Closing += AppDBLookup_Closing;

            InitializeComponent();

            // Makes the window itself the binding source, so XAML paths such as AppProgram.*
            // resolve against the property above.
            DataContext = this;
        }

        private void AppDBLookup_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void AppDBLookup_Closing(object sender, CancelEventArgs e)
        {
            // Drops the reader reference when the window closes; the reader itself is not
            // disconnected here.
            _kdcReaderWrapper = null;
        }

        /// <summary>
        /// Stores the owner and reader wrapper, then blocks in the base modal ShowDialog until the
        /// window closes.
        /// </summary>
        public void ShowDialog(Window owner, KDCReaderWrapper kdcReaderWrapper)
        {
            this.Owner = owner;
            this._kdcReaderWrapper = kdcReaderWrapper;

            base.ShowDialog();
        }

        private void GetDBLookupData(object obj)
        {
        }

        /// <summary>
        /// Returns the chosen path, or an empty string when the user cancels or the dialog throws;
        /// callers treat an empty string as "nothing chosen".
        /// </summary>
        private string BrowseFile(string filter)
        {
            string path = string.Empty;
            try
            {
                OpenFileDialog dlg = new OpenFileDialog
                {
                    Multiselect = false,
                    Filter = filter,
                    FileName = string.Empty
                };
                dlg.CheckPathExists = false;
                // With existence checks off, the dialog can return a name that does not exist,
                // which is why ImportDBLookupFile checks File.Exists itself.
                dlg.CheckFileExists = false;
                bool? result = dlg.ShowDialog();

                // Process open file dialog box results 
                if (result == true)
                {
                    path = dlg.FileName;
                }
            }
            catch (Exception)
            {
            }

            return path;
        }

        /// <summary>
        /// Lets the user pick a lookup DB file and hands its bytes to AppProgram.SetDBLookup;
        /// success means SetDBLookup returned zero or more. Cancelling returns isUnselectAllow, so
        /// with the default true a cancel is not reported as a failure.
        /// </summary>
        private bool ImportDBLookupFile(bool isUnselectAllow = true)
        {
            int result = -1;
            string filter = (string)Application.Current.TryFindResource("browse_lookup_db");
            var path = BrowseFile(filter);

            // An empty path means the dialog was cancelled or failed.
            if (path == string.Empty) { return isUnselectAllow; }

            if (System.IO.File.Exists(path) == false) { return false; }
            using (FileStream fileStream = new FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {

                try
                {
                    // One Read call fills a buffer sized to the whole file. For a zero-length file
                    // it returns 0, so result stays -1 and the method returns false.
                    byte[] fileBuffer = new byte[fileStream.Length];
                    if (fileStream.Read(fileBuffer, 0, fileBuffer.Length) > 0)
                    {
                        // The record limit comes from the reader and falls back to 800 when no
                        // wrapper was passed in.
                        result = AppProgram.SetDBLookup(fileBuffer, _kdcReaderWrapper?.MaxRecord ?? 800);
                    }
                }
                catch (Exception)
                {
                    // Any read or parse exception becomes -10, which the final check maps to
                    // false.
                    result = -10;
                }
            }

            return result >= 0;
        }

        /// <summary>
        /// Sends the lookup database and then the application data to the reader on a worker
        /// thread, shows the outcome in the progress window and closes this window afterwards.
        /// </summary>
        private void DownloadAppProgramWithLookup()
        {
            KDCReader kdcReader = _kdcReaderWrapper.kdcReader;
            // Resource strings are read here on the UI thread before the worker starts.
            string title = (string)Application.Current.TryFindResource("wait_progress");
            string success = (string)Application.Current.TryFindResource("upload_app_data_done");
            string fail = (string)Application.Current.TryFindResource("upload_app_data_fail");
            string uploadLookupDone = (string)Application.Current.TryFindResource("upload_lookup_done");// "lookup 업로드 완료";

            // When no lookup data is loaded and none has been downloaded, the user is offered the
            // file picker first. Answering No still lets the upload go on without a database.
            if(AppProgram.db.lookupData.Count <= 0 && !AppProgram.db.isDBDownloaded)
            {
                string sTitle = (string)Application.Current.TryFindResource("warning");
                string stringResource = (string)Application.Current.TryFindResource("request_download_db");
                MessageBoxResult messageBoxResult = MessageBox.Show(this, stringResource, sTitle, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    AppDbSelectFileButton_Click(null, null);
                }  
            }

            ShowProgressWithAction(title, (ProgressWindow window) =>
            {
                // Without a connected reader, nothing is sent and only the failure text is shown.
                if (kdcReader != null && kdcReader.IsConnected() && AppProgram != null)
                {
                    var dbBase = AppProgram.GetDBLookup();
                    if (dbBase != null && dbBase.Length > 0)
                    {
                        // A reader whose limit differs from 800 takes the extended call with the
                        // last record index. For example, 1201 lookup entries pass 1200.
                        if (_kdcReaderWrapper.MaxRecord != 800)
                        {
                            kdcReader.SetApplicationDatabaseEx(dbBase, AppProgram.db.lookupData.Count - 1);
                        }
                        else
                        {
                            kdcReader.SetApplicationDatabase(dbBase);
                        }

                        window.Text = uploadLookupDone;
                        // Recorded so that a later download no longer prompts for a DB file when
                        // lookupData is empty.
                        AppProgram.db.isDBDownloaded = true;
                        Thread.Sleep(500);
                    }

                    try
                    {
                        // The fourth-field flag must match the reader, because it changes the byte
                        // layout GetData produces.
                        var outputbuffer = AppProgram.GetData(_kdcReaderWrapper.IsDBFourthFieldSupported == true);
                        kdcReader.SetApplicationData(outputbuffer);
                        window.Text = success;

                        // The settings copy is replaced only after the application data was sent
                        // without an IndexOutOfRangeException.
                        SettingsApplication.AppProgram = this.AppProgram;
                    }
                    catch (IndexOutOfRangeException)
                    {
                        window.Text = fail;
                    }
                }
                else
                {
                    window.Text = fail;
                }

                // Keeps the final status text visible for a second before the window closes.
                Thread.Sleep(1000);
                // Close must run on the UI thread, so it is posted through the Dispatcher instead
                // of being called from the worker.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Close();
                }));
            });
        }

        /// <summary>
        /// Behaves like BrowseFile: an empty string means cancelled or failed. Existence is not
        /// checked by the dialog.
        /// </summary>
        private string BrowseToOpenFile(string filter)
        {
            string path = string.Empty;
            try
            {
                OpenFileDialog dlg = new OpenFileDialog
                {
                    Multiselect = false,
                    Filter = filter,
                    FileName = string.Empty
                };
                dlg.CheckPathExists = false;
                dlg.CheckFileExists = false;
                bool? result = dlg.ShowDialog();

                // Process open file dialog box results 
                if (result == true)
                {
                    path = dlg.FileName;
                }
            }
            catch (Exception)
            {
            }

            return path;
        }

        /// <summary>
        /// Loads an application data file into AppProgram after the user confirms any change of
        /// application mode; parsing runs under the progress window.
        /// </summary>
        private void ImportApplication()
        {
            string filter = (string)Application.Current.TryFindResource("browse_app_data");
            string fileName = BrowseToOpenFile(filter);

            if (fileName == string.Empty) { return; }

            // Needed because the open dialog does not check that the file exists.
            if (System.IO.File.Exists(fileName) == false)
            {
                string sTitle = (string)Application.Current.TryFindResource("warning");
                string sContent = $"{fileName}: Open failed !!!";

                MessageBox.Show(this, sContent, sTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            string title = (string)Application.Current.TryFindResource("wait_import_application");
            ShowProgressWithAction(title, (ProgressWindow window) =>
            {
                using (FileStream fileStream = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    try
                    {
                        byte[] fileBuffer = new byte[fileStream.Length];
                        if (fileStream.Read(fileBuffer, 0, fileBuffer.Length) > 0)
                        {
                            // 활일이 잠겨있으므로 꼭 닫아줘야한다.
                            ProgramData appDataLoad = new ProgramData();
                            // Parsing into a throwaway ProgramData first reveals the file's mode
                            // while leaving AppProgram untouched until the user agrees.
                            appDataLoad.SetDataEx(fileBuffer, _kdcReaderWrapper?.IsDBFourthFieldSupported ?? false);

                            if (this.AppProgram.appMode != appDataLoad.appMode)
                            {
                                string caption = (string)Application.Current.TryFindResource("warning");
                                string sContent = (string)Application.Current.TryFindResource("different_app_mode_imported");
                                string content = string.Format(sContent, this.AppProgram.appMode.GetName());

                                MessageBoxResult messageBoxResult = MessageBoxResult.None;

                                // The box is posted to the UI thread, which keeps pumping messages
                                // under the modal progress window. The worker then polls every 100
                                // ms until the answer replaces None.
                                Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    messageBoxResult = MessageBox.Show(this, content, caption, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                                }));

                                while (messageBoxResult == MessageBoxResult.None)
                                {
                                    Thread.Sleep(100);
                                }

                                if (messageBoxResult == MessageBoxResult.No)
                                {
                                    // Returning leaves the action, so the using block closes the
                                    // file and AppProgram keeps its current data.
                                    return;
                                }
                            }

                            // The same bytes are parsed again, this time into the bound program
                            // data, with the same fourth-field flag as the trial parse.
                            this.AppProgram.SetData(fileBuffer, _kdcReaderWrapper?.IsDBFourthFieldSupported ?? false);
                            switch (this.AppProgram.appMode)
                            {
                                case ApplicationProgram.AppMode.OnetimeMasterSlave:
                                    break;

                                case ApplicationProgram.AppMode.ContinuousMasterSlave:
                                    break;

                                case ApplicationProgram.AppMode.PickBin:
                                    break;

                                case ApplicationProgram.AppMode.DBLookup:
                                    break;

                                case ApplicationProgram.AppMode.InventoryWithoutDB:
                                    break;

                                case ApplicationProgram.AppMode.InventoryWithDB:
                                    break;

                                default:
                                    break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        string caption = (string)Application.Current.TryFindResource("warning");
                        string message = (string)Application.Current.TryFindResource("import_file_exception");
                        // Invoke is synchronous, so the worker waits here until the user dismisses
                        // the error box.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }));
                    }
                }

                // Holds the progress window open for a second before the worker completes and
                // closes it.
                Thread.Sleep(1000);
            });
        }

        /// <summary>
        /// Returns the chosen save path, or an empty string on cancel or error.
        /// </summary>
        private string BrowseToSaveFile(string filter)
        {
            string path = string.Empty;
            try
            {
                SaveFileDialog dlg = new SaveFileDialog
                {
                    Filter = filter,
                    FileName = string.Empty
                };
                dlg.CheckPathExists = false;
                dlg.CheckFileExists = false;
                bool? result = dlg.ShowDialog();

                // Process open file dialog box results 
                if (result == true)
                {
                    path = dlg.FileName;
                }
            }
            catch (Exception)
            {
            }

            return path;
        }

        /// <summary>
        /// Serializes AppProgram and writes it to a user-chosen file. Both the outcome message and
        /// the wait for its dismissal happen on the worker thread.
        /// </summary>
        private void ExportApplication()
        {
            string filter = (string)Application.Current.TryFindResource("browse_app_data");

            string fileName = BrowseToSaveFile(filter);

            if (fileName == string.Empty) { return; }
            string w_title = (string)Application.Current.TryFindResource("wait_export_application");
            ShowProgressWithAction(w_title, (ProgressWindow window) =>
            {
                var result = MessageBoxResult.None;

                // Without a wrapper the comparison null == true is false, so data is written
                // without the fourth field.
                var appData = AppProgram.GetData(_kdcReaderWrapper?.IsDBFourthFieldSupported == true);

                // The data is checked before the file is opened, so a null result leaves no empty
                // file behind.
                if (appData == null)
                {
                    string sTitle = (string)Application.Current.TryFindResource("warning");
                    string sError1 = (string)Application.Current.TryFindResource("export_file_fail");

                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        result = MessageBox.Show(this, sError1, sTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }));

                    // The worker, and with it the progress window, stays alive until the user
                    // closes the message box.
                    while (result == MessageBoxResult.None)
                    {
                        Thread.Sleep(100);
                    }
                    return;
                }

                // FileMode.Create creates the file or truncates an existing one before writing.
                using (FileStream fileStream = new FileStream(fileName, System.IO.FileMode.Create))
                {
                    try
                    {
                        string sTitle = (string)Application.Current.TryFindResource("warning");
                        string message = (string)Application.Current.TryFindResource("export_file_done");
                        // Only the file name, without its folder, goes into the success message.
                        string sContent = string.Format(message, System.IO.Path.GetFileName(fileName));

                        fileStream.Write(appData, 0, appData.Length);

                        result = MessageBoxResult.None;
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            result = MessageBox.Show(this, sContent, sTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }));

                        while (result == MessageBoxResult.None)
                        {
                            Thread.Sleep(100);
                        }
                    }
                    catch (Exception)
                    {
                        {
                            string sTitle = (string)Application.Current.TryFindResource("warning");
                            string sError = (string)Application.Current.TryFindResource("export_file_exception");

                            result = MessageBoxResult.None;
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                result = MessageBox.Show(this, sError, sTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            }));
                        }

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
        /// Opens a modal progress window owned by the main window and starts the action on a
        /// BackgroundWorker once the window has loaded. The call returns only after the worker
        /// finishes and the window closes.
        /// </summary>
        private void ShowProgressWithAction(string text, Action<ProgressWindow> action)
        {
            ProgressWindow progressWindow = new ProgressWindow() { Text = text };
            // Starting the worker in Loaded ensures the window exists before the action writes to
            // it.
            progressWindow.Loaded += (object w, RoutedEventArgs args) =>
            {
                var pw = (ProgressWindow)w;
                BackgroundWorker progressWorker = new BackgroundWorker();

                progressWorker.DoWork += (object s, DoWorkEventArgs workerArgs) =>
                {
                    action(pw);
                };

                // The worker was created on the UI thread, so this handler runs there and may
                // close windows and show message boxes directly.
                progressWorker.RunWorkerCompleted += (object s, RunWorkerCompletedEventArgs workerArgs) =>
                {
                    pw.Done = true;
                    pw.Close();
                    // An exception escaping the action arrives here and is shown with its message.
                    if (workerArgs.Error != null)
                    {
                        MessageBox.Show(this, workerArgs.Error.Message, (string)System.Windows.Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                };

                progressWorker.RunWorkerAsync();
            };

            progressWindow.Owner = System.Windows.Application.Current.MainWindow;
            progressWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            // The modal loop keeps the dispatcher running, so the BeginInvoke and Invoke calls
            // posted from the action are executed while this call blocks.
            progressWindow.ShowDialog();
        }

        /// <summary>
        /// Also called directly with null arguments from DownloadAppProgramWithLookup, and neither
        /// argument is used.
        /// </summary>
        private void AppDbSelectFileButton_Click(object sender, RoutedEventArgs e)
        {
            // Passing true means a cancelled dialog does not raise the failure message.
            if (ImportDBLookupFile(true) == false)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    string sTitle = (string)Application.Current.TryFindResource("warning");
                    string stringResource = (string)Application.Current.TryFindResource("import_file_fail");
                    MessageBox.Show(this, stringResource, sTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }));
            }
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            ImportApplication();
        }

        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            ExportApplication();
        }

        private void _btnAppDBLookupDownload_Click(object sender, RoutedEventArgs e)
        {
            DownloadAppProgramWithLookup();
        }

        private void _btnAppDBLookupCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }

    /// <summary>
    /// Converts between a bound integer and its text form.
    /// </summary>
    public class IntToStringConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Formats any value with its default string form; null becomes an empty string.
            return string.Format("{0}", value);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int result = 0;
            // The value is cast to string; text that does not parse as an integer yields 0.
            int.TryParse((string)value, out result);
            return result;
        }
    }

    /// <summary>
    /// Checks a radio-style binding: returns true when the converter parameter equals the name of
    /// the bound MasterSlaveData.Type value.
    /// </summary>
    public class MasterSlaveTypeToBoolConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string parameterEnum = (string)parameter;
            var valueEnum = (MasterSlaveData.Type?)value;

            // A missing parameter or a null value yields false.
            if (parameterEnum != null && valueEnum != null)
            {
                string stringValue = Enum.GetName(typeof(MasterSlaveData.Type), valueEnum);
                // string.Equals compares ordinally and is case-sensitive, so the parameter must
                // match the enum member name exactly.
                return parameterEnum.Equals(stringValue);
            }
            else
            {
                return false;
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertBack is not implemented, so any binding using this converter can only flow
            // from source to target.
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Negates a bool in both directions; the value is unboxed as bool, so a null or non-bool input
    /// throws.
    /// </summary>
    public class InverseBoolConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !((bool)value);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !((bool)value);
        }
    }
}
