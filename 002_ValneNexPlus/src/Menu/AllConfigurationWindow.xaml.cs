/*
 * Moves a reader's configuration block between a connected device and an encrypted file. The
 * device list comes from the requestKDCReaderWrapperList delegate and is filtered to connected
 * readers that support configuration. The combo box selection sets readerWrapper, which both
 * import and export read. Export reads the block (the system configuration on new-architecture
 * readers, flash sector 1023 otherwise), AES-encrypts it and writes it out. Import decrypts a
 * file, checks a signature, carries some bytes over from the device's current block, writes it
 * back, restores the Bluetooth name and resets the device. Both run on a BackgroundWorker behind a
 * modal progress window, so their UI work goes through the Dispatcher.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using ValneNex.Common;
using System.Threading;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.ComponentModel;

namespace ValneNex.Menu
{
    public partial class AllConfigurationWindow : Window
    {
        /// <summary>
        /// Supplies the reader list on each refresh; it must be set before the window loads,
        /// because RefreshWrapperList iterates the returned collection directly.
        /// </summary>
        public RequestKDCReaderWrapperList requestKDCReaderWrapperList = null;
        const int WAIT_TIME_RESET_DEVICE = 500;
        const int WAIT_TIME_DISPLAY_MESSAGE = 1000;
        /// <summary>
        /// Key string used by both AESEncrypt and AESDecrypt; its character count sets the AES key
        /// size.
        /// </summary>
        const string ELNOTRA_AES128_DEFAULT_KEY = "YOUR_16BYTE_KEY!";
        const int CONFIGURATION_SECTOR_NUMBER = 1023;
        /// <summary>
        /// Expected size in bytes of the old-architecture configuration block; new-architecture
        /// blocks are expected to be twice this, 512.
        /// </summary>
        const int PAGE_SIZE = 256;
        /// <summary>
        /// Compared against the first four decrypted bytes on import; see the byte order there.
        /// </summary>
        const uint CONFIGURATION_SIGNATURE = 0x12346587;

        /// <summary>
        /// Reader chosen in the combo box, or null when none is chosen or the chosen one was busy;
        /// import and export report no_kdc_selected when it is null.
        /// </summary>
        KDCReaderWrapper readerWrapper = null;
        /// <summary>
        /// Holds the filtered readers in the same order as the combo box items, so SelectedIndex
        /// indexes straight into it.
        /// </summary>
        List<KDCReaderWrapper> availWrapperList = new List<KDCReaderWrapper>();

        public AllConfigurationWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            RefreshWrapperList();
            availDeviceComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Rebuilds both lists from scratch on every call; clearing the items drops the combo box
        /// selection, which is why both callers set SelectedIndex back to 0 afterwards.
        /// </summary>
        private void RefreshWrapperList()
        {
            ObservableCollection<KDCReaderWrapper> list = requestKDCReaderWrapperList?.Invoke();
            availWrapperList.Clear();
            foreach (KDCReaderWrapper wrapper in list)
            {
                if (wrapper.kdcReader.IsConnected() && wrapper.IsConfigurationSupported)
                    availWrapperList.Add(wrapper);
            }

            availDeviceComboBox.Items.Clear();
            foreach (KDCReaderWrapper wrapper in availWrapperList)
            {
                string item = string.Format("{0} - {1}", wrapper.ComPort, wrapper.nameANDnumber);
                availDeviceComboBox.Items.Add(item);
            }
        }

        private void AvailDeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = (ComboBox)sender;
            // SelectedIndex is -1 after the items are cleared, and the list may be empty, so
            // out-of-range indexes are ignored and the previous readerWrapper is kept.
            if ((availWrapperList.Count <= comboBox.SelectedIndex) || (comboBox.SelectedIndex < 0))
                return;

            readerWrapper = availWrapperList[comboBox.SelectedIndex];
            if (readerWrapper == null)
            {
                // Not selected item
                ShowWarningMessageBox("no_kdc_selected");
                return;
            }

            // A busy reader is deselected rather than kept, so a later import or export reports
            // no_kdc_selected instead of touching it.
            if (readerWrapper.IsBusy)
            {
                // Device is busy.
                readerWrapper = null;
                ShowWarningMessageBox("error_device_busy");
                return;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // One handler serves all four buttons, routed by the element that raised the click.
            if (e.OriginalSource == importConfigurationButton)
            {
                ImportConfigurationButton_Clicked();
            }
            else if (e.OriginalSource == exportConfigurationButton)
            {
                ExportConfigurationButton_Clicked();
            }
            else if (e.OriginalSource == refreshListButton)
            {
                RefreshButton_Clicked();
            }
            else if (e.OriginalSource == exitButton)
            {
                ExitButton_Clicked();
            }
        }

        private void ImportConfigurationButton_Clicked()
        {
            string filter = (string)Application.Current.TryFindResource("browse_configuration");
            string path = BrowseToOpenFile(filter);
            int pageSize = PAGE_SIZE;
            // An empty path means the dialog was cancelled or threw.
            if (path == string.Empty)
                return;

            // The open dialog does not check existence itself because CheckFileExists is false, so
            // it is checked here.
            if (!File.Exists(path))
            {
                ShowWarningMessageBox("file_not_exist");
                return;
            }

            string waitText = (string)Application.Current.TryFindResource("wait_import_configuration");
            ShowProgressWithAction(waitText, (window) =>
            {
                // Runs on the worker thread, so readerWrapper is read when the worker starts, not
                // when the button was clicked.
                var kdcReader = readerWrapper?.kdcReader;
                if (kdcReader != null && kdcReader.IsConnected())
                {
                    using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                    {
                        try
                        {
                            byte[] buffer = new byte[fs.Length];
                            int bytesRead = fs.Read(buffer, 0, buffer.Length);
                            // The whole file is read in one call; a zero-byte file skips all the
                            // work and only the one-second pause in finally runs.
                            if (bytesRead > 0)
                            {
                                // With no padding, the file length has to be a whole number of
                                // 16-byte blocks; otherwise decryption throws and the catch shows
                                // import_configuration_fail.
                                byte[] decBuffer = AESDecrypt(buffer, ELNOTRA_AES128_DEFAULT_KEY);
                                // Bytes are combined in the order 3, 2, 0, 1 from high to low:
                                // stored bytes 65 87 34 12 (hex) give 0x12346587, the expected
                                // signature.
                                uint signature = (uint)((decBuffer[3] << 24) + (decBuffer[2] << 16) + (decBuffer[0] << 8) + decBuffer[1]);
                                if (signature == CONFIGURATION_SIGNATURE)
                                {
                                    byte[] writeBuffer;
                                    // Read before the block is replaced, so the name can be
                                    // written back after the import.
                                    string deviceName = kdcReader.GetBluetoothName();

                                    // New-architecture readers use a 512-byte system
                                    // configuration; older ones use 256 bytes from flash sector
                                    // 1023.
                                    if (readerWrapper.IsNewArchitecture)
                                    {
                                        pageSize *= 2;
                                        writeBuffer = kdcReader.GetSystemConfiguration();
                                    }
                                    else
                                    {
                                        writeBuffer = kdcReader.GetFlashDataBySectorNumber(CONFIGURATION_SECTOR_NUMBER);
                                    }

                                    // The device's current block is read to check its size and to
                                    // supply the kept bytes; any other size ends the import with
                                    // import_configuration_fail.
                                    if (writeBuffer.Length == pageSize)
                                    {
                                        if (readerWrapper.IsNewArchitecture)
                                        {
                                            // Bytes 12 to 22 come from the device, not the file,
                                            // so those fields of the device keep their values
                                            // after the import.
                                            for (int i = 0; i < 11; i++)
                                                decBuffer[12 + i] = writeBuffer[12 + i];

                                            // Checksum is the unsigned sum of bytes 12 to 511,
                                            // stored big-endian in bytes 8 to 11; for example, a
                                            // sum of 0x0001F3A0 gives bytes 00 01 F3 A0. It runs
                                            // after the copy above, so it covers the device's own
                                            // bytes too.
                                            uint chksum = 0;
                                            for (int i = 12; i < pageSize; i++)
                                                chksum += decBuffer[i];
                                            decBuffer[8] = (byte)((chksum >> 24) & 0xff);
                                            decBuffer[9] = (byte)((chksum >> 16) & 0xff);
                                            decBuffer[10] = (byte)((chksum >> 8) & 0xff);
                                            decBuffer[11] = (byte)((chksum) & 0xff);

                                            kdcReader.SetSystemConfiguration(decBuffer);
                                        }
                                        else
                                        {
                                            // On older readers bytes 4 to 13 are kept from the
                                            // device instead, and no checksum is written.
                                            for (int i = 0; i < 10; i++)
                                                decBuffer[4 + i] = writeBuffer[4 + i];

                                            kdcReader.SetFlashDataBySectorNumber(decBuffer, CONFIGURATION_SECTOR_NUMBER);
                                        }

                                        // Restores the name read before the write; only this
                                        // call's result decides whether the done or the fail text
                                        // is shown.
                                        if (kdcReader.SetBluetoothName(deviceName))
                                            window.Text = (string)Application.Current.TryFindResource("import_configuration_done");
                                        else
                                            window.Text = (string)Application.Current.TryFindResource("import_configuration_fail");

                                        // Pauses before resetting the device, then reboots the
                                        // wrapper; the window close is queued to the UI thread
                                        // because this code runs on the worker.
                                        Thread.Sleep(WAIT_TIME_RESET_DEVICE);
                                        kdcReader.ResetKDCDevice();

                                        readerWrapper.Reboot();
                                        Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            DialogResult = true;
                                            Close();
                                        }));
                                    }
                                    else
                                    {
                                        window.Text = (string)Application.Current.TryFindResource("import_configuration_fail");
                                    }
                                }
                                else
                                {
                                    window.Text = (string)Application.Current.TryFindResource("import_configuration_signature_fail");
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            window.Text = (string)Application.Current.TryFindResource("import_configuration_fail");
                        }
                        finally
                        {
                            // Keeps the final status text on the progress window for a second
                            // before the worker completes and the window closes.
                            Thread.Sleep(WAIT_TIME_DISPLAY_MESSAGE);
                        }
                    }
                }
                else
                {
                    ShowWarningMessageBox("no_kdc_selected");
                }
            });
        }

        private void ExportConfigurationButton_Clicked()
        {
            string filter = (string)Application.Current.TryFindResource("browse_configuration");
            string path = BrowseToSaveFile(filter);
            int pageSize = PAGE_SIZE;
            // An empty path means the save dialog was cancelled or threw.
            if (path == string.Empty)
                return;

            string waitText = (string)Application.Current.TryFindResource("wait_export_configuration");
            ShowProgressWithAction(waitText, window =>
            {
                var kdcReader = readerWrapper?.kdcReader;
                if (kdcReader != null && kdcReader.IsConnected())
                {
                    // FileMode.Create creates or truncates the file before the device is read, so
                    // a failed read leaves an empty file at path.
                    using (FileStream fs = new FileStream(path, FileMode.Create))
                    {
                        try
                        {
                            byte[] readBuffer;

                            if (readerWrapper.IsNewArchitecture)
                            {
                                readBuffer = kdcReader.GetSystemConfiguration();
                                pageSize *= 2;
                            }
                            else
                            {
                                readBuffer = kdcReader.GetFlashDataBySectorNumber(CONFIGURATION_SECTOR_NUMBER);
                            }

                            if (readBuffer.Length == pageSize)
                            {
                                // No padding is added, so the block size, 256 or 512, is already a
                                // whole number of 16-byte AES blocks and the file is the same
                                // length as the block.
                                byte[] encBuffer = AESEncrypt(readBuffer, ELNOTRA_AES128_DEFAULT_KEY);
                                fs.Write(encBuffer, 0, encBuffer.Length);

                                string info = string.Empty;
                                MessageBoxResult result = MessageBoxResult.None;

                                info = (string)Application.Current.TryFindResource("export_configuration_done") + " " + path;
                                window.Text = info;

                                // The message box has to be shown on the UI thread; its result is
                                // written back into the captured local.
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    result = MessageBox.Show(this, info, "", MessageBoxButton.OK, MessageBoxImage.Information);
                                }));

                                // Polling keeps the worker, and with it the progress window, alive
                                // until the user dismisses the box.
                                while (result == MessageBoxResult.None)
                                {
                                    Thread.Sleep(100);
                                }
                            }
                            else
                            {
                                ShowWarningMessageBox("export_configuration_fail");
                            }
                        }
                        catch (Exception e)
                        {
                            ShowWarningMessageBox("export_configuration_fail");
                        }
                    }
                }
                else
                {
                    ShowWarningMessageBox("no_kdc_selected");
                }
            });
        }

 
        /// <summary>
        /// ECB with no padding encrypts each 16-byte block on its own, so input must be a whole
        /// number of blocks. The key is the string's UTF-8 bytes, while KeySize follows its
        /// character count; the two match only for single-byte characters. The IV is set, but ECB
        /// does not use it.
        /// </summary>
        public byte[] AESEncrypt(byte[] input, string key)
        {
            RijndaelManaged aes = new RijndaelManaged();
            aes.KeySize = key.Length * 8;
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.None;
            aes.Key = Encoding.UTF8.GetBytes(key);
            aes.IV = new byte[16];

            var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

            byte[] result = null;
            using (var ms = new MemoryStream())
            {
                using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                {
                    cs.Write(input, 0, input.Length);
                }
                result = ms.ToArray();
            }
            return result;
        }

        /// <summary>
        /// Uses the same settings as AESEncrypt, so a file written by export decrypts back to the
        /// original block.
        /// </summary>
        public byte[] AESDecrypt(byte[] input, string key)
        {
            RijndaelManaged aes = new RijndaelManaged();
            aes.KeySize = key.Length * 8;
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.None;
            aes.Key = Encoding.UTF8.GetBytes(key);
            aes.IV = new byte[16];

            var decryptor = aes.CreateDecryptor();
            byte[] result = null;
            using (var ms = new MemoryStream())
            {
                using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Write))
                {
                    cs.Write(input, 0, input.Length);
                }
                result = ms.ToArray();
            }
            return result;
        }

        private void RefreshButton_Clicked()
        {
            RefreshWrapperList();
            availDeviceComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns the chosen path, or an empty string on cancel or on any exception from the
        /// dialog.
        /// </summary>
        private string BrowseToOpenFile(string filter)
        {
            string fileName = string.Empty;
            try
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.Multiselect = false;
                dlg.Filter = filter;
                dlg.FileName = string.Empty;
                dlg.CheckPathExists = false;
                dlg.CheckFileExists = false;
                var result = dlg.ShowDialog();

                if (result == true)
                    fileName = dlg.FileName;
            }
            catch (Exception e)
            { }

            return fileName;
        }

        /// <summary>
        /// Same contract as BrowseToOpenFile, so export also treats an empty string as cancel.
        /// </summary>
        private string BrowseToSaveFile(string filter)
        {
            string fileName = string.Empty;
            try
            {
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.Filter = filter;
                dlg.FileName = string.Empty;
                dlg.CheckPathExists = false;
                dlg.CheckFileExists = false;
                var result = dlg.ShowDialog();

                if (result == true)
                    fileName = dlg.FileName;
            }
            catch (Exception e)
            { }

            return fileName;
        }

        private void ExitButton_Clicked()
        {
            // Closes with DialogResult false, whereas a completed import closes with true.
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// ShowDialog blocks the caller until the progress window closes. The worker is started
        /// from Loaded, so the window is on screen before action runs. The action runs off the UI
        /// thread. When it ends, the completion handler closes the window and shows the message of
        /// any exception that escaped.
        /// </summary>
        private void ShowProgressWithAction(string text, Action<ProgressWindow> action)
        {
            ProgressWindow progressWindow = new ProgressWindow() { Text = text };
            progressWindow.Loaded += (w, args) =>
            {
                var pw = (ProgressWindow)w;
                BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
                worker.DoWork += (s, workerArgs) =>
                {
                    action.Invoke(pw);
                };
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
            progressWindow.Owner = Application.Current.MainWindow;
            progressWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            progressWindow.ShowDialog();
        }

        private void ShowWarningMessageBox(string messageKey)
        {
            // Posts the message box to the Dispatcher so this can be called from the worker
            // thread; it returns at once without waiting for the user.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                string title = (string)Application.Current.TryFindResource("warning");
                string warningMessage = (string)Application.Current.TryFindResource(messageKey);
                MessageBox.Show(this, warningMessage, title, MessageBoxButton.OK, MessageBoxImage.Warning);
            }));
        }
    }
}
