/*
 * Lets the user pick a connected reader that has bitmaps enabled and move bitmap data between
 * files and that reader. The device list comes from the requestKDCReaderWrapperList delegate,
 * filtered into availWrapperList, whose positions match the combo box items; the chosen entry is
 * kept in readerWrapper. Each button handler picks a file on the UI thread, then passes the device
 * work to ShowProgressWithAction, which runs it on a BackgroundWorker behind a modal
 * ProgressWindow. Download converts one file through ChangeBitmapToBinary, while import and export
 * copy raw blocks without conversion.
 */
using ValneNex.Common;
using ElnoTra.KDC.SDK;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace ValneNex.Menu
{
    public partial class BitmapControlWindow
    {
        #region Field

        /// <summary>
        /// Pause in milliseconds after each progress message so the text stays readable while the
        /// worker loops.
        /// </summary>
        private const int WAIT_TIME_DISPLAY_MESSAGE = 200;
        private const int BITMAP_WIDTH = 48;
        private const int BITMAP_HEIGHT = 16;
        private const int BITMAP_HEIGHT_64x48 = 8;
        /// <summary>
        /// Byte counts per bitmap: 48 * 16 = 768 for the full format and 48 * 8 = 384 for the
        /// smaller one that ChangeBitmapToBinary picks for short files.
        /// </summary>
        private const int BITMAP_SIZE = BITMAP_WIDTH * BITMAP_HEIGHT;
        private const int BITMAP_SIZE_64x48 = BITMAP_WIDTH * BITMAP_HEIGHT_64x48;
        /// <summary>
        /// Download clamps its slot index to 1..100, and export reads at most slots 1 through 100.
        /// </summary>
        private const int MIN_BITMAP_INDEX = 1;
        private const int MAX_BITMAP_COUNT = 100;

        /// <summary>
        /// Supplied by the opener and needed before the window loads, because RefreshWrapperList
        /// iterates the list it returns.
        /// </summary>
        public RequestKDCReaderWrapperList requestKDCReaderWrapperList;

        /// <summary>
        /// Same order as the combo box items, so a selected index can be used directly as an index
        /// into this list.
        /// </summary>
        private List<KDCReaderWrapper> availWrapperList = new List<KDCReaderWrapper>();

        /// <summary>
        /// Current target device; it is null when nothing valid is selected or the device was busy,
        /// and the worker lambdas then skip the device work without a message.
        /// </summary>
        private KDCReaderWrapper readerWrapper;

        #endregion

        #region Method

        public BitmapControlWindow()
        {
            InitializeComponent();
        }

        
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            RefreshWrapperList();

            // Selecting the first entry raises SelectionChanged, which sets readerWrapper; with an
            // empty list the handler's range check returns early.
            this.availDeviceComboBox.SelectedIndex = 0;
        }

        private void RefreshWrapperList()
        {
            ObservableCollection<KDCReaderWrapper> list = this.requestKDCReaderWrapperList?.Invoke();
            // Rebuilt from scratch on each refresh so that disconnected devices drop out.
            this.availWrapperList.Clear();

            // Get availble wrapper
            foreach (var wrapper in list)
            {
                // Only devices that are both connected and bitmap-enabled are offered.
                if (wrapper.kdcReader.IsConnected() == true && wrapper.IsBitmapEnabled == true)
                {
                    this.availWrapperList.Add(wrapper);
                }
            }

            // Set device combobox items.
            this.availDeviceComboBox.Items.Clear();
            foreach (var wrapper in this.availWrapperList)
            {
                // Items are added in the same order as availWrapperList; the text is only a
                // display label.
                string deviceString = string.Format("{0} - {1}", wrapper.ComPort, wrapper.nameANDnumber);

                this.availDeviceComboBox.Items.Add(deviceString);
            }
        }

        private void AvailDeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = (ComboBox)sender;

            // Guards against -1, the value when nothing is selected, and against an index left
            // over after the list shrank.
            if (this.availWrapperList.Count <= comboBox.SelectedIndex || comboBox.SelectedIndex < 0)
            {
                return;
            }

            this.readerWrapper = this.availWrapperList[comboBox.SelectedIndex];

            if (this.readerWrapper == null)
            {
                this.ShowWarningMessageBox("no_kdc_selected");
                return;
            }

            // A busy device is rejected and readerWrapper is cleared, so later actions do nothing
            // until another device is chosen.
            if (this.readerWrapper.IsBusy)
            {
                this.readerWrapper = null;
                this.ShowWarningMessageBox("error_device_busy");
                return;
            }            
        }
        
        /// <summary>
        /// One handler is shared by all buttons; the button is identified by comparing the event's
        /// OriginalSource with each named control.
        /// </summary>
        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (e.OriginalSource == this.downloadBitmapButton)
            {
                this.DownloadBitmapButton_Clicked();
            }
            else if (e.OriginalSource == this.importBitmapButton)
            {
                this.ImportBitmapButton_Clicked();
            }
            else if (e.OriginalSource == this.exportBitmapButton)
            {
                this.ExportBitmapButton_Clicked();
            }
            else if (e.OriginalSource == this.refreshListButton)
            {
                this.RefreshButton_Clicked();
            }
            else if (e.OriginalSource == this.exitButton)
            {
                this.ExitButton_Clicked();
            }
        }
        
        /// <summary>
        /// Sends one bitmap file to the slot encoded in its name. Characters 2 to 4 of the file
        /// name are parsed, so "b007.bmp" gives 7 and "x250.bmp" gives 250, clamped to 100; a name
        /// shorter than four characters or non-digits there throws and shows bitmap_invalid_fail.
        /// </summary>
        private void DownloadBitmapButton_Clicked()
        {
            string browseTitle = (string)Application.Current.TryFindResource("browse_bitmap");
            string fileName = this.BrowseToOpenFile(browseTitle);
            if (fileName == string.Empty)
            {
                return;
            }

            if (File.Exists(fileName) == false)
            {
                this.ShowWarningMessageBox("file_not_exist");
                return;
            }

            int index = 0;
            try
            {
                index = int.Parse(Path.GetFileName(fileName).Substring(1, 3));
                if (index < MIN_BITMAP_INDEX)
                {
                    index = MIN_BITMAP_INDEX;
                }
                else if (index > MAX_BITMAP_COUNT)
                {
                    index = MAX_BITMAP_COUNT;
                }
            }
            catch (Exception)
            {
                this.ShowWarningMessageBox("bitmap_invalid_fail");
                return;
            }

            string progressText = (string)Application.Current.TryFindResource("wait_download_bitmap");

            this.ShowProgressWithAction(progressText, (ProgressWindow window) =>
            {
                // The stream is opened outside the try, so an open failure ends the worker with an
                // error that RunWorkerCompleted shows as a message box.
                using (var inputStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        byte[] buffer = new byte[inputStream.Length];
                        // An empty file gives 0 here and the action ends with no message.
                        if (inputStream.Read(buffer, 0, buffer.Length) <= 0)
                        {
                            return;
                        }

                        byte[] bitmap = this.ChangeBitmapToBinary(buffer);

                        KDCReader reader = this.readerWrapper?.kdcReader;
                        // The type test also rejects a null reader, for example when no device is
                        // selected.
                        if (reader is KDCReader && reader.IsConnected())
                        {
                            // The cast cannot overflow because index was clamped to 1..100 above.
                            reader.SetBitmapByIndex(bitmap, (ushort)index);

                            window.Text = string.Format("Bitmap #{0} is downloaded...", index);
                            Thread.Sleep(BitmapControlWindow.WAIT_TIME_DISPLAY_MESSAGE);
                        }
                    }
                    catch (Exception)
                    {
                        // This runs on the worker thread, so the warning is queued to the UI
                        // thread by ShowWarningMessageBox.
                        this.ShowWarningMessageBox("bitmap_download_fail");
                    }
                }
            });
        }
        
        /// <summary>
        /// This converts from Matrix to Binary(0 or 1)
        /// </summary>
        /// <param name="buffer">Matrix</param>
        /// <returns>Binary(0 or 1)</returns>
        private byte[] ChangeBitmapToBinary(byte[] buffer)
        {
            int i, j;
            int index = 0;
            int dataSize = BITMAP_SIZE;
            int dataHeight = BITMAP_HEIGHT;
            
            // Inputs under 700 bytes use the 8-byte-high layout (384 bytes), larger ones the
            // 16-byte layout (768 bytes). The buffer must hold 62 + dataSize bytes (446 or 830),
            // or the copy throws IndexOutOfRangeException, which the caller turns into a warning.
            if (buffer.Length < 700)
            {
                dataSize = BITMAP_SIZE_64x48;
                dataHeight = BITMAP_HEIGHT_64x48;
            }
            byte[] src = new byte[dataSize];
            byte[] tmp = new byte[dataSize];

            for (i = 0; i < dataSize; i++)
            {
                // Skips the first 62 bytes of the input and inverts every bit of the pixel bytes.
                src[i] = (byte)~buffer[i + 62];
            }

            // Treats src as 48 rows of dataHeight bytes and copies them in reverse row order: tmp
            // row 0 is src row 47, tmp row 1 is src row 46, and so on.
            for (i = 0; i < BITMAP_WIDTH; i++)
            {
                for (j = 0; j < dataHeight; j++)
                {
                    tmp[index++] = src[(BITMAP_WIDTH - 1 - i) * dataHeight + j];
                }
            }

            byte[] save = new byte[dataSize];

            int next = 0;
            index = 0;


            // Regroups the 48 rows into 6 bands of 8 rows. Each output byte takes one bit position
            // from the same byte column in 8 consecutive rows, so 6 * dataHeight * 8 = dataSize
            // bytes are written in total.
            for (i = 0; i < 6; i++)
            {
                for (int y = 0; y < dataHeight; y++)
                {
                    // filter goes from 0x80 down to 0x01, so bit columns are read from the most
                    // significant bit down.
                    byte filter = 128;
                    for (int x = 0; x < 8; x++)
                    {
                        byte onebyte = 0;
                        byte bits = 1;

                        for (j = 0; j < 8; j++)
                        {
                            // Row j of the band sets bit j of the output byte. For dataHeight 16,
                            // the first output byte reads bit 0x80 of tmp[0], tmp[16] and so on up
                            // to tmp[112], with tmp[0] becoming bit 0.
                            if ((tmp[next + j * dataHeight] & filter) > 0)
                            {
                                onebyte |= bits;
                            }
                            bits <<= 1;
                        }
                        save[index++] = onebyte;
                        filter >>= 1;
                    }
                    next++;
                }
                // next has moved on one row inside the band through the dataHeight increments;
                // adding 7 * dataHeight more jumps to the start of the next 8-row band.
                next += dataHeight * 7;
            }

            return save;
        }

        /// <summary>
        /// Writes a file of consecutive raw 768-byte blocks to slots 1, 2, 3 and onward in file
        /// order. count uses integer division, so trailing bytes are ignored and a file under 768
        /// bytes sends nothing.
        /// </summary>
        private void ImportBitmapButton_Clicked()
        {
            string browseTitle = (string)Application.Current.TryFindResource("browse_icon");
            string fileName = this.BrowseToOpenFile(browseTitle);
            if (fileName == string.Empty)
            {
                return;
            }

            if (File.Exists(fileName) == false)
            {
                this.ShowWarningMessageBox("file_not_exist");
                return;
            }

            string progressText = (string)Application.Current.TryFindResource("wait_import_bitmap");

            this.ShowProgressWithAction(progressText, (ProgressWindow window) =>
            {
                KDCReader reader = this.readerWrapper?.kdcReader;
                // The device is checked before the file is opened; without a usable reader the
                // action ends silently.
                if (reader is KDCReader && reader.IsConnected())
                {
                    using (var inputStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        try
                        {
                            byte[] buffer = new byte[inputStream.Length];
                            if (inputStream.Read(buffer, 0, buffer.Length) <= 0)
                            {
                                return;
                            }

                            int count = buffer.Length / BITMAP_SIZE;
                            byte[] bitmap = new byte[BITMAP_SIZE];

                            for (int i = 0; i < count; i++)
                            {
                                // The same buffer is reused for each block; block i starts at byte
                                // i * 768.
                                Array.Copy(buffer, i * bitmap.Length, bitmap, 0, bitmap.Length);
                                reader.SetBitmapByIndex(bitmap, (ushort)(i + 1));

                                window.Text = string.Format("Bitmap #{0} is downloaded...", i + 1);
                                Thread.Sleep(BitmapControlWindow.WAIT_TIME_DISPLAY_MESSAGE);
                            }
                        }
                        catch (Exception)
                        {
                            this.ShowWarningMessageBox("import_file_exception");
                        }
                    }
                }
            });
        }
        
        /// <summary>
        /// Reads slots from 1 upward and appends each returned block unchanged to one file. It
        /// stops at the first null or empty result, or after slot 100.
        /// </summary>
        private void ExportBitmapButton_Clicked()
        {
            string browseTitle = (string)Application.Current.TryFindResource("browse_icon");
            string fileName = this.BrowseToSaveFile(browseTitle);
            if (fileName == string.Empty)
            {
                return;
            }

            // Asks before replacing an existing file; answering No cancels the export.
            if (File.Exists(fileName) == true)
            {
                string caption = (string)Application.Current.TryFindResource("warning");
                string message = (string)Application.Current.TryFindResource("export_file_exist");

                if (MessageBox.Show(this, message, caption, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) == System.Windows.MessageBoxResult.No)
                {
                    return;
                }
            }

            string progressText = (string)Application.Current.TryFindResource("wait_export_bitmap");

            this.ShowProgressWithAction(progressText, (ProgressWindow window) =>
            {
                KDCReader reader = this.readerWrapper?.kdcReader;
                if (reader is KDCReader && reader.IsConnected())
                {
                    // FileMode.Create truncates an existing file, but only once a connected reader
                    // is found.
                    using (var outputStream = new FileStream(fileName, FileMode.Create))
                    {
                        try
                        {
                            for (int i = 1; i <= BitmapControlWindow.MAX_BITMAP_COUNT; i++)
                            {
                                byte[] bitmap = reader.GetBitmapByIndex((ushort)i);

                                if (bitmap == null || bitmap.Length == 0)
                                {
                                    break;
                                }

                                outputStream.Write(bitmap, 0, bitmap.Length);

                                window.Text = string.Format("Bitmap #{0} is exported...", i);
                                Thread.Sleep(BitmapControlWindow.WAIT_TIME_DISPLAY_MESSAGE);
                            }
                        }
                        catch (Exception)
                        {
                            this.ShowWarningMessageBox("export_file_exception");
                        }
                    }
                }
            });
        }
        
        private void RefreshButton_Clicked()
        {
            RefreshWrapperList();

            this.availDeviceComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// The argument is used as the dialog's Filter string. Any exception, such as an invalid
        /// filter, is swallowed and an empty string is returned, which callers treat as cancel.
        /// Because CheckFileExists is off, callers test File.Exists themselves.
        /// </summary>
        private string BrowseToOpenFile(string filter)
        {
            // Select open file path.
            string fileName = string.Empty;
            try
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.Multiselect = false;
                dialog.Filter = filter;
                dialog.FileName = string.Empty;
                dialog.CheckPathExists = false;
                dialog.CheckFileExists = false;

                bool? dialogResult = dialog.ShowDialog();
                if (dialogResult == true)
                {
                    fileName = dialog.FileName;
                }
            }
            catch (Exception)
            {
            }

            return fileName;
        }

        /// <summary>
        /// Works like BrowseToOpenFile; overwrite confirmation is left to the export handler.
        /// </summary>
        private string BrowseToSaveFile(string filter)
        {
            // Select save file path.
            string fileName = string.Empty;
            try
            {
                SaveFileDialog dialog = new SaveFileDialog();
                dialog.Filter = filter;
                dialog.FileName = string.Empty;
                dialog.CheckPathExists = false;
                dialog.CheckFileExists = false;

                bool? dialogResult = dialog.ShowDialog();
                if (dialogResult == true)
                {
                    fileName = dialog.FileName;
                }
            }
            catch (Exception)
            {
            }

            return fileName;
        }
        
        private void ExitButton_Clicked()
        {
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Shows a modal progress window owned by the main window and starts the worker only on its
        /// Loaded event, so the work begins once the window is shown. ShowDialog blocks the caller
        /// until RunWorkerCompleted sets Done and closes the window. Exceptions that escape the
        /// action arrive in workerArgs.Error and are shown as a message box.
        /// </summary>
        private void ShowProgressWithAction(string text, System.Action<ProgressWindow> action)
        {
            ProgressWindow window = new ProgressWindow() { Text = text };
            window.Loaded += (object w, System.Windows.RoutedEventArgs args) =>
            {
                ProgressWindow pw = (ProgressWindow)w;

                var worker = new BackgroundWorker();
                worker.DoWork += (object s, DoWorkEventArgs workerArgs) =>
                {
                    action.Invoke(pw);
                };
                worker.RunWorkerCompleted += (object s, RunWorkerCompletedEventArgs workerArgs) =>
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
            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            window.ShowDialog();
        }

        /// <summary>
        /// Uses BeginInvoke, so it can be called from the worker thread; it returns at once without
        /// waiting for the box to be closed.
        /// </summary>
        private void ShowWarningMessageBox(string messageKey)
        {
            this.Dispatcher.BeginInvoke((System.Action)(() =>
            {
                string caption = (string)Application.Current.TryFindResource("warning");
                string message = (string)Application.Current.TryFindResource(messageKey);

                MessageBox.Show(this, message, caption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            }));
        }

        #endregion
    }
}
