/*
 * Edits the pick-bin application program and moves it between the window, a file and a connected
 * reader. The constructor loads the program from SettingsApplication and forces its mode to
 * PickBin. ShowDialog(owner, wrapper) supplies the reader wrapper that the symbol pickers,
 * download, import and export all read. Slow work goes through ShowProgressWithAction, which opens
 * a modal ProgressWindow and runs the action on a BackgroundWorker once that window has loaded.
 * Worker code queues message boxes to the Dispatcher and then polls a shared result variable until
 * the user answers. A successful download writes the program back to SettingsApplication and
 * closes this window.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

using Microsoft.Win32;

using ElnoTra.KDC.SDK;

using ValneNex.Common;
using ValneNex.ApplicationProgram;

namespace ValneNex
{
    public partial class AppPickBin : Window
    {
        /// <summary>
        /// The initializer's value is always replaced in the constructor by the program held in
        /// SettingsApplication.
        /// </summary>
        public ProgramData AppProgram { get; set; } = new ProgramData();

        /// <summary>
        /// Set only by ShowDialog(Window, KDCReaderWrapper) and cleared on closing; the symbol
        /// handler and DownloadAppProgram read kdcReader from it directly, so the window must be
        /// opened through that overload.
        /// </summary>
        private KDCReaderWrapper _kdcReaderWrapper = null;

        public AppPickBin()
        {
            AppProgram = SettingsApplication.AppProgram;
            // Whatever mode the stored program had, this window edits it as a pick-bin program;
            // import compares files against this mode.
            AppProgram.appMode = AppMode.PickBin;

            this.Loaded += AppPickBin_Loaded;
            this.Closing += AppPickBin_Closing;
            InitializeComponent();

            // Bindings in the XAML resolve against the window itself, so they can reach AppProgram
            // and its pickBin fields.
            this.DataContext = this;
        }

        private void AppPickBin_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void AppPickBin_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _kdcReaderWrapper = null;
        }

        /// <summary>
        /// Records the owner and the reader wrapper, then blocks in the modal ShowDialog until the
        /// window closes.
        /// </summary>
        public void ShowDialog(Window owner, KDCReaderWrapper kdcReaderWrapper)
        {
            this.Owner = owner;
            _kdcReaderWrapper = kdcReaderWrapper;

            ShowDialog();
        }

        private void GetPickBinData(object obj)
        {

        }

        /// <summary>
        /// Serializes AppProgram, sends it to the reader on a worker thread and closes the window
        /// about a second later, whether the send succeeded or failed.
        /// </summary>
        private void DownloadAppProgram()
        {
            // The reader is taken from the wrapper on the UI thread, before the worker starts.
            KDCReader reader = _kdcReaderWrapper.kdcReader;

            string strWait = (string)Application.Current.TryFindResource("wait_progress");
            string strDone = (string)Application.Current.TryFindResource("upload_app_data_done");
            string strFail = (string)Application.Current.TryFindResource("upload_app_data_fail");

            ShowProgressWithAction(strWait, window =>
            {
                // A missing or disconnected reader, or a null program, skips the send and shows
                // the failure text.
                if ((reader?.IsConnected() ?? false) && AppProgram != null)
                {
                    try
                    {
                        // The fourth-field flag selects the byte layout GetData produces; import
                        // and export read the same flag, so files match what this reader accepts.
                        bool isFourfold = _kdcReaderWrapper?.IsDBFourthFieldSupported ?? false;
                        byte[] data = AppProgram.GetData(isFourfold);

                        reader.SetApplicationData(data);
                        window.Text = strDone;

                        // The program is stored back into settings only after SetApplicationData
                        // returns without throwing.
                        SettingsApplication.AppProgram = AppProgram;
                    }
                    catch (IndexOutOfRangeException)
                    {
                        window.Text = strFail;
                    }
                }
                else
                {
                    window.Text = window.Text = strFail;
                }

                // Keeps the done or fail text visible for about a second before the window closes.
                Thread.Sleep(1000);
                // Close has to run on the UI thread, so it is queued with BeginInvoke from the
                // worker.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Close();
                }));
            });
        }

        /// <summary>
        /// Returns the chosen path, or an empty string if the user cancels or the dialog throws.
        /// </summary>
        private string BrowseToOpenFile(string filter)
        {
            string fileName = string.Empty;

            try
            {
                OpenFileDialog dlg = new OpenFileDialog();

                dlg.Multiselect = false;
                dlg.Filter = filter;
                dlg.FileName = string.Empty;
                dlg.CheckPathExists = false;
                // Existence is not checked here; ImportApplication tests File.Exists itself and
                // warns.
                dlg.CheckFileExists = false;

                if (dlg.ShowDialog() == true)
                {
                    fileName = dlg.FileName;
                }
            }
            catch (Exception) { }

            return fileName;
        }

        private void ImportApplication()
        {
            string filter = (string)Application.Current.TryFindResource("browse_app_data");
            string fileName = BrowseToOpenFile(filter);

            // An empty name means the dialog was cancelled or failed.
            if (fileName == string.Empty) { return; }

            if (File.Exists(fileName) == false)
            {
                string caption = (string)Application.Current.TryFindResource("warning");
                string message = fileName + ": Open failed !!!";

                MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            string strWait = (string)Application.Current.TryFindResource("wait_import_application");

            // Reads the file on the worker thread. If the FileStream constructor throws, it does
            // so outside the inner try, so the RunWorkerCompleted handler reports it.
            ShowProgressWithAction(strWait, window =>
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        // The whole file is buffered in one read. An empty file returns 0 bytes,
                        // so nothing is imported and no message is shown.
                        byte[] buffer = new byte[fs.Length];

                        if (fs.Read(buffer, 0, buffer.Length) > 0)
                        {
                            // A scratch ProgramData is parsed first, only to learn the file's mode
                            // before AppProgram is touched.
                            ProgramData appProgram = new ProgramData();
                            bool isFourfold = _kdcReaderWrapper?.IsDBFourthFieldSupported ?? false;
                            appProgram.SetDataEx(buffer, isFourfold);

                            if (AppProgram.appMode != appProgram.appMode)
                            {
                                string caption = (string)Application.Current.TryFindResource("warning");
                                string strMessage = (string)Application.Current.TryFindResource("different_app_mode_imported");
                                string message = string.Format(strMessage, AppProgram.appMode.GetName());

                                // The worker queues the question to the UI thread and spins until
                                // result changes. A Yes/No box never returns None, so the loop
                                // ends once the user answers.
                                MessageBoxResult result = MessageBoxResult.None;
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    result = MessageBox.Show(this, message, caption, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                                }));

                                while (result == MessageBoxResult.None)
                                {
                                    Thread.Sleep(100);
                                }

                                // Answering No leaves AppProgram exactly as it was.
                                if (result == MessageBoxResult.No) { return; }
                            }


                            isFourfold = _kdcReaderWrapper?.IsDBFourthFieldSupported ?? false;
                            // When the modes match or the user answered Yes, the buffer is loaded
                            // into AppProgram. This uses SetData rather than the SetDataEx used
                            // for the probe.
                            AppProgram.SetData(buffer, isFourfold);

                            // Every mode case is empty, so the mode read from the file causes no
                            // extra work here.
                            switch (AppProgram.appMode)
                            {
                                case AppMode.OnetimeMasterSlave: break;
                                case AppMode.ContinuousMasterSlave: break;
                                case AppMode.PickBin: break;
                                case AppMode.DBLookup: break;
                                case AppMode.InventoryWithoutDB: break;
                                case AppMode.InventoryWithDB: break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        string caption = (string)Application.Current.TryFindResource("warning");
                        string message = (string)Application.Current.TryFindResource("import_file_exception");
                        // Invoke blocks the worker until the box is dismissed, with the same
                        // effect as the polling used elsewhere.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }));
                    }
                }

                // Keeps the progress window up for about a second after the import finishes.
                Thread.Sleep(1000);
            });
        }

        /// <summary>
        /// Returns the chosen save path, or an empty string if the user cancels or the dialog
        /// throws.
        /// </summary>
        private string BrowseToSaveFile(string filter)
        {
            string fileName = string.Empty;

            try
            {
                SaveFileDialog dlg = new SaveFileDialog();

                dlg.Filter = filter;
                dlg.FileName = "";
                dlg.CheckPathExists = false;
                dlg.CheckFileExists = false;

                if (dlg.ShowDialog() == true)
                {
                    fileName = dlg.FileName;
                }
            }
            catch (Exception) { }

            return fileName;
        }

        private void ExportApplication()
        {
            string filter = (string)Application.Current.TryFindResource("browse_app_data");
            string fileName = BrowseToSaveFile(filter);

            if (fileName == string.Empty) { return; }

            string strWait = (string)Application.Current.TryFindResource("wait_export_application");

            ShowProgressWithAction(strWait, window =>
            {
                MessageBoxResult result = MessageBoxResult.None;
                bool isFourfold = _kdcReaderWrapper?.IsDBFourthFieldSupported ?? false;
                // Serializes with the same fourth-field flag used for download, so the exported
                // file uses the reader's layout.
                byte[] data = AppProgram.GetData(isFourfold);

                // A null result from GetData is reported, and no file is created or truncated.
                if (data == null)
                {
                    string caption = (string)Application.Current.TryFindResource("warning");
                    string message = (string)Application.Current.TryFindResource("export_file_fail");
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        result = MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }));

                    while (result == MessageBoxResult.None)
                    {
                        Thread.Sleep(100);
                    }

                    return;
                }

                // FileMode.Create overwrites an existing file of the same name.
                using (FileStream fs = new FileStream(fileName, FileMode.Create))
                {
                    try
                    {
                        // The confirmation text is prepared before writing; if Write throws, the
                        // catch shows the exception message instead.
                        string caption = (string)Application.Current.TryFindResource("warning");
                        string strMessage = (string)Application.Current.TryFindResource("export_file_done");
                        string message = string.Format(strMessage, Path.GetFileName(fileName));

                        fs.Write(data, 0, data.Length);

                        // Reset so that the poll below waits for this box and not an earlier one.
                        result = MessageBoxResult.None;
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            result = MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Information);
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
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            result = MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                        }));

                        while (result == MessageBoxResult.None)
                        {
                            Thread.Sleep(100);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Blocks the caller in a modal ProgressWindow while action runs on a BackgroundWorker. The
        /// worker starts from Loaded, so the progress window is already shown when the action
        /// begins.
        /// </summary>
        private void ShowProgressWithAction(string text, Action<ProgressWindow> action)
        {
            ProgressWindow progressWindow = new ProgressWindow { Text = text };

            progressWindow.Loaded += (w, args) =>
            {
                ProgressWindow pw = (ProgressWindow)w;
                BackgroundWorker worker = new BackgroundWorker();

                // don't call UI related APIs here, otherwise there will be a core in runtime.
                worker.DoWork += (s, workerArgs) =>
                {
                    action(pw);
                };

                // The worker was created on the UI thread, so this handler runs there. That makes
                // Close and MessageBox safe to call here. Exceptions that escape the action arrive
                // in workerArgs.Error.
                worker.RunWorkerCompleted += (s, workerArgs) =>
                {
                    pw.Done = true;
                    pw.Close();
                    if (workerArgs.Error != null)
                    {
                        MessageBox.Show(this, workerArgs.Error.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                };

                worker.RunWorkerAsync();
            };

            // The progress window is owned by the application's main window, not by this dialog.
            progressWindow.Owner = Application.Current.MainWindow;
            progressWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            progressWindow.ShowDialog();
        }

        /// <summary>
        /// One handler serves the three symbol buttons and tells them apart by OriginalSource. Each
        /// button edits a symbol and symbol2 pair together.
        /// </summary>
        private void AppPickBinRoutedEventHandler(object sender, RoutedEventArgs e)
        {
            SymbolSettings symbolSettings = null;

            if (e.OriginalSource == _appSelectIdSymbol)
            {
                // The dialog receives the current pair plus the reader's 2D-model and HanXin
                // flags.
                symbolSettings = new SymbolSettings(AppProgram.pickBin.idSymbol, AppProgram.pickBin.idSymbol2, _kdcReaderWrapper.kdcReader.IsModel2D(), _kdcReaderWrapper.IsHanXinEnabled);

                // The pair is written back only when the dialog returns true; cancelling keeps the
                // old values.
                if (symbolSettings.ShowDialog() == true)
                {
                    AppProgram.pickBin.idSymbol = symbolSettings.symbol.symbol;
                    AppProgram.pickBin.idSymbol2 = symbolSettings.symbol.symbol2;
                }
            }
            else if (e.OriginalSource == _appSelectPickSymbol)
            {
                symbolSettings = new SymbolSettings(AppProgram.pickBin.pickSymbol, AppProgram.pickBin.pickSymbol2, _kdcReaderWrapper.kdcReader.IsModel2D(), _kdcReaderWrapper.IsHanXinEnabled);

                if (symbolSettings.ShowDialog() == true)
                {
                    AppProgram.pickBin.pickSymbol = symbolSettings.symbol.symbol;
                    AppProgram.pickBin.pickSymbol2 = symbolSettings.symbol.symbol2;
                }
            }
            else if(e.OriginalSource == _appSelectBinSymbol)
            {
                symbolSettings = new SymbolSettings(AppProgram.pickBin.binSymbol, AppProgram.pickBin.binSymbol2, _kdcReaderWrapper.kdcReader.IsModel2D(), _kdcReaderWrapper.IsHanXinEnabled);

                if (symbolSettings.ShowDialog() == true)
                {
                    AppProgram.pickBin.binSymbol = symbolSettings.symbol.symbol;
                    AppProgram.pickBin.binSymbol2 = symbolSettings.symbol.symbol2;
                }
            }
        }

        private void _btnAppPickBinImport_Click(object sender, RoutedEventArgs e)
        {
            ImportApplication();
        }

        private void _btnAppPickBinExport_Click(object sender, RoutedEventArgs e)
        {
            ExportApplication();
        }

        private void _btnAppPickBinDownload_Click(object sender, RoutedEventArgs e)
        {
            DownloadAppProgram();
        }

        /// <summary>
        /// Closes without downloading; symbol edits already written into AppProgram are not sent to
        /// the reader.
        /// </summary>
        private void _btnAppPickBinCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
