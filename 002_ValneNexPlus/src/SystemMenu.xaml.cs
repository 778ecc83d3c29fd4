/*
 * Shows a modal dialog that reads a KDC reader's status and general settings, lets the user edit
 * them, and writes back the settings that differ. ShowDialog(owner, wrapper) stores the reader
 * wrapper. Loaded fills the controls with defaults, then runs GetSystemMenu on a background worker
 * behind a progress window. GetSystemMenu caches the reader's values in the ...SystemMenuEntry
 * fields and posts them to the controls through the Dispatcher. Saving runs SetSystemMenu the same
 * way: it reads the controls on the UI thread, compares them with the cached fields and calls a
 * reader setter where they differ, optionally followed by a chunked download of language strings
 * and fonts. Closing drops the wrapper and empties the combo box lists.
 */
using ElnoTra.KDC.SDK;
using ValneNex.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace ValneNex
{
    /// <summary>
    /// SystemMenu.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class SystemMenu : Window
    {
        /// <summary>
        /// Range for the sleep timeout box. InitSystemMenu applies it to the box, and the public
        /// properties below expose it to XAML bindings.
        /// </summary>
        const int SYSTEM_SLEEP_TIMEOUT_MIN = 0;
        const int SYSTEM_SLEEP_TIMEOUT_MAX = 600;

        /// <summary>
        /// Range for the hibernation timeout box, applied the same way as the sleep timeout range.
        /// </summary>
        const int SYSTEM_HIBERNATION_TIMEOUT_MIN = 0;
        const int SYSTEM_HIBERNATION_TIMEOUT_MAX = 60;

        /// <summary>
        /// Byte length of each language string table. It is an exact multiple of the 4096-byte
        /// download chunk, so each table goes out in 3 chunks.
        /// </summary>
        const int STRING_SIZE = 12288;
        /// <summary>
        /// Byte lengths of the two font images; DownloadFont zero-pads their final partial chunk.
        /// </summary>
        const int KS_FONTSIZE = 70500;
        const int KANJI_FONT_SIZE = 224864;
        /// <summary>
        /// Subtracted from every base address below when the reader does not report an external
        /// memory size of 8. For example, ENGLISH_STRING_BASE 7340032 becomes 3145728.
        /// </summary>
        const int MEMORY_4M_OFFSET = 4194304;

        /// <summary>
        /// String table addresses sit back to back, each STRING_SIZE (12288) above the previous
        /// one, from English through Japanese.
        /// </summary>
        const int ENGLISH_STRING_BASE = 7340032;
        const int GERMAN_STRING_BASE = 7352320;
        const int FRENCH_STRING_BASE = 7364608;
        const int ITALIAN_STRING_BASE = 7376896;
        const int SPANISH_STRING_BASE = 7389184;
        const int KOREAN_STRING_BASE = 7401472;
        /// <summary>
        /// The two font images are placed above the string tables. The Korean font ends at 7471104
        /// + 70500 = 7541604, below KANJI_FONT_ADDR.
        /// </summary>
        const int KS_FONT_ADDR = 7471104;
        const int JAPANESE_STRING_BASE = 7413760;
        const int KANJI_FONT_ADDR = 7602176;

        /// <summary>
        /// Values last read from the reader by GetSystemMenu. SetSystemMenu compares the edited
        /// control values against them, so a setting is only written when it differs from what was
        /// read.
        /// </summary>
        private int _sleepTimeoutSystemMenuEntry;
        private Volume _beepVolumeSystemMenuEntry;
        private bool _isMfiModeEnabledSystemMenuEntry;
        private MultiLanguage _languageSystemMenuEntry;
        private int _hibernationTimeoutSystemMenuEntry;
        private bool _beepSoundSystemMenuEntry;
        private bool _autoEraseMemorySystemMenuEntry;
        private bool _menuBarcodeSystemMenuEntry;
        /// <summary>
        /// -1 means the USB mode was not read because the reader lacks OTG support. It keeps the
        /// OTG check box disabled and blocks SetUSBMode.
        /// </summary>
        private int _usbModeSystemMenuEntry = -1;
        /// <summary>
        /// Both of these must be true before the MFi mode is read or taken from the combo box.
        /// </summary>
        private bool _authChipInstalledSystemMenuEntry;
        private bool _isMfiModeSupportedSystemMenuEntry;

        /// <summary>
        /// Exposed because DataContext is this window, so XAML can bind to these limits.
        /// </summary>
        public int SystemSleepTimeoutMin { get { return SYSTEM_SLEEP_TIMEOUT_MIN; } }
        public int SystemSleepTimeoutMax { get { return SYSTEM_SLEEP_TIMEOUT_MAX; } }

        ObservableCollection<string> _beepVolumeSystemMenuList;
        ObservableCollection<string> _mfiModeSystemMenuList;
        ObservableCollection<string> _languageSystemMenuList;

        public int SystemHibernationTimeoutMin { get { return SYSTEM_HIBERNATION_TIMEOUT_MIN; } }
        public int SystemHibernationTimeoutMax { get { return SYSTEM_HIBERNATION_TIMEOUT_MAX; } }

        /// <summary>
        /// Set only through ShowDialog(owner, wrapper) and cleared on Closing. Every reader call
        /// below is guarded by a null check, apart from InitSystemMenu.
        /// </summary>
        private KDCReaderWrapper _kdcReaderWrapper;

        /// <summary>
        /// Handlers are attached before InitializeComponent, and DataContext is set to this window
        /// so bindings resolve against its own properties.
        /// </summary>
        public SystemMenu()
        {
            Loaded += SystemMenu_Loaded;
            Closing += SystemMenu_Closing;

            InitializeComponent();

            DataContext = this;
        }

        /// <summary>
        /// Controls are reset synchronously first, so they show defaults while the background read
        /// is still running.
        /// </summary>
        private void SystemMenu_Loaded(object sender, RoutedEventArgs e)
        {
            InitSystemMenu();

            // GetSystemMenu runs on a worker thread while the progress window is shown modally.
            // This handler does not return until the read finishes and the progress window closes.
            ShowProgressWithAction("Getting general settings...", window =>
            {
                GetSystemMenu();
            });
        }

        /// <summary>
        /// Releasing the wrapper makes the null checks in any later reader call skip the reader.
        /// Detaching ItemsSource before clearing keeps the combo boxes from reacting to the emptied
        /// lists.
        /// </summary>
        private void SystemMenu_Closing(object sender, CancelEventArgs e)
        {
            _kdcReaderWrapper = null;

            _comboBoxSystemBeepVolume.ItemsSource = null;
            _comboBoxSystemMFiMode.ItemsSource = null;
            _comboBoxSystemLanguage.ItemsSource = null;

            if (_beepVolumeSystemMenuList != null)
            {
                _beepVolumeSystemMenuList.Clear();
                _beepVolumeSystemMenuList = null;
            }

            if (_mfiModeSystemMenuList != null)
            {
                _mfiModeSystemMenuList.Clear();
                _mfiModeSystemMenuList = null;
            }

            if (_languageSystemMenuList != null)
            {
                _languageSystemMenuList.Clear();
                _languageSystemMenuList = null;
            }
        }

        /// <summary>
        /// The wrapper must be stored before the base ShowDialog call. The Loaded handler runs
        /// InitSystemMenu, which reads IsKDC180 and IsJapanese from the wrapper without a null
        /// check.
        /// </summary>
        public void ShowDialog(Window owner, KDCReaderWrapper kdcReaderWrapper)
        {
            Owner = owner;

            _kdcReaderWrapper = kdcReaderWrapper;

            this.ShowDialog();
        }

        /// <summary>
        /// Puts every control into a neutral state. Features that depend on the reader (MFi, menu
        /// barcode, OTG, language, hibernation) start disabled, and GetSystemMenu enables them when
        /// supported.
        /// </summary>
        void InitSystemMenu()
        {
            _txtSystemMemoryStatus.Text = string.Empty;
            _txtSystemFWVer.Text = string.Empty;
            _txtSystemSerialNo.Text = string.Empty;
            _txtSystemBatLevel.Text = string.Empty;
            _txtSystemExBatLevel.Text = string.Empty;

            _txtSystemSleepTimeout.Min = SYSTEM_SLEEP_TIMEOUT_MIN;
            _txtSystemSleepTimeout.Max = SYSTEM_SLEEP_TIMEOUT_MAX;
            _txtSystemSleepTimeout.Text = SYSTEM_SLEEP_TIMEOUT_MIN.ToString();

            // Index 0 is Low and index 1 is High. SetSystemMenu casts the selected index straight
            // to Volume, so this order must match that enum.
            _beepVolumeSystemMenuList = new ObservableCollection<string>();
            _beepVolumeSystemMenuList.Add("Low");
            _beepVolumeSystemMenuList.Add("High");
            _comboBoxSystemBeepVolume.ItemsSource = _beepVolumeSystemMenuList;
            _comboBoxSystemBeepVolume.SelectedIndex = 0;

            _mfiModeSystemMenuList = new ObservableCollection<string>();
            _mfiModeSystemMenuList.Add("Disabled");
            _mfiModeSystemMenuList.Add("Enabled");
            _comboBoxSystemMFiMode.ItemsSource = _mfiModeSystemMenuList;
            _comboBoxSystemMFiMode.SelectedIndex = 0;

            // Enabled later only if the reader reports MFi support.
            _comboBoxSystemMFiMode.IsEnabled = false;

            _chkBoxSystemBeepSound.IsChecked = false;
            _chkBoxSystemAutoEraseMemory.IsChecked = false;

            _chkBoxSystemMenuBarcode.IsEnabled = false;
            _chkBoxSystemMenuBarcode.IsChecked = false;

            _chkBoxSystemOTGMode.IsEnabled = false;
            _chkBoxSystemOTGMode.IsChecked = false;

            // List positions are tied to MultiLanguage values: GetSystemMenu and SetSystemMenu
            // convert between them by index arithmetic. Reordering or inserting entries breaks
            // both conversions.
            _languageSystemMenuList = new ObservableCollection<string>();
            _languageSystemMenuList.Add("English only");

            _languageSystemMenuList.Add("English");
            _languageSystemMenuList.Add("French");
            _languageSystemMenuList.Add("Italian");
            _languageSystemMenuList.Add("Spanish");

            // On a KDC180 exactly one of Korean or Japanese is listed, chosen by IsJapanese. Other
            // models list both, giving 7 entries.
            if (!_kdcReaderWrapper.IsKDC180 || !_kdcReaderWrapper.IsJapanese)
            {
                _languageSystemMenuList.Add("Korean");
            }

            if (!_kdcReaderWrapper.IsKDC180 || _kdcReaderWrapper.IsJapanese)
            {
                _languageSystemMenuList.Add("Japanese");
            }

            _comboBoxSystemLanguage.ItemsSource = _languageSystemMenuList;
            _comboBoxSystemLanguage.SelectedIndex = 0;

            // Stays disabled unless the reader supports multiple languages.
            _comboBoxSystemLanguage.IsEnabled = false;

            _txtSystemHibernationTimeout.IsEnabled = false;
            _txtSystemHibernationTimeout.Min = SYSTEM_HIBERNATION_TIMEOUT_MIN;
            _txtSystemHibernationTimeout.Max = SYSTEM_HIBERNATION_TIMEOUT_MAX;
            _txtSystemHibernationTimeout.Text = SYSTEM_HIBERNATION_TIMEOUT_MIN.ToString();

            _txtSystemCurrentDate.Text = string.Empty;
            _txtSystemCurrentTime.Text = string.Empty;
        }

        /// <summary>
        /// Runs on the progress worker thread. Reader queries happen here, and every control update
        /// is posted to the UI thread in one BeginInvoke. If the reader is not connected nothing is
        /// read, and the controls keep their InitSystemMenu defaults.
        /// </summary>
        private void GetSystemMenu()
        {
            try
            {
                if (_kdcReaderWrapper != null && _kdcReaderWrapper.kdcReader != null && _kdcReaderWrapper.kdcReader.IsConnected())
                {
                    int barcodeStored = 0;
                    int memoryLeft = 0;
                    int batLevel = 0;
                    int exBatLevel = 0;
                    string fwVer = string.Empty;
                    string fwBuildVer = string.Empty;
                    string serialNo = string.Empty;

                    // The cache is reset to defaults first. Values for features the reader does
                    // not support then stay at these defaults, which SetSystemMenu also uses as
                    // its baseline.
                    _sleepTimeoutSystemMenuEntry = 0;
                    _beepVolumeSystemMenuEntry = Volume.LOW;
                    _isMfiModeEnabledSystemMenuEntry = false;
                    _languageSystemMenuEntry = MultiLanguage.ENGLISH_ONLY;
                    _hibernationTimeoutSystemMenuEntry = 0;
                    _beepSoundSystemMenuEntry = false;
                    _autoEraseMemorySystemMenuEntry = false;
                    _menuBarcodeSystemMenuEntry = false;
                    _usbModeSystemMenuEntry = -1;
                    _authChipInstalledSystemMenuEntry = false;
                    _isMfiModeSupportedSystemMenuEntry = false;

                    barcodeStored = _kdcReaderWrapper.kdcReader.GetNumberOfStoredBarcode();
                    memoryLeft = _kdcReaderWrapper.kdcReader.GetMemoryLeft();
                    fwVer = _kdcReaderWrapper.kdcReader.GetFirmwareVersion();
                    fwBuildVer = _kdcReaderWrapper.kdcReader.GetFirmwareBuildVersion();
                    serialNo = _kdcReaderWrapper.kdcReader.GetSerialNumber();
                    batLevel = _kdcReaderWrapper.kdcReader.GetBatteryLevel();
                    exBatLevel = _kdcReaderWrapper.kdcReader.GetExtendedBatteryLevel();
                    _sleepTimeoutSystemMenuEntry = _kdcReaderWrapper.kdcReader.GetSleepTimeout();
                    _beepVolumeSystemMenuEntry = _kdcReaderWrapper.kdcReader.GetBeeperVolume();
                    _authChipInstalledSystemMenuEntry = _kdcReaderWrapper.kdcReader.IsiOSAuthenticationChipInstalled();
                    _isMfiModeSupportedSystemMenuEntry = _kdcReaderWrapper.kdcReader.IsMfiModeSupported();

                    // MFi mode is queried only when it is supported and the authentication chip is
                    // present. Otherwise the cached value stays false.
                    if (_isMfiModeSupportedSystemMenuEntry && _authChipInstalledSystemMenuEntry)
                    {
                        _isMfiModeEnabledSystemMenuEntry = _kdcReaderWrapper.kdcReader.ISMFiModeEnabled();
                    }

                    _beepSoundSystemMenuEntry = _kdcReaderWrapper.kdcReader.IsBeepSoundEnabled();
                    _autoEraseMemorySystemMenuEntry = _kdcReaderWrapper.kdcReader.IsAutoEraseEnabled();

                    if (_kdcReaderWrapper.IsNewTypeByte)
                    {
                        _menuBarcodeSystemMenuEntry = _kdcReaderWrapper.kdcReader.IsMenuBarcodeStateEnabled();
                    }

                    if (_kdcReaderWrapper.IsOTGSupported)
                    {
                        _usbModeSystemMenuEntry = _kdcReaderWrapper.kdcReader.GetUSBMode();
                    }

                    if (_kdcReaderWrapper.IsMultiLanguageSupported)
                    {
                        _languageSystemMenuEntry = _kdcReaderWrapper.kdcReader.GetMultiLanguage();
                    }

                    if (_kdcReaderWrapper.IsHibernationSupported)
                    {
                        _hibernationTimeoutSystemMenuEntry = _kdcReaderWrapper.kdcReader.GetHibernationTimeout();
                    }

                    // Every reader value is captured in locals or fields before the UI update is
                    // queued, so the posted delegate makes no reader calls.
                    var kdcDateTime = _kdcReaderWrapper.kdcReader.GetTime();

                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Battery values outside 0–100 are shown as 0 %. An extended battery level
                        // of 0 or less, or above 100, also disables its text box.
                        if (batLevel < 0 || batLevel > 100)
                        {
                            batLevel = 0;
                        }

                        if (exBatLevel <= 0 || exBatLevel > 100)
                        {
                            _txtSystemExBatLevel.IsEnabled = false;
                            exBatLevel = 0;
                        }

                        _txtSystemMemoryStatus.Text = string.Format("{0} Stored/{1}KB Left", barcodeStored, memoryLeft);
                        _txtSystemFWVer.Text = fwVer + " " + fwBuildVer;
                        _txtSystemSerialNo.Text = serialNo;

                        _txtSystemBatLevel.Text = batLevel.ToString() + " %";
                        _txtSystemExBatLevel.Text = exBatLevel.ToString() + " %";

                        _txtSystemSleepTimeout.Text = _sleepTimeoutSystemMenuEntry.ToString();
                        // Any volume other than HIGH selects Low.
                        _comboBoxSystemBeepVolume.SelectedIndex = _beepVolumeSystemMenuEntry == Volume.HIGH ? 1 : 0;

                        _comboBoxSystemMFiMode.IsEnabled = _isMfiModeSupportedSystemMenuEntry;
                        // Without MFi support the selection is cleared (-1) rather than showing
                        // Disabled.
                        _comboBoxSystemMFiMode.SelectedIndex = _isMfiModeSupportedSystemMenuEntry ? (_isMfiModeEnabledSystemMenuEntry ? 1 : 0) : -1;

                        _chkBoxSystemBeepSound.IsChecked = _beepSoundSystemMenuEntry;
                        _chkBoxSystemAutoEraseMemory.IsChecked = _autoEraseMemorySystemMenuEntry;

                        _chkBoxSystemMenuBarcode.IsEnabled = _kdcReaderWrapper.IsNewTypeByte;
                        _chkBoxSystemMenuBarcode.IsChecked = _menuBarcodeSystemMenuEntry;

                        // Enabled only when a USB mode was actually read. The box is checked when
                        // that mode is 2, matching the value SetSystemMenu writes for a checked
                        // box.
                        _chkBoxSystemOTGMode.IsEnabled = _usbModeSystemMenuEntry > -1;
                        _chkBoxSystemOTGMode.IsChecked = (_usbModeSystemMenuEntry == 0x0002);

                        _comboBoxSystemLanguage.IsEnabled = _kdcReaderWrapper.IsMultiLanguageSupported;
                        // Language values 0 and 1 keep their list index, and each higher value
                        // moves down one place. For example, value 3 selects index 2, French.
                        _comboBoxSystemLanguage.SelectedIndex = ((int)_languageSystemMenuEntry < 2) ? (int)_languageSystemMenuEntry : (int)_languageSystemMenuEntry - 1;
                        // When Korean was left out of the list, Japanese sits one slot lower, so
                        // the index is reduced once more.
                        if (_languageSystemMenuEntry == MultiLanguage.JAPANESE && !_languageSystemMenuList.Contains("Korean"))
                        {
                            _comboBoxSystemLanguage.SelectedIndex--;
                        }

                        _txtSystemHibernationTimeout.IsEnabled = _kdcReaderWrapper.IsHibernationSupported;
                        _txtSystemHibernationTimeout.Text = _hibernationTimeoutSystemMenuEntry.ToString();

                        // Parts are printed without zero padding, so 09:05:07 shows as 9:5:7.
                        _txtSystemCurrentDate.Text = string.Format("{0}/{1}/{2}", kdcDateTime.Year, kdcDateTime.Month, kdcDateTime.Day);
                        _txtSystemCurrentTime.Text = string.Format("{0}:{1}:{2}", kdcDateTime.Hour, kdcDateTime.Minute, kdcDateTime.Second);
                    }));
                }
            }
            catch (Exception ex)
            {
                // A read failure reports the message and closes the settings window, since the
                // controls would hold no reader values.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show(this, ex.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    Close();
                }));
            }

            // Runs on both the success and failure paths. It leaves the reader with
            // IsWakeupRequired set to true after the read.
            if (_kdcReaderWrapper != null && _kdcReaderWrapper.kdcReader != null)
            {
                _kdcReaderWrapper.kdcReader.IsWakeupRequired = true;
            }
        }

        /// <summary>
        /// Runs on the progress worker thread with the ProgressWindow as obj. It writes only the
        /// settings that differ from the cached reader values, may then download language data, and
        /// closes this window unless an exception occurs.
        /// </summary>
        private void SetSystemMenu(object obj)
        {
            try
            {
                if (_kdcReaderWrapper != null && _kdcReaderWrapper.kdcReader != null && _kdcReaderWrapper.kdcReader.IsConnected())
                {
                    // The -1 and NONE starting values mark "not read"; the control values replace
                    // them on the UI thread below.
                    var readingDone = false;

                    int sleepTimeoutSystemMenuEntryNew = -1;
                    Volume beepVolumeSystemMenuEntryNew = Volume.NONE;
                    bool isMfiModeEnabledSystemMenuEntryNew = false;
                    bool beepSoundSystemMenuEntryNew = false;
                    bool autoEraseMemorySystemMenuEntryNew = false;
                    bool menuBarcodeSystemMenuEntryNew = false;
                    int usbModeSystemMenuEntryNew = -1;
                    MultiLanguage languageSystemMenuEntryNew = MultiLanguage.ENGLISH_ONLY;
                    int hibernationTimeoutSystemMenuEntryNew = -1;
                    var downloadMessageConfirmed = false;

                    ProgressWindow progWnd = (ProgressWindow)obj;
                    // Dispatcher.Invoke blocks until the delegate has run, because the controls
                    // can only be read on the UI thread.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        int.TryParse(_txtSystemSleepTimeout.Text, out sleepTimeoutSystemMenuEntryNew);
                        // Relies on the combo box order Low = 0, High = 1 matching the Volume
                        // values.
                        beepVolumeSystemMenuEntryNew = (Volume)_comboBoxSystemBeepVolume.SelectedIndex;

                        // The MFi choice is read only under the same condition GetSystemMenu used
                        // to read it. Otherwise both values stay false and EnableMFiMode is not
                        // called.
                        if (_isMfiModeSupportedSystemMenuEntry && _authChipInstalledSystemMenuEntry)
                        {
                            isMfiModeEnabledSystemMenuEntryNew = _comboBoxSystemMFiMode.SelectedIndex == 1;
                        }

                        beepSoundSystemMenuEntryNew = _chkBoxSystemBeepSound.IsChecked.Value;
                        autoEraseMemorySystemMenuEntryNew = _chkBoxSystemAutoEraseMemory.IsChecked.Value;

                        if (_kdcReaderWrapper.IsNewTypeByte)
                        {
                            menuBarcodeSystemMenuEntryNew = _chkBoxSystemMenuBarcode.IsChecked.Value;
                        }

                        if (_kdcReaderWrapper.IsOTGSupported)
                        {
                            // A checked OTG box writes mode 2, an unchecked box writes 1. Without
                            // OTG support the value stays -1 and no mode is written.
                            usbModeSystemMenuEntryNew = _chkBoxSystemOTGMode.IsChecked.Value ? 0x0002 : 0x0001;
                        }

                        if (_kdcReaderWrapper.IsMultiLanguageSupported)
                        {
                            // Reverses the mapping in GetSystemMenu. Indexes 0 and 1 keep their
                            // value, and higher indexes move up one, so index 2 (French) becomes
                            // value 3.
                            languageSystemMenuEntryNew = (MultiLanguage)_comboBoxSystemLanguage.SelectedIndex;

                            if ((int)languageSystemMenuEntryNew > 1)
                            {
                                languageSystemMenuEntryNew++;
                            }

                            // The list leaves Korean out on a Japanese KDC180
                            if (languageSystemMenuEntryNew == MultiLanguage.KOREAN && !_languageSystemMenuList.Contains("Korean"))
                            {
                                languageSystemMenuEntryNew = MultiLanguage.JAPANESE;
                            }
                        }

                        if (_kdcReaderWrapper.IsHibernationSupported)
                        {
                            // Parsed only when hibernation is supported. A failed parse yields 0,
                            // as with the sleep timeout.
                            int.TryParse(_txtSystemHibernationTimeout.Text, out hibernationTimeoutSystemMenuEntryNew);
                        }

                        readingDone = true;
                    }));

                    // Normally readingDone is already true after Invoke returns. Otherwise this
                    // loop waits at most 20 × 100 ms = 2 s before comparing whatever values were
                    // read.
                    var retryCount = 20;
                    while (!readingDone)
                    {
                        System.Threading.Thread.Sleep(100);

                        retryCount -= 1;

                        if (retryCount <= 0)
                        {
                            break;
                        }
                    }

                    // Each setting below is sent to the reader only when it differs from the value
                    // cached by GetSystemMenu, so unchanged settings cause no reader traffic.
                    if (sleepTimeoutSystemMenuEntryNew != _sleepTimeoutSystemMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetSleepTimeout(sleepTimeoutSystemMenuEntryNew);
                    }

                    if (beepVolumeSystemMenuEntryNew != _beepVolumeSystemMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetBeeperVolume(beepVolumeSystemMenuEntryNew);
                    }

                    if (isMfiModeEnabledSystemMenuEntryNew != _isMfiModeEnabledSystemMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.EnableMFiMode(isMfiModeEnabledSystemMenuEntryNew);
                    }

                    if (beepSoundSystemMenuEntryNew != _beepSoundSystemMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.EnableBeepSound(beepSoundSystemMenuEntryNew);
                    }

                    if (autoEraseMemorySystemMenuEntryNew != _autoEraseMemorySystemMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.EnableAutoErase(autoEraseMemorySystemMenuEntryNew);
                    }

                    if (menuBarcodeSystemMenuEntryNew != _menuBarcodeSystemMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.EnableMenuBarcodeState(menuBarcodeSystemMenuEntryNew);
                    }

                    // The -1 check keeps readers without OTG support from receiving a USB mode.
                    if (usbModeSystemMenuEntryNew > -1 && usbModeSystemMenuEntryNew != _usbModeSystemMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetUSBMode(usbModeSystemMenuEntryNew);
                    }

                    // After a language change, any language other than value 0 may need string
                    // tables on the reader. If they are missing, the user is asked whether to
                    // download them.
                    if (languageSystemMenuEntryNew != _languageSystemMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetMultiLanguage(languageSystemMenuEntryNew);

                        if ((int)languageSystemMenuEntryNew > 0)
                        {
                            if (!_kdcReaderWrapper.kdcReader.IsLanguageStringsAndFontsFound())
                            {
                                var message = "No language strings and fonts are found.\r\nDo you want to download it now?";
                                var caption = "Download Font";
                                downloadMessageConfirmed = MessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Cancel) == MessageBoxResult.Yes;
                            }
                        }
                    }

                    if (hibernationTimeoutSystemMenuEntryNew != _hibernationTimeoutSystemMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetHibernationTimeout(hibernationTimeoutSystemMenuEntryNew);
                    }

                    // This block follows the same sequence as ProcessDownloadFont, but reports
                    // progress on the ProgressWindow passed in as obj.
                    if (downloadMessageConfirmed)
                    {
                        int offset = 0;
                        int externalMemorySize = -1;
                        ValneNex.Menu.Language.MultiLanguage fonts = null;

                        // An external memory size of 8 keeps the base addresses as they are. Any
                        // other size, including failure values, shifts every address down by
                        // MEMORY_4M_OFFSET.
                        externalMemorySize = _kdcReaderWrapper.kdcReader.GetExternalMemorySize();
                        _kdcReaderWrapper.kdcReader.IsWakeupRequired = false;
                        offset = (externalMemorySize == 8) ? 0 : MEMORY_4M_OFFSET;

                        // All DownloadFont calls must fall between BeginDownloadFontTransaction
                        // and EndDownloadFontTransaction. An exception in between skips the End
                        // call and goes to the catch below.
                        _kdcReaderWrapper.kdcReader.BeginDownloadFontTransaction();

                        fonts = ValneNex.Menu.Language.MultiLanguage.Instance;

                        if (fonts.English != null)
                        {
                            progWnd.Text = "English downloading...";
                            DownloadFont(fonts.English, STRING_SIZE, ENGLISH_STRING_BASE - offset, "English");
                        }

                        if (fonts.French != null)
                        {
                            progWnd.Text = "French downloading...";
                            DownloadFont(fonts.French, STRING_SIZE, FRENCH_STRING_BASE - offset, "French");
                        }

                        if (fonts.Italian != null)
                        {
                            progWnd.Text = "Italian downloading...";
                            DownloadFont(fonts.Italian, STRING_SIZE, ITALIAN_STRING_BASE - offset, "Italian");
                        }
                        
                        if (fonts.Spanish != null)
                        {
                            progWnd.Text = "Spanish downloading...";
                            DownloadFont(fonts.Spanish, STRING_SIZE, SPANISH_STRING_BASE - offset, "Spanish");
                        }

                        // The same KDC180 rule as the language list: a KDC180 gets only Korean or
                        // only Japanese data, other models get both.
                        if (!_kdcReaderWrapper.IsKDC180 || !_kdcReaderWrapper.IsJapanese)
                        {
                            if (fonts.Korean != null)
                            {
                                progWnd.Text = "Korean downloading...";
                                DownloadFont(fonts.Korean, STRING_SIZE, KOREAN_STRING_BASE - offset, "Korean");
                            }

                            if (fonts.KsFont != null)
                            {
                                progWnd.Text = "Korean font downloading...";
                                DownloadFont(fonts.KsFont, KS_FONTSIZE, KS_FONT_ADDR - offset, "Korean font");
                            }
                        }

                        if (!_kdcReaderWrapper.IsKDC180 || _kdcReaderWrapper.IsJapanese)
                        {
                            if (fonts.Japanese != null)
                            {
                                progWnd.Text = "Japanese downloading...";
                                DownloadFont(fonts.Japanese, STRING_SIZE, JAPANESE_STRING_BASE - offset, "Japanese");
                            }

                            if (fonts.KanjiFont != null)
                            {
                                progWnd.Text = "Japanese font downloading...";
                                DownloadFont(fonts.KanjiFont, KANJI_FONT_SIZE, KANJI_FONT_ADDR - offset, "Japanese font");
                            }
                        }

                        _kdcReaderWrapper.kdcReader.EndDownloadFontTransaction();

                        progWnd.Text = "Font Downloaded";

                        // IsWakeupRequired is false during the transfer and is set back to true
                        // here, once the transaction has ended.
                        _kdcReaderWrapper.kdcReader.IsWakeupRequired = true;

                        // Keeps "Font Downloaded" visible for 2 s before the progress window
                        // closes.
                        System.Threading.Thread.Sleep(2000);
                    }
                }

                // This window closes only after a successful save. On an exception the catch shows
                // the message and leaves the window open for another try.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Close();
                }));
            }
            catch (Exception ex)
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show(this, ex.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }));
            }
        }

        /// <summary>
        /// When the box reports that its minimum was hit, the value wraps to the maximum, 600.
        /// </summary>
        private void _txtSystemSleepTimeout_MinValueLimited(object sender, EventArgs e)
        {
            _txtSystemSleepTimeout.Text = SYSTEM_SLEEP_TIMEOUT_MAX.ToString();
        }

        /// <summary>
        /// When the box reports that its maximum was hit, the value wraps to the minimum, 0.
        /// </summary>
        private void _txtSystemSleepTimeout_MaxValueLimited(object sender, EventArgs e)
        {
            _txtSystemSleepTimeout.Text = SYSTEM_SLEEP_TIMEOUT_MIN.ToString();
        }

        /// <summary>
        /// Same wrap-around for hibernation: the minimum leads to 60 and the maximum leads to 0.
        /// </summary>
        private void _txtSystemHibernationTimeout_MinValueLimited(object sender, EventArgs e)
        {
            _txtSystemHibernationTimeout.Text = SYSTEM_HIBERNATION_TIMEOUT_MAX.ToString();
        }

        private void _txtSystemHibernationTimeout_MaxValueLimited(object sender, EventArgs e)
        {
            _txtSystemHibernationTimeout.Text = SYSTEM_HIBERNATION_TIMEOUT_MIN.ToString();
        }

        /// <summary>
        /// Asks for confirmation, erases the reader's stored barcodes on the progress worker, then
        /// re-reads the count and free memory to refresh the status line.
        /// </summary>
        private void _btnSystemClearMemory_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var message = "Do you want to clear memory?";
                var caption = "Warning";

                if (MessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                {
                    return;
                }

                // Without a connected reader the click does nothing after the confirmation.
                if (_kdcReaderWrapper != null && _kdcReaderWrapper.kdcReader != null && _kdcReaderWrapper.kdcReader.IsConnected())
                {
                    ShowProgressWithAction("Clearing memory...", window =>
                    {
                        var barcodeStored = 0;
                        var memoryLeft = 0;

                        _kdcReaderWrapper.kdcReader.EraseMemory();

                        // IsWakeupRequired is cleared only for the two follow-up queries and
                        // restored right after them.
                        _kdcReaderWrapper.kdcReader.IsWakeupRequired = false;

                        barcodeStored = _kdcReaderWrapper.kdcReader.GetNumberOfStoredBarcode();
                        memoryLeft = _kdcReaderWrapper.kdcReader.GetMemoryLeft();

                        _kdcReaderWrapper.kdcReader.IsWakeupRequired = true;

                        // Keeps the progress window visible for at least 1 s.
                        System.Threading.Thread.Sleep(1000);

                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _txtSystemMemoryStatus.Text = string.Format("{0} Stored/{1}KB Left", barcodeStored, memoryLeft);
                        }));
                    });
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Sends the PC's local clock to the reader. The date and time boxes are not refreshed
        /// here; they change only on the next GetSystemMenu.
        /// </summary>
        private void _btnSystemSynchDateTime_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_kdcReaderWrapper != null && _kdcReaderWrapper.kdcReader != null && _kdcReaderWrapper.kdcReader.IsConnected())
                {
                    ShowProgressWithAction("Syncing current date and time...", window =>
                    {
                        _kdcReaderWrapper.kdcReader.SetTime(DateTime.Now);

                        System.Threading.Thread.Sleep(1000);
                    });
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// SetSystemMenu receives the progress window so it can show download progress in it.
        /// </summary>
        private void _btnSaveSystemMenu_Click(object sender, RoutedEventArgs e)
        {
            ShowProgressWithAction("System settings being updated...", window =>
            {
                SetSystemMenu(window);
            });
        }

        /// <summary>
        /// Sends buf to the reader in 4096-byte chunks at baseAddr, baseAddr + 4096, and so on,
        /// until fontSize bytes are covered. buf must hold at least fontSize bytes; otherwise
        /// BlockCopy throws and the exception is rethrown to the caller.
        /// </summary>
        private void DownloadFont(byte[] buf, int fontSize, int baseAddr, string name)
        {
            try
            {
                var curPos = 0;
                byte[] data = null;

                // The buffer is cleared before each chunk, so the final partial chunk is
                // zero-padded. For KS_FONTSIZE 70500 there are 18 chunks, and the last one, at
                // offset 69632, carries 868 data bytes.
                data = new byte[4096];

                while (curPos < fontSize)
                {
                    Array.Clear(data, 0, data.Length);
                    System.Buffer.BlockCopy(buf, curPos, data, 0, Math.Min(data.Length, fontSize - curPos));
                    // The address is computed as int and then cast to uint, giving absolute reader
                    // addresses such as 7340032 + 4096 for the second English chunk.
                    _kdcReaderWrapper.kdcReader.DownloadFontData(data, (uint)(baseAddr + curPos));
                    curPos += 4096;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Downloads all available string tables and fonts behind a progress window, using the same
        /// address offset, KDC180 language filter and transaction bracketing as the download in
        /// SetSystemMenu.
        /// </summary>
        private void ProcessDownloadFont()
        {
            try
            {
                int offset = 0;
                int externalMemorySize = -1;
                ValneNex.Menu.Language.MultiLanguage fonts = null;

                // Work inside this lambda runs on the worker thread, so its exceptions reach the
                // worker's error message box rather than the catch around it.
                ShowProgressWithAction("Please wait for downloading string table and font...", window =>
                {
                    externalMemorySize = _kdcReaderWrapper.kdcReader.GetExternalMemorySize();
                    _kdcReaderWrapper.kdcReader.IsWakeupRequired = false;
                    // An external memory size of 8 uses the base addresses as they are; any other
                    // size subtracts MEMORY_4M_OFFSET.
                    offset = (externalMemorySize == 8) ? 0 : MEMORY_4M_OFFSET;

                    _kdcReaderWrapper.kdcReader.BeginDownloadFontTransaction();

                    fonts = ValneNex.Menu.Language.MultiLanguage.Instance;

                    if (fonts.English != null)
                    {
                        window.Text = "English downloading...";
                        DownloadFont(fonts.English, STRING_SIZE, ENGLISH_STRING_BASE - offset, "English");
                    }

                    if (fonts.French != null)
                    {
                        window.Text = "French downloading...";
                        DownloadFont(fonts.French, STRING_SIZE, FRENCH_STRING_BASE - offset, "French");
                    }

                    if (fonts.Italian != null)
                    {
                        window.Text = "Italian downloading...";
                        DownloadFont(fonts.Italian, STRING_SIZE, ITALIAN_STRING_BASE - offset, "Italian");
                    }

                    if (fonts.Spanish != null)
                    {
                        window.Text = "Spanish downloading...";
                        DownloadFont(fonts.Spanish, STRING_SIZE, SPANISH_STRING_BASE - offset, "Spanish");
                    }

                    if (!_kdcReaderWrapper.IsKDC180 || !_kdcReaderWrapper.IsJapanese)
                    {
                        if (fonts.Korean != null)
                        {
                            window.Text = "Korean downloading...";
                            DownloadFont(fonts.Korean, STRING_SIZE, KOREAN_STRING_BASE - offset, "Korean");
                        }

                        if (fonts.KsFont != null)
                        {
                            window.Text = "Korean font downloading...";
                            DownloadFont(fonts.KsFont, KS_FONTSIZE, KS_FONT_ADDR - offset, "Korean font");
                        }
                    }

                    if (!_kdcReaderWrapper.IsKDC180 || _kdcReaderWrapper.IsJapanese)
                    {
                        if (fonts.Japanese != null)
                        {
                            window.Text = "Japanese downloading...";
                            DownloadFont(fonts.Japanese, STRING_SIZE, JAPANESE_STRING_BASE - offset, "Japanese");
                        }

                        if (fonts.KanjiFont != null)
                        {
                            window.Text = "Japanese font downloading...";
                            DownloadFont(fonts.KanjiFont, KANJI_FONT_SIZE, KANJI_FONT_ADDR - offset, "Japanese font");
                        }
                    }

                    _kdcReaderWrapper.kdcReader.EndDownloadFontTransaction();

                    window.Text = "Font Downloaded";

                    _kdcReaderWrapper.kdcReader.IsWakeupRequired = true;

                    System.Threading.Thread.Sleep(2000);
                });
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Shows a modal progress window and runs action on a BackgroundWorker once that window has
        /// loaded. The call blocks until the worker completes and the window closes, so callers
        /// resume only after the action has finished.
        /// </summary>
        private void ShowProgressWithAction(string text, Action<ProgressWindow> action)
        {
            ProgressWindow window = new ProgressWindow { Text = text };
            
            // The worker starts from Loaded rather than before ShowDialog, so the progress window
            // is on screen before the action can finish and close it.
            window.Loaded += (w, args) =>
            {
                ProgressWindow progWnd = (ProgressWindow)w;
                BackgroundWorker worker = new BackgroundWorker();

                // Runs on a thread-pool thread. The action must reach controls through the
                // Dispatcher, apart from setting the progress window's Text.
                worker.DoWork += (s, workerArgs) =>
                {
                    action(progWnd);
                };

                // Runs on the UI thread. Done is set before Close, and any exception the action
                // let escape is shown after the progress window has closed.
                worker.RunWorkerCompleted += (s, workerArgs) =>
                {
                    progWnd.Done = true;
                    progWnd.Close();
                    if (workerArgs.Error != null)
                    {
                        MessageBox.Show(this, workerArgs.Error.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                };

                worker.RunWorkerAsync();
            };
            

            // The progress window belongs to the application's main window, not to this dialog,
            // and is centered on it.
            window.Owner = Application.Current.MainWindow;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            window.ShowDialog();
        }

        /// <summary>
        /// Closes without writing anything to the reader.
        /// </summary>
        private void _btnCancelSystemMenu_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
