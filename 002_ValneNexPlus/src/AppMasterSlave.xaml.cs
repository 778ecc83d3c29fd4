/*
 * A WPF dialog that edits, imports, exports and sends to a connected reader a master/slave
 * application program held in a ProgramData object. The constructor takes the program from
 * SettingsApplication and forces its mode to one of the two master/slave modes, and the radio
 * button handler later switches between those two. The caller must open the dialog through
 * ShowDialog(owner, wrapper) so the reader wrapper is set before any button runs; closing clears
 * it again. Import, export and download do their work on a background thread through
 * ShowProgressWithAction, and they hand message boxes and the final Close back to the UI
 * dispatcher.
 */
using ValneNex.ApplicationProgram;
using ValneNex.Common;
using ElnoTra.KDC.SDK;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;

namespace ValneNex
{
    /// <summary>
    /// AppMasterSlave.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AppMasterSlave : Window
    {
        /// <summary>
        /// The initial instance is replaced in the constructor by SettingsApplication.AppProgram,
        /// and this property is what the XAML reaches through DataContext and what download and
        /// export serialise.
        /// </summary>
        public ProgramData AppProgram { get; set; } = new ProgramData();

        /// <summary>
        /// Set only by ShowDialog(owner, wrapper) and cleared on closing; DownloadAppProgram reads
        /// its kdcReader without a null check, so the dialog must be opened through that overload.
        /// </summary>
        private KDCReaderWrapper _kdcReaderWrapper;

        public AppMasterSlave()
        {
            AppProgram = SettingsApplication.AppProgram;

            // For example, a stored mode of PickBin becomes OnetimeMasterSlave, so the dialog
            // always starts in one of its two modes.
            if(AppProgram.appMode != ApplicationProgram.AppMode.OnetimeMasterSlave
                && AppProgram.appMode != ApplicationProgram.AppMode.ContinuousMasterSlave)
            {
                AppProgram.appMode = ApplicationProgram.AppMode.OnetimeMasterSlave;
            }

            // Handlers are attached before InitializeComponent, and DataContext is set last so
            // XAML bindings resolve against this window and its AppProgram.
            Loaded += AppMasterSlave_Loaded;
            Closing += AppMasterSlave_Closing;
            InitializeComponent();
            DataContext = this;
        }
        
        void AppMasterSlave_Loaded(object sender, RoutedEventArgs e)
        {

        }

        void AppMasterSlave_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Drops the reference to the reader wrapper so a closed dialog keeps no link to the
            // reader.
            _kdcReaderWrapper = null;
        }

        /// <summary>
        /// Overload of Window.ShowDialog that sets the owner and reader wrapper before entering the
        /// modal loop; it blocks until the dialog closes.
        /// </summary>
        public void ShowDialog(Window owner, KDCReaderWrapper kdcReaderWrapper)
        {
            Owner = owner;
            _kdcReaderWrapper = kdcReaderWrapper;
            ShowDialog();
        }

        void GetMasterSlaveData(Object obj)
        {
        }

        private void DownloadAppProgram()
        {
            KDCReader kdcReader = _kdcReaderWrapper.kdcReader;
            // Resource strings are read here on the UI thread before the work is handed to the
            // background thread.
            string waitText = (string)Application.Current.TryFindResource("wait_progress");
            string success = (string)Application.Current.TryFindResource("upload_app_data_done");
            string fail = (string)Application.Current.TryFindResource("upload_app_data_fail");
            ShowProgressWithAction(waitText, (progressWindow) =>
            {
                // Both a connected reader and a program are required; otherwise the progress text
                // switches to the failure string and nothing is sent.
                if ((kdcReader?.IsConnected() ?? false) && AppProgram != null)
                {
                    try
                    {
                        // The serialised layout depends on IsDBFourthFieldSupported, which is
                        // treated as false when the wrapper is null.
                        byte[] data = AppProgram.GetData(_kdcReaderWrapper?.IsDBFourthFieldSupported ?? false);
                        kdcReader.SetApplicationData(data);
                        progressWindow.Text = success;

                        // The program is stored back into settings only after SetApplicationData
                        // returns without throwing.
                        SettingsApplication.AppProgram = AppProgram;
                    }
                    catch (IndexOutOfRangeException ie)
                    {
                        progressWindow.Text = fail;
                    }
                }
                else
                {
                    progressWindow.Text = progressWindow.Text = fail;
                }
                // Keeps the result text on screen for a second before the progress window closes.
                Thread.Sleep(1000);

                // This lambda runs on the worker thread, so Close is queued to the dispatcher; the
                // dialog closes after every download attempt, whatever the outcome.
                Dispatcher.BeginInvoke(new Action(() => { Close(); }));
            });
        }

        /// <summary>
        /// Returns an empty string when the user cancels or the dialog throws, and callers treat
        /// empty as cancel; ShowDialog returns bool?, so comparing with true treats null like
        /// false.
        /// </summary>
        private string BrowseToOpenFile(string filter)
        {
            string fileName = string.Empty;
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();

                openFileDialog.Multiselect = false;

                openFileDialog.Filter = filter;

                openFileDialog.FileName = string.Empty;
                // The dialog accepts any typed name without checks, so ImportApplication tests
                // File.Exists itself.
                openFileDialog.CheckPathExists = false;
                openFileDialog.CheckFileExists = false;

                if (true == openFileDialog.ShowDialog())
                {
                    fileName = openFileDialog.FileName;
                }
            }
            catch (Exception ex)
            {

            }

            return fileName;
        }

        private void ImportApplication()
        {
            string fileExt = (string)Application.Current.TryFindResource("browse_app_data");
            string fileName = BrowseToOpenFile(fileExt);
            if(fileName == string.Empty)
            {
                return;
            }

            if (File.Exists(fileName))
            {
                string waitText = (string)Application.Current.TryFindResource("wait_import_application");
                ShowProgressWithAction(waitText, (progressWindow) =>
                {
                    using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        try
                        {
                            // The whole file is read with one Read call; an empty file reads 0
                            // bytes and leaves the program unchanged.
                            byte[] data = new byte[fileStream.Length];
                            if (fileStream.Read(data, 0, data.Length) > 0)
                            {
                                // The file is first parsed into a throwaway program so its mode
                                // can be compared without touching AppProgram.
                                ProgramData newProgram = new ProgramData();
                                newProgram.SetDataEx(data, _kdcReaderWrapper?.IsDBFourthFieldSupported ?? false);

                                // For example, a file holding DBLookup while this dialog is in
                                // ContinuousMasterSlave triggers a Yes/No warning naming the
                                // current mode.
                                if(AppProgram.appMode != newProgram.appMode)
                                {
                                    string caption = (string)Application.Current.TryFindResource("warning");
                                    string message
                                        = String.Format((string)Application.Current.TryFindResource("different_app_mode_imported"), AppProgram.appMode.GetName());
                                    
                                    // None serves as the not-yet-answered marker: the worker polls
                                    // every 100 ms until the UI-thread message box writes the
                                    // button into this captured variable.
                                    MessageBoxResult result = MessageBoxResult.None;
                                    Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        result = MessageBox.Show(this, message, caption, MessageBoxButton.YesNo,
                                                                        MessageBoxImage.Warning);
                                    }));

                                    while (result == MessageBoxResult.None)
                                    {
                                        Thread.Sleep(100);
                                    }

                                    if (result == MessageBoxResult.No)
                                    {
                                        // Answering No leaves AppProgram as it was and returns
                                        // from the action early, skipping the one-second pause
                                        // below.
                                        return;
                                    }
                                }

                                // On Yes, or when the modes match, the same bytes are parsed
                                // again, this time into the live AppProgram.
                                AppProgram.SetData(data, _kdcReaderWrapper?.IsDBFourthFieldSupported ?? false);
                                switch (AppProgram.appMode)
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
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            string caption = (string)Application.Current.TryFindResource("warning");
                            string message = (string)Application.Current.TryFindResource("import_file_exception");
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            }));
                        }
                    }
                    // Keeps the progress window up for at least a second after the import
                    // finishes.
                    Thread.Sleep(1000);
                });
            }
            else
            {
                // This branch runs on the UI thread, so the message box is shown directly.
                string caption = (string)Application.Current.TryFindResource("warning");
                string message = fileName + ": Open failed !!!";
                MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);

            }
        }

        /// <summary>
        /// Same contract as BrowseToOpenFile: an empty string means the user cancelled or the
        /// dialog failed.
        /// </summary>
        private string BrowseToSaveFile(string filter)
        {
            string fileName = string.Empty;
            try
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();

                saveFileDialog.Filter = filter;

                saveFileDialog.FileName = string.Empty;
                saveFileDialog.CheckPathExists = false;
                saveFileDialog.CheckFileExists = false;

                if (true == saveFileDialog.ShowDialog())
                {
                    fileName = saveFileDialog.FileName;
                }
            }
            catch (Exception ex)
            {

            }

            return fileName;
        }

        private void ExportApplication()
        {
            string fileExt = (string)Application.Current.TryFindResource("browse_app_data");
            string fileName = BrowseToSaveFile(fileExt);
            if(fileName == string.Empty)
            {
                return;
            }

            string waitText = (string)Application.Current.TryFindResource("wait_export_application");
            ShowProgressWithAction(waitText, (progressWindow) =>
            {
                MessageBoxResult result = MessageBoxResult.None;
                // Uses the same field flag as download, so an exported file has the layout the
                // connected reader gets.
                byte[] data = AppProgram.GetData(_kdcReaderWrapper?.IsDBFourthFieldSupported ?? false);
                // A null result means there is nothing to write; the check comes before the file
                // is opened, so an existing file is left intact.
                if (data == null)
                {
                    string caption = (string)Application.Current.TryFindResource("warning");
                    string message = (string)Application.Current.TryFindResource("export_file_fail");

                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        result = MessageBox.Show(this, message, caption, MessageBoxButton.OK,
                                                        MessageBoxImage.Warning);
                    }));

                    while (result == MessageBoxResult.None)
                    {
                        Thread.Sleep(100);
                    }

                    return;
                }

                // FileMode.Create creates the file or truncates an existing one before writing.
                using (FileStream fileStream = new FileStream(fileName, FileMode.Create))
                {
                    try
                    {
                        string caption = (string)Application.Current.TryFindResource("warning");
                        string message = String.Format((string)Application.Current.TryFindResource("export_file_done"), Path.GetFileName(fileName));
                        fileStream.Write(data, 0, data.Length);

                        // The marker is reset before each wait so the loop blocks until this
                        // particular message box returns.
                        result = MessageBoxResult.None;
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            result = MessageBox.Show(this
                                                    , message
                                                    , caption
                                                    , MessageBoxButton.OK
                                                    , MessageBoxImage.Information);
                        }));

                        while (result == MessageBoxResult.None)
                        {
                            Thread.Sleep(100);
                        }

                        return;
                    }
                    catch (Exception ex)
                    {
                        {
                            string caption = (string)Application.Current.TryFindResource("warning");
                            string message = (string)Application.Current.TryFindResource("export_file_exception");

                            result = MessageBoxResult.None;
                            Dispatcher.BeginInvoke(new Action(() =>
                            {
                                result = MessageBox.Show(this, message, caption, MessageBoxButton.OK,
                                                                MessageBoxImage.Warning);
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
        /// The work starts in the progress window's Loaded handler, so the window is on screen
        /// before the action runs, and ShowDialog blocks the caller until RunWorkerCompleted closes
        /// it.
        /// </summary>
        private void ShowProgressWithAction(string text, Action<ProgressWindow> action)
        {
            ProgressWindow window = new ProgressWindow()
            {
                Text = text
            };
            window.Loaded += (w, args) =>
            {
                ProgressWindow pw = (ProgressWindow)w;

                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += (s, workerArgs) =>
                {
                    action.Invoke(pw);
                };
                // The worker is created on the UI thread inside Loaded, so this completion handler
                // runs there and may close windows and show message boxes.
                worker.RunWorkerCompleted += (s, workerArgs) =>
                {
                    // Done is set before Close is called on the progress window.
                    pw.Done = true;
                    pw.Close();
                    // Exceptions the action does not catch arrive here as Error and are shown with
                    // the warning caption.
                    if (workerArgs.Error != null)
                    {
                        MessageBox.Show(this, workerArgs.Error.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                };
                worker.RunWorkerAsync();
            };
            // The progress window is centred on the application's main window, not on this dialog.
            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
        }

        /// <summary>
        /// Compares the event's original source with the two named controls; an event from any
        /// other source leaves the mode unchanged.
        /// </summary>
        void AppMasterSlaveRoutedEventHandler(object sender, RoutedEventArgs e)
        {
            if(e.OriginalSource == _appMasterSlaveOnetime)
            {
                AppProgram.appMode = ApplicationProgram.AppMode.OnetimeMasterSlave;
            }
            else if (e.OriginalSource == _appMasterSlaveContinuous)
            {
                AppProgram.appMode = ApplicationProgram.AppMode.ContinuousMasterSlave;
            }
        }

        private void _btnAppMasterSlaveImport_Click(object sender, RoutedEventArgs e)
        {
            ImportApplication();
        }

        private void _btnAppMasterSlaveExport_Click(object sender, RoutedEventArgs e)
        {
            ExportApplication();
        }


        private void _btnAppMasterSlaveDownload_Click(object sender, RoutedEventArgs e)
        {
            DownloadAppProgram();
        }

        /// <summary>
        /// Closes without sending anything to the reader.
        /// </summary>
        private void _btnAppMasterSlaveCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
