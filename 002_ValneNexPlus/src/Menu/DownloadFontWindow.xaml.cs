/*
 * Lets the user pick a connected reader with multi-language support and writes the bundled
 * language tables and fonts into its memory. InitializeLanguageInformation fixes the download
 * order and each item's start address. DownloadFont_Clicked then sends every item in 4096-byte
 * pages on a background worker inside a modal progress window, between a begin and an end
 * transaction call. The combo box selection decides the reader; a busy reader is deselected, so
 * the download step then skips the device.
 */
using ElnoTra.KDC.SDK;
using ValneNex.Common;
using ValneNex.Menu.Language;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ValneNex.Menu
{
    /// <summary>
    /// DownloadFontWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class DownloadFontWindow : Window
    {
        /// <summary>
        /// One downloadable item: display name, raw bytes and the nominal device address of its
        /// first page.
        /// </summary>
        private class LanguageInfo
        {
            internal string Name { get; set; } = string.Empty;
            internal byte[] Data { get; set; }
            internal uint Start { get; set; } = 0;
        }

        /// <summary>
        /// Milliseconds the completion text stays on screen before the progress window closes.
        /// </summary>
        private const int WAIT_TIME_FONT_DOWNLOADED = 2000;
        
        private const uint ENGLISH_STRING_ADDR = 0x700000;
        private const uint GERMAN_STRING_ADDR = 0x703000;
        private const uint FRENCH_STRING_ADDR = 0x706000;
        private const uint ITALIAN_STRING_ADDR = 0x709000;
        private const uint SPANISH_STRING_ADDR = 0x70C000;
        private const uint KOREAN_STRING_ADDR = 0x70F000;
        private const uint JAPANESE_STRING_ADDR = 0x712000;
        /// <summary>
        /// Subtracted from every start address when the reader does not report an external memory
        /// size of 8.
        /// </summary>
        private const uint MEMORY_4M_OFFSET = 0x400000;
        
        private const uint KS_FONT_ADDR = 0x720000;
        private const uint KANJI_FONT_ADDR = 0x740000;
        /// <summary>
        /// Page size in bytes; every DownloadFontData call sends one full page.
        /// </summary>
        private const int FONT_PAGE_SIZE = 1024 * 4;
        

        public RequestKDCReaderWrapperList requestKDCReaderWrapperList;

        private KDCReaderWrapper readerWrapper;
        private List<KDCReaderWrapper> availWrapperList = new List<KDCReaderWrapper>();
        private List<LanguageInfo> languages;


        public DownloadFontWindow()
        {
            InitializeComponent();

            this.InitializeLanguageInformation();
        }        

        /// <summary>
        /// List order is download order; each Start is the address before the memory-size offset is
        /// applied.
        /// </summary>
        private void InitializeLanguageInformation()
        {
            var ml = ValneNex.Menu.Language.MultiLanguage.Instance;

            languages = new List<LanguageInfo>();
            languages.Add(new LanguageInfo() { Name = "English", Data = ml.English, Start = ENGLISH_STRING_ADDR });
            languages.Add(new LanguageInfo() { Name = "French", Data = ml.French, Start = FRENCH_STRING_ADDR });
            languages.Add(new LanguageInfo() { Name = "Italian", Data = ml.Italian, Start = ITALIAN_STRING_ADDR });
            languages.Add(new LanguageInfo() { Name = "Spanish", Data = ml.Spanish, Start = SPANISH_STRING_ADDR });
            languages.Add(new LanguageInfo() { Name = "Korean", Data = ml.Korean, Start = KOREAN_STRING_ADDR });
            languages.Add(new LanguageInfo() { Name = "Korean font", Data = ml.KsFont, Start = KS_FONT_ADDR });
            languages.Add(new LanguageInfo() { Name = "Japanese", Data = ml.Japanese, Start = JAPANESE_STRING_ADDR });
            languages.Add(new LanguageInfo() { Name = "Japanese font", Data = ml.KanjiFont, Start = KANJI_FONT_ADDR });
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshWrapperList();

            // Selecting the first listed reader raises SelectionChanged, which sets readerWrapper.
            availDeviceComboBox.SelectedIndex = 0;
        }

        private void RefreshWrapperList()
        {
            var list = requestKDCReaderWrapperList?.Invoke();

            availWrapperList.Clear();

            foreach (KDCReaderWrapper entry in list)
            {
                // Only connected readers with multi-language support are listed; combo item i maps
                // to availWrapperList[i].
                if (entry.kdcReader.IsConnected() == true && entry.IsMultiLanguageSupported == true)
                {
                    availWrapperList.Add(entry);
                }
            }

            availDeviceComboBox.Items.Clear();

            foreach (KDCReaderWrapper entry in availWrapperList)
            {
                var aItem = String.Format("{0} - {1}", entry.ComPort, entry.nameANDnumber);
                availDeviceComboBox.Items.Add(aItem);
            }
        }

        

        private void AvailDeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var box = (sender as ComboBox);

            if (availWrapperList.Count <= box.SelectedIndex || box.SelectedIndex < 0)
            {
                return;
            }
            readerWrapper = availWrapperList[box.SelectedIndex];

            if (readerWrapper == null)
            {
                this.ShowWarningMessageBox("no_kdc_selected");
                return;
            }

            if (readerWrapper.IsBusy == true)
            {
                // A busy reader is dropped, so a later download skips the device until another
                // selection is made.
                readerWrapper = null;
                ShowWarningMessageBox("error_device_busy");
                return;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == downloadFontButton)
            {
                DownloadFont_Clicked();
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

        private void DownloadFont_Clicked()
        {
            var caption = (String)Application.Current.TryFindResource("wait_download_font");

            ShowProgressWithAction(caption, (window) =>
            {
                // Null-conditional access turns the action into a no-op when no reader is selected
                // or it is disconnected.
                var sdk = readerWrapper?.kdcReader;
                if (sdk?.IsConnected() == true)
                {
                    // Addresses shift down by 0x400000 unless the reader reports 8; for example,
                    // English then starts at 0x700000 - 0x400000 = 0x300000.
                    uint toffset = sdk.GetExternalMemorySize() == 8 ? 0 : MEMORY_4M_OFFSET;

                    sdk.BeginDownloadFontTransaction();

                    var buffer = new byte[FONT_PAGE_SIZE];

                    int nPages = 0;
                    foreach (var entry in languages)
                    {
                        // Updated per item so the user sees which item is being sent.
                        window.Text = String.Format("{0} downloading..", entry.Name);

                        // buffer에 data 복사

                        nPages = (entry.Data.Length + FONT_PAGE_SIZE - 1) / FONT_PAGE_SIZE;

                        // nPages rounds up: 10000 bytes give (10000 + 4095) / 4096 = 3 pages, the
                        // last carrying 10000 - 8192 = 1808 bytes.
                        for (int i = 0; i < nPages; i++)
                        {
                            // Clearing first zero-fills the unused tail of the last page, so the
                            // device still receives a full page.
                            Array.Clear(buffer, 0, buffer.Length);
                            Array.Copy(entry.Data, i * FONT_PAGE_SIZE, buffer, 0, Math.Min(buffer.Length, entry.Data.Length - i * FONT_PAGE_SIZE));

                            // Page i lands at Start - toffset + i * 4096; page 2 of English on the
                            // offset path goes to 0x302000.
                            sdk.DownloadFontData(buffer, (uint)(entry.Start - toffset + (i * FONT_PAGE_SIZE)));
                        }
                    }

                    // Closes the transaction once, after all items have been sent.
                    sdk.EndDownloadFontTransaction();

                    {
                        // 폰트 다운로드 완료
                        window.Text = (String)Application.Current.TryFindResource("font_downloaded");
                        // Holds the worker so the completion text stays visible; the progress
                        // window closes only when the action returns.
                        System.Threading.Thread.Sleep(WAIT_TIME_FONT_DOWNLOADED);
                    }
                }
            });
        }
        
        private void RefreshButton_Clicked()
        {
            RefreshWrapperList();

            // Re-lists readers and reselects the first one, which reruns the selection checks.
            availDeviceComboBox.SelectedIndex = 0;
        }

        private void ExitButton_Clicked()
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Runs action off the UI thread behind a modal progress window; errors from action appear
        /// in a warning box, and the caller resumes only after the window closes.
        /// </summary>
        private void ShowProgressWithAction(string text, Action<ProgressWindow> action)
        {
            var pw = new ProgressWindow()
            {
                Text = text
            };

            pw.Loaded += (w, args) =>
            {
                var window = (ProgressWindow)w;
                var worker = new System.ComponentModel.BackgroundWorker();

                worker.DoWork += (s, workerArgs) =>
                {
                    action.Invoke(window);
                };

                worker.RunWorkerCompleted += (s, workerArgs) =>
                {
                    window.Done = true;
                    window.Close();
                    if (workerArgs.Error != null)
                    {
                        MessageBox.Show(this, workerArgs.Error.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                };

                worker.RunWorkerAsync();
            };

            pw.Owner = Application.Current.MainWindow;
            pw.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            pw.ShowDialog();
        }

        private void ShowWarningMessageBox(string messageKey)
        {
            // Queued on the dispatcher, so it returns at once and the box appears afterwards.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var caption = (String)Application.Current.TryFindResource("warning");
                var message = (String)Application.Current.TryFindResource(messageKey);
                MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }));
        }
    }
}
