/*
 * Edits an application program (a ProgramData taken from SettingsApplication and switched to
 * AppGenerate mode) and moves it between a file, the window's bindings and a connected KDC reader.
 * The reader wrapper arrives through the ShowDialog(owner, wrapper) overload and is cleared when
 * the window closes. Import, export and download each run their work through
 * ShowProgressWithAction, which shows a modal progress window and runs the work on a
 * BackgroundWorker thread. That worker code reaches the UI only through Dispatcher calls, and it
 * waits for message boxes by polling a captured result variable. The checkbox handlers keep the
 * three steps' flags consistent when a step is switched off.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Shapes = System.Windows.Shapes;
using ValneNex.Common;
using ElnoTra.KDC.SDK;
using ValneNex.ApplicationProgram;
using System.Windows.Media.Animation;

namespace ValneNex
{
    /// <summary>
    /// Interaction logic for AppGeneration.xaml
    /// </summary>
    public partial class AppGeneration : Window
    {
        /// <summary>
        /// Set only by the ShowDialog overload and nulled in Closing. The filter button returns
        /// early when it is null, but DownloadAppProgram dereferences it directly, so a download
        /// needs the window to have been opened with a wrapper.
        /// </summary>
        private KDCReaderWrapper _kdcReaderWrapper;

        /// <summary>
        /// The initializer is replaced in the constructor. XAML bindings reach this property
        /// because DataContext is the window itself.
        /// </summary>
        public ProgramData AppProgram { get; set; } = new ProgramData();

        public AppGeneration()
        {
            // Takes the program held by SettingsApplication and marks it as being generated. A
            // successful download writes AppProgram back to SettingsApplication.
            AppProgram = SettingsApplication.AppProgram;
            AppProgram.appMode = AppMode.AppGenerate;

            Loaded += AppGeneration_Loaded;
            Closing += AppGeneration_Closing;

            InitializeComponent();

            // Setting DataContext to this lets bindings in the XAML resolve paths such as
            // AppProgram against this window.
            DataContext = this;
        }

        private void AppGeneration_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void AppGeneration_Closing(object sender, CancelEventArgs e)
        {
            // Drops the reader reference on close, so a handler that runs later finds no wrapper
            // and a reused instance needs the ShowDialog overload again.
            _kdcReaderWrapper = null;
        }

        /// <summary>
        /// Stores owner and wrapper before the blocking ShowDialog call, so every handler that runs
        /// while the window is open sees the wrapper. The method returns only after the window
        /// closes.
        /// </summary>
        public void ShowDialog(Window owner, KDCReaderWrapper kdcReaderWrapper)
        {
            Owner = owner;
            _kdcReaderWrapper = kdcReaderWrapper;
            ShowDialog();
        }

        private void GetApplicationData(Object obj)
        {
            try
            {
                ProgressWindow window = (ProgressWindow)obj;

                string kdcNotConnected = (string)App.Current.TryFindResource("no_kdc_connected");
                string textProgress = (string)App.Current.TryFindResource("wait_progress");
                string loadSuccess = (string)App.Current.TryFindResource("load_app_data_done");
                string loadFail = (string)App.Current.TryFindResource("load_app_data_fail");

                if (_kdcReaderWrapper != null)
                {
                    KDCReader kdcReader = _kdcReaderWrapper.kdcReader;
                    if (kdcReader != null && kdcReader.IsConnected())
                    {
                        byte[] buffer = kdcReader.GetApplicationData();

                        AppProgram.SetData(buffer, _kdcReaderWrapper?.IsDBFourthFieldSupported ?? false);

                        if (buffer != null)
                        {
                            Dispatcher.BeginInvoke((Action)(() =>
                            {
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

                                window.Text = loadSuccess;
                            }));
                        }
                        else
                        {
                            window.Text = loadFail;
                        }
                    }
                    else
                    {
                        window.Text = kdcNotConnected;
                    }
                }
                else
                {
                    window.Text = kdcNotConnected;
                }

                Thread.Sleep(1000);
            }
            catch (Exception ex)
            {
                ((ProgressWindow)obj).Text = ex.Message;
                Thread.Sleep(1000);
            }
        }

        private void DownloadAppProgram()
        {
            // Read on the UI thread before the worker starts. The lambda then uses this local copy
            // together with the wrapper field.
            KDCReader kdcReader = _kdcReaderWrapper.kdcReader;

            string textProgress = (string)App.Current.TryFindResource("wait_progress");
            string textSuccess = (string)App.Current.TryFindResource("upload_app_data_done");
            string textFail = (string)App.Current.TryFindResource("upload_app_data_fail");

            ShowProgressWithAction(textProgress, (ProgressWindow window) => 
            {
                // With no connected reader or no program, nothing is sent and the fail text is
                // shown.
                if (kdcReader != null && kdcReader.IsConnected() && AppProgram != null)
                {
                    try
                    {
                        // Every GetData, SetData and SetDataEx call in this class passes the
                        // wrapper's IsDBFourthFieldSupported flag, or false when there is no
                        // wrapper.
                        byte[] buffer = AppProgram.GetData(_kdcReaderWrapper?.IsDBFourthFieldSupported ?? false);
                        kdcReader.SetApplicationData(buffer);

                        window.Text = textSuccess;

                        // SettingsApplication is updated only after SetApplicationData returned
                        // without throwing.
                        SettingsApplication.AppProgram = AppProgram;
                    }
                    catch (IndexOutOfRangeException ) 
                    {
                        window.Text = textFail;
                    }
                }
                else
                {
                    window.Text = window.Text = textFail;
                }

                // Keeps the result text visible for one second. The dialog is then closed through
                // the Dispatcher because this code runs on the worker thread.
                Thread.Sleep(1000);
                Dispatcher.BeginInvoke((Action)(() => Close()));
            });
        }

        /// <summary>
        /// Returns String.Empty when the user cancels or the dialog throws. CheckFileExists is
        /// false, so a name that does not exist can come back, which is why ImportApplication
        /// checks File.Exists.
        /// </summary>
        private string BrowseToOpenFile(string filter)
        {
            string path = String.Empty;

            try
            {
                var openFileDialog = new Microsoft.Win32.OpenFileDialog
                {
                    Multiselect = false,
                    Filter = filter,
                    FileName = String.Empty,
                    CheckPathExists = false,
                    CheckFileExists = false
                };

                if (openFileDialog.ShowDialog() == true)
                {
                    path = openFileDialog.FileName;
                }
            }
            catch (Exception ) { }

            return path;
        }

        private void ImportApplication()
        {
            // The dialog filter string comes from an application resource, and the export dialog
            // uses the same one.
            string filter = (string)App.Current.TryFindResource("browse_app_data");
            string fileName = BrowseToOpenFile(filter);

            if (fileName == String.Empty)
                return;

            if (!File.Exists(fileName))
            {
                string caption = (string)App.Current.TryFindResource("warning");
                string text = fileName + ": Open failed !!!";
                MessageBox.Show(this, text, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            string waitText = (string)App.Current.TryFindResource("wait_import_application");

            ShowProgressWithAction(waitText, (ProgressWindow window) =>
            {
                // Opening the file is outside the try. If the open fails, the exception reaches
                // the BackgroundWorker and is reported in RunWorkerCompleted rather than by the
                // catch below.
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        byte[] buffer = new byte[fs.Length];
                        // A single Read into a buffer sized to the file length. A zero-byte file
                        // gives length 0, and the import then does nothing.
                        int length = fs.Read(buffer, 0, buffer.Length);
                        if (length > 0)
                        {
                            // The buffer is first parsed into a temporary program only to learn
                            // its mode. AppProgram itself is changed only after the mode check
                            // passes.
                            ProgramData appProgram = new ProgramData();
                            appProgram.SetDataEx(buffer, _kdcReaderWrapper?.IsDBFourthFieldSupported ?? false);

                            if (AppProgram.appMode != appProgram.appMode)
                            {
                                string mcaption = (string)App.Current.TryFindResource("warning");
                                string mformat = (string)App.Current.TryFindResource("different_app_mode_imported");
                                string mtext = string.Format(mformat, AppProgram.appMode.GetName());

                                var result = MessageBoxResult.None;

                                // BeginInvoke queues the message box on the UI thread while this
                                // worker spins in 100 ms steps until the captured result leaves
                                // None. For example, a click on No sets result to No, the loop
                                // ends and the import returns without touching AppProgram.
                                Dispatcher.BeginInvoke((Action)(() => result = MessageBox.Show(this, mtext, mcaption, MessageBoxButton.YesNo, MessageBoxImage.Warning)));
                                while (result == MessageBoxResult.None)
                                {
                                    Thread.Sleep(100);
                                }

                                if (result == MessageBoxResult.No)
                                    return;
                            }

                            // Parses the same bytes a second time, this time into the bound
                            // program.
                            AppProgram.SetDataEx(buffer, _kdcReaderWrapper?.IsDBFourthFieldSupported ?? false);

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
                    catch ( Exception )
                    {
                        string caption = (string)Application.Current.TryFindResource("warning");
                        string message = (string)Application.Current.TryFindResource("import_file_exception");
                        // Invoke, unlike BeginInvoke, blocks the worker until the message box is
                        // dismissed, so the progress window stays open while the warning is shown.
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
        /// Mirrors BrowseToOpenFile: it returns String.Empty on cancel or on an exception from the
        /// dialog.
        /// </summary>
        private string BrowseToSaveFile(string filter)
        {
            string path = String.Empty;

            try
            {
                var saveFileDialog = new Microsoft.Win32.SaveFileDialog
                {
                    Filter = filter,
                    FileName = String.Empty,
                    CheckPathExists = false,
                    CheckFileExists = false
                };

                if (saveFileDialog.ShowDialog() == true)
                {
                    path = saveFileDialog.FileName;
                }
            }
            catch (Exception ) { }

            return path;
        }

        private void ExportApplication()
        {
            string filter = (string)App.Current.TryFindResource("browse_app_data");
            string fileName = BrowseToSaveFile(filter);

            if (fileName == String.Empty)
                return;

            string text = (string)App.Current.TryFindResource("wait_export_application");

            ShowProgressWithAction(text, (ProgressWindow window) =>
            {
                var result = MessageBoxResult.None;

                // When GetData returns null, the user is warned and the method returns before any
                // file is created or overwritten.
                byte[] buffer = AppProgram.GetData(_kdcReaderWrapper?.IsDBFourthFieldSupported ?? false);
                if (buffer == null)
                {
                    string caption = (string)App.Current.TryFindResource("warning");
                    string mtext = (string)App.Current.TryFindResource("export_file_fail");

                    Dispatcher.BeginInvoke((Action)(() => result = MessageBox.Show(this, mtext, caption, MessageBoxButton.OK, MessageBoxImage.Warning)));
                    while (result == MessageBoxResult.None)
                    {
                        Thread.Sleep(100);
                    }

                    return;
                }

                // FileMode.Create truncates an existing file or creates a new one. Exceptions from
                // opening it are outside the try and reach RunWorkerCompleted.
                using (FileStream fs = new FileStream(fileName, FileMode.Create))
                {
                    try
                    {
                        string caption = (string)App.Current.TryFindResource("warning");
                        string format = (string)App.Current.TryFindResource("export_file_done");
                        string mtext = string.Format(format, Path.GetFileName(fileName));

                        fs.Write(buffer, 0, buffer.Length);

                        // Reset before each wait, so the loop below waits for this message box and
                        // not for an earlier result.
                        result = MessageBoxResult.None;
                        Dispatcher.BeginInvoke((Action)(() => result = MessageBox.Show(this, mtext, caption, MessageBoxButton.OK, MessageBoxImage.Information)));
                        while (result == MessageBoxResult.None)
                        {
                            Thread.Sleep(100);
                        }
                    }
                    catch ( Exception ) 
                    {
                        string caption = (string)App.Current.TryFindResource("warning");
                        string mtext = (string)App.Current.TryFindResource("export_file_exception");

                        result = MessageBoxResult.None;
                        Dispatcher.BeginInvoke((Action)(() => result = MessageBox.Show(this, mtext, caption, MessageBoxButton.OK, MessageBoxImage.Warning)));
                        while (result == MessageBoxResult.None)
                        {
                            Thread.Sleep(100);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// The work starts only from the progress window's Loaded handler, so it begins once that
        /// window is up. The ShowDialog at the end blocks the caller until RunWorkerCompleted
        /// closes the progress window.
        /// </summary>
        private void ShowProgressWithAction(string text, Action<ProgressWindow> action)
        {
            ProgressWindow progressWindow = new ProgressWindow
            {
                Text = text
            };

            progressWindow.Loaded += (Object w, RoutedEventArgs args) =>
            {
                ProgressWindow pw = (ProgressWindow)w;

                // The worker is created on the UI thread inside Loaded, so RunWorkerCompleted runs
                // back on the UI thread, where closing windows and showing message boxes is
                // allowed.
                BackgroundWorker bw = new BackgroundWorker();

                bw.DoWork += (object s, DoWorkEventArgs workerArgs) =>
                {
                    action(pw);
                };

                bw.RunWorkerCompleted += (object s, RunWorkerCompletedEventArgs workerArgs) =>
                {
                    // Done is set before Close is called on the progress window.
                    pw.Done = true;
                    pw.Close();
                    // An exception thrown by the action is not lost: BackgroundWorker hands it
                    // over as Error, and its message is shown after the progress window has
                    // closed.
                    if (workerArgs.Error != null)
                    {
                        MessageBox.Show(this, workerArgs.Error.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                };

                bw.RunWorkerAsync();
            };
            // The progress window is centred on the application's main window, not on this dialog.
            progressWindow.Owner = Application.Current.MainWindow;
            progressWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            progressWindow.ShowDialog();
        }

        /// <summary>
        /// One routed handler serves several checkboxes and tells them apart by e.OriginalSource.
        /// Checking the step 3 checkbox turns off step 2's next-step flag.
        /// </summary>
        private void ApplicationGeneratorCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == _appStep3CheckBox)
            {
                AppProgram.appGen.steps[1].isNextStepEnable = false;
            }
            else if (e.OriginalSource == _appStep2NextStep)
            {
                AppProgram.appGen.steps[1].nextStep = 2;
            }
            else if (e.OriginalSource == _appStep3NextStep)
            {
                // Raises step 3's next step to at least 2. For example, 0 or 1 becomes 2, while 3
                // stays 3.
                if (AppProgram.appGen.steps[2].nextStep < 2)
                {
                    AppProgram.appGen.steps[2].nextStep = 2;
                }
            }
        }

        /// <summary>
        /// Unchecking cascades downward: step 1 clears the flags of all three steps, step 2 clears
        /// its own flags and step 3's, and step 3 clears only its own. Step 2's and step 3's
        /// isStepEnable are not set by their own branches.
        /// </summary>
        private void ApplicationGeneratorCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == _appStep1CheckBox)
            {
                AppProgram.appGen.steps[0].isStepEnable = false;
                AppProgram.appGen.steps[0].filter.isFilterEnable = false;
                AppProgram.appGen.steps[0].filter.disableScanButton = false;

                AppProgram.appGen.steps[1].isStepEnable = false;
                AppProgram.appGen.steps[1].isNextStepEnable = false;
                AppProgram.appGen.steps[1].filter.isFilterEnable = false;
                AppProgram.appGen.steps[1].filter.disableScanButton = false;
                AppProgram.appGen.steps[1].filter.displayStartingQuantity = false;

                AppProgram.appGen.steps[2].isStepEnable = false;
                AppProgram.appGen.steps[2].isNextStepEnable = false;
                AppProgram.appGen.steps[2].filter.isFilterEnable = false;
                AppProgram.appGen.steps[2].filter.disableScanButton = false;
                AppProgram.appGen.steps[2].filter.displayStartingQuantity = false;
            }
            else if (e.OriginalSource == _appStep2CheckBox)
            {
                AppProgram.appGen.steps[1].isNextStepEnable = false;
                AppProgram.appGen.steps[1].filter.isFilterEnable = false;
                AppProgram.appGen.steps[1].filter.disableScanButton = false;
                AppProgram.appGen.steps[1].filter.displayStartingQuantity = false;

                AppProgram.appGen.steps[2].isStepEnable = false;
                AppProgram.appGen.steps[2].isNextStepEnable = false;
                AppProgram.appGen.steps[2].filter.isFilterEnable = false;
                AppProgram.appGen.steps[2].filter.disableScanButton = false;
                AppProgram.appGen.steps[2].filter.displayStartingQuantity = false;
            }
            else if (e.OriginalSource == _appStep3CheckBox)
            {
                AppProgram.appGen.steps[2].isNextStepEnable = false;
                AppProgram.appGen.steps[2].filter.isFilterEnable = false;
                AppProgram.appGen.steps[2].filter.disableScanButton = false;
                AppProgram.appGen.steps[2].filter.displayStartingQuantity = false;
            }
        }

        private void ApplicationTab_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void AppStepFilterButton_Click(object sender, RoutedEventArgs e)
        {
            // The filter dialog needs the reader's 2D model flag and the wrapper's HanXin setting,
            // so the button does nothing without a connected reader.
            if (_kdcReaderWrapper == null || _kdcReaderWrapper.kdcReader == null || !_kdcReaderWrapper.kdcReader.IsConnected())
            {
                return;
            }

            FilterSettings filterWindow = new FilterSettings(_kdcReaderWrapper.kdcReader.IsModel2D(), _kdcReaderWrapper.IsHanXinEnabled);

            // Defaults to step 1's filter. Only the step 2 and step 3 buttons select another step,
            // so any other sender edits step 1.
            FilterData filter = AppProgram.appGen.steps[0].filter;

            if (sender == _appStep2FilterButton)
            {
                filter = AppProgram.appGen.steps[1].filter;
            }
            else if (sender == _appStep3FilterButton)
            {
                filter = AppProgram.appGen.steps[2].filter;
            }

            // The dialog edits a clone, so Cancel leaves the step's filter untouched.
            filterWindow.filter = filter.Clone();

            if (filterWindow.ShowDialog() == true)
            {
                // On OK the listed fields are copied into the existing FilterData instance, which
                // keeps the step's object reference. Fields not listed here, such as
                // isFilterEnable, disableScanButton and displayStartingQuantity, are not taken
                // from the dialog.
                FilterData n = filterWindow.filter;

                filter.isCollateBeforePartialData = n.isCollateBeforePartialData;

                filter.isSymbolEnable = n.isSymbolEnable;
                filter.symbol = n.symbol;
                filter.symbol2 = n.symbol2;

                filter.isMinLenEnable = n.isMinLenEnable;
                filter.minLen = n.minLen;

                filter.isMaxLenEnable = n.isMaxLenEnable;
                filter.maxLen = n.maxLen;

                filter.isCollationEnable = n.isCollationEnable;
                filter.dataPos = n.dataPos;
                filter.dataValue = n.dataValue;

                filter.isPartialDataEnable = n.isPartialDataEnable;
                filter.partialStart = n.partialStart;
                filter.partialLength = n.partialLength;

                filter.isNotSaveDuplicateData = n.isNotSaveDuplicateData;
                filter.isPreviousScannedData = n.isPreviousScannedData;
                filter.isAllStoredData = n.isAllStoredData;
                filter.isNonCompliantEnable = n.isNonCompliantEnable;

                filter.isNotMoveToNextStep = n.isNotMoveToNextStep;
            }
        }

        private void _btnAppGenerationImport_Click(object sender, RoutedEventArgs e)
        {
            ImportApplication();
        }

        private void _btnAppGenerationExport_Click(object sender, RoutedEventArgs e)
        {
            ExportApplication();
        }

        private void _btnAppGenerationDownload_Click(object sender, RoutedEventArgs e)
        {
            DownloadAppProgram();
        }

        /// <summary>
        /// Closing without downloading also runs the Closing handler, which drops the reader
        /// wrapper.
        /// </summary>
        private void _btnAppGenerationCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
