/*
 * Shows the application-program settings for one KDC reader wrapper and keeps the reader's
 * application data in the static AppProgram, shared by every instance. ShowDialog stores the
 * wrapper before showing the window. Loaded then enables buttons from the wrapper's capabilities
 * and reads the reader's data on a BackgroundWorker behind a progress window. Each mode button
 * calls CheckAppModeSelected, which re-reads the data and asks before leaving the current mode;
 * only a Yes opens that mode's editor. Import parses a file, asks on a mode mismatch, then loads
 * it and sends it to the reader. Export writes AppProgram's serialized bytes to a file.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;

using ValneNex.ApplicationProgram;
using ValneNex.Common;


namespace ValneNex
{
    /// <summary>
    /// Interaction logic for SettingsApplication.xaml
    /// </summary>
    public partial class SettingsApplication : Window
    {
        #region Public data

        // Properties
        public static ProgramData AppProgram { get; set; } = new ApplicationProgram.ProgramData();

        #endregion

        #region Private data

        /// <summary>
        /// Set only by ShowDialog(owner, wrapper) and cleared on Closing. Loaded dereferences it
        /// without a null check, so the window must be shown through that overload.
        /// </summary>
        private KDCReaderWrapper _kdcReaderWrapper = null;

        #endregion

        #region Initialize

        /// <summary>
        /// Constructor
        /// </summary>
        public SettingsApplication()
        {
            Loaded += SettingsApplication_Loaded;
            Closing += SettingsApplication_Closing;

            InitializeComponent();

            // The window is its own DataContext, so XAML bindings resolve against its members.
            DataContext = this;
        }
        /// <summary>
        /// Windows Form Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SettingsApplication_Loaded(object sender, RoutedEventArgs e)
        {
            // Set
            _btnAppDBLookup.IsEnabled = _kdcReaderWrapper.IsDBLookUpEnabled;
            // Both button states come from the wrapper's capability flags. They are set once when
            // the window loads and are not updated afterwards.
            _btnAppInventory.IsEnabled = _kdcReaderWrapper.IsInventoryEnabled;

            // GetApplicationData runs on a worker thread. The progress window's ShowDialog blocks
            // this handler until the read ends, so AppProgram is filled before the dialog can be
            // used.
            ShowProgressWithAction("Getting Application Data...", (ProgressWindow window) => {
                GetApplicationData();
            });
        }
        /// <summary>
        /// Windows Closing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SettingsApplication_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _kdcReaderWrapper = null;
        }

        /// <summary>
        /// Show dialog (Owner only)
        /// </summary>
        /// <param name="owner"></param>
        public void ShowDialog(Window owner, KDCReaderWrapper kdcReaderWrapper)
        {
            // Set
            Owner = owner;
            _kdcReaderWrapper = kdcReaderWrapper;


            // Show Dialog
            base.ShowDialog();
        }


        /// <summary>
        /// Get ApplicationData
        /// </summary>
        private void GetApplicationData()
        {
            // Reads only when the wrapper, its reader and the connection are all present.
            // Otherwise AppProgram keeps whatever it held, which may be data from an earlier
            // dialog because it is static. Exceptions are swallowed: a failed read leaves
            // AppProgram unchanged, while a failure in SetData comes after Reset.
            try
            {
                // 접속 중인지
                if(_kdcReaderWrapper != null && _kdcReaderWrapper.kdcReader != null && _kdcReaderWrapper.kdcReader.IsConnected() == true)
                {
                    byte[] buf = _kdcReaderWrapper.kdcReader.GetApplicationData();
                    AppProgram.Reset();
                    // The fourth-field flag controls how the bytes are parsed. Import and Export
                    // pass the same flag, and it falls back to false when the wrapper is null.
                    AppProgram.SetData(buf, _kdcReaderWrapper?.IsDBFourthFieldSupported ?? false);
                }
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// Show the Progress while running an Action
        /// </summary>
        /// <param name="text"></param>
        /// <param name="action"></param>
        private void ShowProgressWithAction(string text, System.Action<ProgressWindow> action)
        {
            // Runs action on a BackgroundWorker once the modal progress window has loaded. The
            // completion handler runs on the UI thread and closes the window. It also reports any
            // exception that escaped action in a message box owned by this window.
            var progressWindow = new ProgressWindow()
            {
                Text = text
            };

            progressWindow.Loaded += (object w, RoutedEventArgs args) =>
            {
                ProgressWindow window = (ProgressWindow)w;

                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += (object s, DoWorkEventArgs workerArgs) => { action(window); };
                worker.RunWorkerCompleted += (object s, RunWorkerCompletedEventArgs workerArgs) =>
                {
                    window.Done = true;
                    window.Close();
                    // Errors that escape action arrive here. One example is a failure in the
                    // FileStream constructor in ImportApplication, which sits outside that
                    // method's try block.
                    if(workerArgs.Error != null)
                    {
                        MessageBox.Show(this, workerArgs.Error.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                };
                worker.RunWorkerAsync();
            };

            progressWindow.Owner = Application.Current.MainWindow;
            progressWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            progressWindow.ShowDialog();
        }
        #endregion

        #region Private Mothods
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Brouse and Open file
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string BrowseToOpenFile(string filter)
        {
            // Returns string.Empty when the user cancels or the dialog throws; callers treat an
            // empty result as a cancel.
            string fileName = string.Empty;

            try
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.Multiselect = false;
                dlg.Filter = filter;
                dlg.FileName = string.Empty;
                dlg.CheckPathExists = false;
                // With both checks off, a typed name that does not exist is returned, so
                // ImportApplication checks File.Exists itself.
                dlg.CheckFileExists = false;

                bool? result = dlg.ShowDialog();
                if(result == true)
                {
                    fileName = dlg.FileName;
                }
            }
            catch(Exception)
            {
            }

            return fileName;
        }
        /// <summary>
        /// Brouse and Save file
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        private string BrowseToSaveFile(string filter)
        {
            string fileName = string.Empty;

            try
            {
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.Filter = filter;
                dlg.FileName = string.Empty;
                dlg.CheckPathExists = false;
                // With the checks off, any typed path is returned; ExportApplication then opens it
                // with FileMode.Create.
                dlg.CheckFileExists = false;

                bool? result = dlg.ShowDialog();
                if(result == true)
                {
                    fileName = dlg.FileName;
                }
            }
            catch(Exception)
            {
            }

            return fileName;
        }
        /// <summary>
        /// Import Application
        /// </summary>
        private void ImportApplication()
        {
            // Brouse
            string filter = (string)Application.Current.TryFindResource("browse_app_data");
            string fileName = BrowseToOpenFile(filter);
            if(fileName == string.Empty)
            {
                return;
            }

            // check
            if(File.Exists(fileName) == false)
            {
                string caption = (string)Application.Current.TryFindResource("warning");
                string str = fileName + ": Open failed !!!";
                MessageBox.Show(this, str, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);

                return;
            }


            // Open
            string text = (string)Application.Current.TryFindResource("wait_import_application");
            // Everything in this lambda runs on the worker thread, so all UI work goes through the
            // dispatcher.
            ShowProgressWithAction(text, (ProgressWindow window) =>
            {
                using(var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        // The buffer is sized to the whole file and filled with one Read. For an
                        // empty file Read returns 0, so nothing is parsed or sent and the worker
                        // only sleeps before finishing.
                        byte[] buf = new byte[fs.Length];
                        if(fs.Read(buf, 0, buf.Length) > 0)
                        {
                            // check mode
                            ProgramData prog = new ProgramData();
                            prog.SetDataEx(buf, _kdcReaderWrapper?.IsDBFourthFieldSupported ?? false);
                            if(AppProgram.appMode != prog.appMode)
                            {
                                string title = (string)Application.Current.TryFindResource("warning");
                                string str = (string)Application.Current.TryFindResource("different_app_mode_imported");
                                // The prompt shows the name of AppProgram's current mode, not the
                                // file's.
                                string caption = string.Format(str, AppProgram.appMode.GetName());

                                // MessageBoxResult
                                MessageBoxResult result = MessageBoxResult.None;
                                // The question has to be shown on the UI thread, so BeginInvoke
                                // queues it. This worker thread then polls every 100 ms until
                                // result leaves None. A YesNo box returns only Yes or No, so the
                                // loop ends once the user answers.
                                this.Dispatcher.BeginInvoke(new System.Action(() => {
                                    result = MessageBox.Show(this, caption, title, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                                }));

                                while(result == MessageBoxResult.None)
                                {
                                    Thread.Sleep(100);
                                }

                                // On Yes, or when the modes already match, AppProgram is loaded
                                // from the file and the file's own bytes are sent to the reader
                                // unchanged.
                                if(result == MessageBoxResult.No)
                                {
                                    // Answering No leaves AppProgram and the reader untouched.
                                    // Because it exits the whole lambda, it also skips the 1000 ms
                                    // pause at the end.
                                    return;
                                }
                            }

                            // Set
                            AppProgram.SetData(buf, _kdcReaderWrapper?.IsDBFourthFieldSupported ?? false);

                            // To KDC
                            _kdcReaderWrapper.kdcReader.SetApplicationData(buf);

                            switch(AppProgram.appMode)
                            {
                                case AppMode.OnetimeMasterSlave:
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
                    catch(Exception)
                    {
                        // Parse, load and send failures end here. Invoke waits for the box to be
                        // dismissed before the worker goes on to the pause.
                        string caption = (string)Application.Current.TryFindResource("warning");
                        string message = (string)Application.Current.TryFindResource("import_file_exception");
                        this.Dispatcher.Invoke(new System.Action(() => {
                            MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }));
                    }
                }
                // Runs after the file is closed on every path except the No answer, so the
                // progress window stays up for one more second.
                Thread.Sleep(1000);
            });
        }
        /// <summary>
        /// Export Application
        /// </summary>
        private void ExportApplication()
        {
            // Brouse
            string filter = (string)Application.Current.TryFindResource("browse_app_data");
            string fileName = BrowseToSaveFile(filter);
            if(fileName == string.Empty)
            {
                return;
            }

            // Open
            string text = (string)Application.Current.TryFindResource("wait_export_application");
            ShowProgressWithAction(text, (ProgressWindow window) =>
            {
                // MessageBoxResult
                MessageBoxResult result = MessageBoxResult.None;

                // Export
                byte[] buf = AppProgram.GetData(_kdcReaderWrapper?.IsDBFourthFieldSupported ?? false);
                // A null buffer stops the export before the FileStream is opened, so no file is
                // created or overwritten.
                if(buf == null)
                {
                    string caption = (string)Application.Current.TryFindResource("warning");
                    string message = (string)Application.Current.TryFindResource("export_file_fail");
                    this.Dispatcher.BeginInvoke(new System.Action(() => {
                        result = MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }));

                    // Each box in this lambda is queued with BeginInvoke and then awaited by
                    // polling. The worker, and with it the progress window, stays alive until the
                    // user presses OK.
                    while(result == MessageBoxResult.None)
                    {
                        Thread.Sleep(100);
                    }

                    return;
                }

                // FileMode.Create truncates an existing file on open.
                using(var fs = new FileStream(fileName, FileMode.Create))
                {
                    try
                    {
                        string caption = (string)Application.Current.TryFindResource("warning");
                        string format = (string)Application.Current.TryFindResource("export_file_done");
                        // The success text holds only the file name and is built before writing.
                        // If Write throws, the catch shows the exception message instead.
                        string message = string.Format(format, Path.GetFileName(fileName));

                        fs.Write(buf, 0, buf.Length);

                        this.Dispatcher.BeginInvoke(new System.Action(() => {
                            result = MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Information);
                        }));

                        while(result == MessageBoxResult.None)
                        {
                            Thread.Sleep(100);
                        }

                        return;
                    }
                    catch(Exception)
                    {
                        string caption = (string)Application.Current.TryFindResource("warning");
                        string message = (string)Application.Current.TryFindResource("export_file_exception");

                        this.Dispatcher.BeginInvoke(new System.Action(() => {
                            result = MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }));

                        while(result == MessageBoxResult.None)
                        {
                            Thread.Sleep(100);
                        }

                        return;
                    }
                }
            });
        }

        /// <summary>
        /// Check App Mode Selected
        /// </summary>
        /// <param name="appMode"></param>
        private MessageBoxResult CheckAppModeSelected(AppMode appMode)
        {
            // Starts as Yes, so a reader already in the requested mode opens the editor without a
            // prompt. If something throws before the prompt, the exception is swallowed and Yes is
            // still returned.
            MessageBoxResult result = MessageBoxResult.Yes;
            try
            {
                // Re-reads the data synchronously on the UI thread, without a progress window.
                // When the reader is connected, the comparison below therefore uses the reader's
                // current mode.
                GetApplicationData();

                switch(appMode)
                {
                    case AppMode.OnetimeMasterSlave:
                        {
                            // Either master/slave mode counts as a match. On Yes, the switch sets
                            // OnetimeMasterSlave with masterStart 1, slaveStart 1 and
                            // compareLength 0 and keeps the rest of AppProgram. The default branch
                            // calls Reset instead.
                            if(AppProgram.appMode == AppMode.OnetimeMasterSlave || AppProgram.appMode == AppMode.ContinuousMasterSlave)
                            {
                                break;
                            }
                            else
                            {
                                string title = (string)Application.Current.TryFindResource("warning");
                                string caption = (string)Application.Current.TryFindResource("different_app_mode_selected");
                                string message = string.Format(caption, AppProgram.appMode.GetName());
                                result = MessageBox.Show(this, message, title, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                                if(result == MessageBoxResult.Yes)
                                {
                                    AppProgram.appMode = AppMode.OnetimeMasterSlave;
                                    AppProgram.masterSlave.masterStart = 1;
                                    AppProgram.masterSlave.slaveStart = 1;
                                    AppProgram.masterSlave.compareLength = 0;
                                }
                            }
                        }
                        break;
                    default:
                        {
                            // On a mismatch, Yes resets AppProgram before the editor opens; No is
                            // returned to the caller and the editor stays closed.
                            if(AppProgram.appMode != appMode)
                            {
                                string title = (string)Application.Current.TryFindResource("warning");
                                string caption = (string)Application.Current.TryFindResource("different_app_mode_selected");
                                string message = string.Format(caption, AppProgram.appMode.GetName());
                                result = MessageBox.Show(this, message, title, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                                if(result == MessageBoxResult.Yes)
                                {
                                    AppProgram.Reset();
                                }
                            }
                        }
                        break;
                }
            }
            catch(Exception)
            {
            }

            return result;
        }
        #endregion

        #region Event Handling
        private void _btnAppGeneration_Click(object sender, RoutedEventArgs e)
        {
            // Set
            if(CheckAppModeSelected(AppMode.AppGenerate) == MessageBoxResult.Yes)
            {
                // Window
                AppGeneration win = new AppGeneration();
                // Only a Yes from CheckAppModeSelected reaches this line; each mode button below
                // repeats the same gate with its own mode.
                win.ShowDialog(this, _kdcReaderWrapper);
            }
        }
        private void _btnAppDBLookup_Click(object sender, RoutedEventArgs e)
        {
            if(CheckAppModeSelected(AppMode.DBLookup) == MessageBoxResult.Yes)
            {
                // Window
                AppDBLookup win = new AppDBLookup();
                win.ShowDialog(this, _kdcReaderWrapper);
            }
        }
        private void _btnAppMasterSlave_Click(object sender, RoutedEventArgs e)
        {
            if(CheckAppModeSelected(AppMode.OnetimeMasterSlave) == MessageBoxResult.Yes)
            {
                // Window
                AppMasterSlave win = new AppMasterSlave();
                win.ShowDialog(this, _kdcReaderWrapper);
            }
        }
        private void _btnAppPickBIN_Click(object sender, RoutedEventArgs e)
        {
            if(CheckAppModeSelected(AppMode.PickBin) == MessageBoxResult.Yes)
            {
                // Window
                AppPickBin win = new AppPickBin();
                win.ShowDialog(this, _kdcReaderWrapper);
            }
        }
        private void _btnAppInventory_Click(object sender, RoutedEventArgs e)
        {
            // Inventory is checked against InventoryWithoutDB. Example: a reader in
            // InventoryWithDB does not match, so the user is asked before the editor opens.
            if(CheckAppModeSelected(AppMode.InventoryWithoutDB) == MessageBoxResult.Yes)
            {
                // Window
                AppInventory win = new AppInventory();
                win.ShowDialog(this, _kdcReaderWrapper);
            }
        }
        private void _btnAppImport_Click(object sender, RoutedEventArgs e)
        {
            // Import file
            ImportApplication();
        }
        private void _btnAppExport_Click(object sender, RoutedEventArgs e)
        {
            // Export file
            ExportApplication();
        }
        private void _btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion
    }
}
