/*
 * Lets the user view and change a connected reader's data-processing settings in a modal window:
 * output routing, data format, prefix and suffix, AIM ID, terminator, duplicate check,
 * partial-data window and action, and age verify. The caller passes in the reader wrapper through
 * ShowDialog. On load, the combo boxes are filled, then the settings are read on a background
 * worker behind a modal progress window and marshalled back to the controls. The values read are
 * kept in the *Entry fields. On save, a second worker reads the controls, writes only the settings
 * that differ from those fields, and then closes the window.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using ValneNex.Common;
using ElnoTra.KDC.SDK;
using System.Windows;
using System.Windows.Controls;
using DataFormat = ElnoTra.KDC.SDK.DataFormat;



namespace ValneNex
{
    /// <summary>
    /// Interaction logic for DataProcessMenu.xaml
    /// </summary>
    public partial class DataProcessMenu : Window
    {
        /// <summary>
        /// Bounds handed to the partial-data start-position box: positions run from 1 to 999.
        /// </summary>
        private const int PARTIAL_DATA_START_POSITION_MIN = 1;
        private const int PARTIAL_DATA_START_POSITION_MAX = 999;
        /// <summary>
        /// Bounds for the partial-data length box; unlike the start position, 0 is allowed.
        /// </summary>
        private const int PARTIAL_DATA_NO_OF_CHARS_MIN = 0;
        private const int PARTIAL_DATA_NO_OF_CHARS_MAX = 999;

        // Parameter entry values use to check variation upon data process menu save
        DataProcess _dataProcessDataProcessEntry = DataProcess.WEDGE_STORE_ALWAYS;
        /// <summary>
        /// The prefix and suffix fields hold the escaped display form (a tab as the two characters
        /// \t), so they compare directly against the text box contents on save.
        /// </summary>
        DataFormat _dataFormatDataProcessEntry = DataFormat.BARCODE_ONLY;
        DataTerminator _dataTerminatorDataProcessEntry = DataTerminator.NONE;
        bool _duplicateCheckDataProcessEntry = false;
        string _prefixDataProcessEntry = string.Empty;
        string _suffixDataProcessEntry = string.Empty;
        AIMIDStatus _aimIDStatusDataProcessEntry = AIMIDStatus.NONE;
        int _partialDataStartPositionDataProcessEntry = 0;
        int _partialDataLengthDataProcessEntry = 0;
        PartialDataAction _partialDataActionDataProcessEntry = PartialDataAction.ERASE;
        bool _ageVerifyEntry = false;

        // Wedge store option list
        private ObservableCollection<string> _wedgeStoreDataProcessMenuList;
        /// <summary>
        /// Each list's order must match its SDK enum's numeric values, because GetDataProcessMenu
        /// and SetDataProcessMenu convert between the two with SelectedIndex casts.
        /// </summary>
        private ObservableCollection<string> _dataFormatDataProcessMenuList;
        private ObservableCollection<string> _terminatorDataProcessMenuList;
        private ObservableCollection<string> _aimIDDataProcessMenuList;
        private ObservableCollection<string> _actionDataProcessMenuList;

        /// <summary>
        /// Set only by ShowDialog(Window, KDCReaderWrapper); the load and save paths dereference it
        /// without a null check.
        /// </summary>
        private KDCReaderWrapper _kdcReaderWrapper;

        public DataProcessMenu()
        {
            // Loaded is hooked before InitializeComponent, and DataContext is set to the window
            // itself so the XAML bindings resolve against this class.
            Loaded += DataProcessMenu_Loaded;
            Closing += DataProcessMenu_Closing;
            InitializeComponent();
            DataContext = this;
        }

        /// <summary>
        /// Filling the lists must come first, because the reading step selects combo items by index
        /// and needs ItemsSource set. ShowProgressWithAction blocks this handler until the read
        /// finishes and the progress window closes.
        /// </summary>
        private void DataProcessMenu_Loaded(object sender, RoutedEventArgs e)
        {
            InitDataProcessMenu();

            // Read and store all data processing settings
            ShowProgressWithAction("Getting Data Process settings...", window =>
            {
                GetDataProcessMenu();
            });
        }

        private void DataProcessMenu_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // This only drops this window's reference; nothing here closes or disconnects the
            // reader.
            _kdcReaderWrapper = null;

            // ItemsSource is detached before each list is cleared, so the combo boxes do not react
            // to the Clear calls below.
            _comboBoxDataProcessWedgeStore.ItemsSource = null;
            _comboBoxDataProcessDataFormat.ItemsSource = null;
            _comboBoxDataProcessAIMID.ItemsSource = null;
            _comboBoxDataProcessTerminator.ItemsSource = null;
            _comboBoxDataProcessAction.ItemsSource = null;

            if (_wedgeStoreDataProcessMenuList != null)
            {
                _wedgeStoreDataProcessMenuList.Clear();
                _wedgeStoreDataProcessMenuList = null;
            }
            if (_dataFormatDataProcessMenuList != null)
            {
                _dataFormatDataProcessMenuList.Clear();
                _dataFormatDataProcessMenuList = null;
            }
            if (_aimIDDataProcessMenuList != null)
            {
                _aimIDDataProcessMenuList.Clear();
                _aimIDDataProcessMenuList = null;
            }
            if (_terminatorDataProcessMenuList != null)
            {
                _terminatorDataProcessMenuList.Clear();
                _terminatorDataProcessMenuList = null;
            }
            if (_actionDataProcessMenuList != null)
            {
                _actionDataProcessMenuList.Clear();
                _actionDataProcessMenuList = null;
            }
        }

        #region External method(s)

        /// <summary>
        /// This entry point hands over the reader before the window loads; Loaded then reads the
        /// settings through _kdcReaderWrapper, so the plain ShowDialog() must not be used without
        /// it.
        /// </summary>
        public void ShowDialog(Window owner, KDCReaderWrapper kdcReaderWrapper)
        {
            this.Owner = owner;
            _kdcReaderWrapper = kdcReaderWrapper;

            ShowDialog();
        }

        #endregion

        #region Local method(s)

        /// <summary>
        /// This builds the choice lists and resets every control to an empty or default state. No
        /// item is selected (SelectedIndex -1) until the device values arrive from
        /// GetDataProcessMenu.
        /// </summary>
        private void InitDataProcessMenu()
        {
            // Wedge store combo box initialization
            _wedgeStoreDataProcessMenuList = new ObservableCollection<string>();
            // Index 0 to 4; these must line up with the DataProcess values cast in
            // GetDataProcessMenu and SetDataProcessMenu.
            _wedgeStoreDataProcessMenuList.Add("Wedge only");
            _wedgeStoreDataProcessMenuList.Add("Wedge & Store");
            _wedgeStoreDataProcessMenuList.Add("Store only");
            _wedgeStoreDataProcessMenuList.Add("Store if sent");
            _wedgeStoreDataProcessMenuList.Add("Store if not sent");
            
            _comboBoxDataProcessWedgeStore.ItemsSource = _wedgeStoreDataProcessMenuList;
            _comboBoxDataProcessWedgeStore.SelectedIndex = -1;

            // Data Format combo box initialization
            _dataFormatDataProcessMenuList = new ObservableCollection<string>();
            _dataFormatDataProcessMenuList.Add("Barcode only");
            _dataFormatDataProcessMenuList.Add("Packet data");

            _comboBoxDataProcessDataFormat.ItemsSource = _dataFormatDataProcessMenuList;
            _comboBoxDataProcessDataFormat.SelectedIndex = -1;

            _txtBoxDataProcessPrefix.Text = string.Empty;
            _txtBoxDataProcessSuffix.Text = string.Empty;
            // The limit counts characters as typed in escaped form, so \t uses 2 of the 12.
            _txtBoxDataProcessPrefix.MaxLength = 12;
            _txtBoxDataProcessSuffix.MaxLength = 12;

            // AIM ID combo box initialization
            _aimIDDataProcessMenuList = new ObservableCollection<string>();
            _aimIDDataProcessMenuList.Add("None");
            _aimIDDataProcessMenuList.Add("In Prefix");
            _aimIDDataProcessMenuList.Add("In Suffix");

            _comboBoxDataProcessAIMID.ItemsSource = _aimIDDataProcessMenuList;
            _comboBoxDataProcessAIMID.SelectedIndex = -1;

            // Terminator combo box initialization
            _terminatorDataProcessMenuList = new ObservableCollection<string>();
            // Index order must match DataTerminator: None is 0, CR 1, LF 2 and so on through Up
            // Arrow at 8.
            _terminatorDataProcessMenuList.Add("None");
            _terminatorDataProcessMenuList.Add("CR");
            _terminatorDataProcessMenuList.Add("LF");
            _terminatorDataProcessMenuList.Add("CR+LF");
            _terminatorDataProcessMenuList.Add("Tab");
            _terminatorDataProcessMenuList.Add("Right Arrow");
            _terminatorDataProcessMenuList.Add("Left Arrow");
            _terminatorDataProcessMenuList.Add("Down Arrow");
            _terminatorDataProcessMenuList.Add("Up Arrow");

            _comboBoxDataProcessTerminator.ItemsSource = _terminatorDataProcessMenuList;
            _comboBoxDataProcessTerminator.SelectedIndex = -1;

            // Duplicate Barcode checkbox initialization
            _chkBoxDataProcessDuplicateBarcode.IsChecked = false;

            // Partial Data textbox initialization
            _txtBoxDataProcessPartialDataStartPosition.Min = PARTIAL_DATA_START_POSITION_MIN;
            // The text starts at the lower bound, 1, until the device value replaces it.
            _txtBoxDataProcessPartialDataStartPosition.Max = PARTIAL_DATA_START_POSITION_MAX;
            _txtBoxDataProcessPartialDataStartPosition.Text = PARTIAL_DATA_START_POSITION_MIN.ToString();

            // The length box starts at 0.
            _txtBoxDataProcessPartialDataNoOfChar.Min = PARTIAL_DATA_NO_OF_CHARS_MIN;
            _txtBoxDataProcessPartialDataNoOfChar.Max = PARTIAL_DATA_NO_OF_CHARS_MAX;
            _txtBoxDataProcessPartialDataNoOfChar.Text = PARTIAL_DATA_NO_OF_CHARS_MIN.ToString();

            // Action combo box initialization
            _actionDataProcessMenuList = new ObservableCollection<string>();
            _actionDataProcessMenuList.Add("Erase");
            _actionDataProcessMenuList.Add("Select");

            _comboBoxDataProcessAction.ItemsSource = _actionDataProcessMenuList;
            _comboBoxDataProcessAction.SelectedIndex = -1;

            // Age Verify checkbox initialization
            _chkBoxAgeVerify.IsChecked = false;
        }

        /// <summary>
        /// This runs on the BackgroundWorker thread started by ShowProgressWithAction, so the
        /// device is queried off the UI thread. Only the control updates are posted to the
        /// Dispatcher. If the reader is missing or not connected, nothing is read and the controls
        /// keep their initial empty state.
        /// </summary>
        private void GetDataProcessMenu()
        {
            try
            {
                // Wedge Store settings -------
                if (_kdcReaderWrapper.kdcReader != null && _kdcReaderWrapper.kdcReader.IsConnected())
                {
                    // Init
                    string prefixStr = string.Empty;
                    string suffixStr = string.Empty;

                    // The baselines are reset before reading. This matters because the prefix and
                    // suffix fields are built by appending in the display step, which would
                    // otherwise add to the text from an earlier read.
                    _dataProcessDataProcessEntry = DataProcess.WEDGE_ONLY;
                    _dataFormatDataProcessEntry = DataFormat.BARCODE_ONLY;
                    _dataTerminatorDataProcessEntry = DataTerminator.NONE;
                    _duplicateCheckDataProcessEntry = false;
                    _prefixDataProcessEntry = string.Empty;
                    _suffixDataProcessEntry = string.Empty;
                    _aimIDStatusDataProcessEntry = AIMIDStatus.NONE;
                    _partialDataStartPositionDataProcessEntry = 0;
                    _partialDataLengthDataProcessEntry = 0;
                    _partialDataActionDataProcessEntry = PartialDataAction.ERASE;
                    _ageVerifyEntry = false;

                    // Read
                    _dataProcessDataProcessEntry = _kdcReaderWrapper.kdcReader.GetDataProcessMode();
                    // The prefix and suffix go into locals, not the Entry fields; the Entry fields
                    // receive the escaped form later, on the UI thread.
                    _dataFormatDataProcessEntry = _kdcReaderWrapper.kdcReader.GetDataFormat();
                    prefixStr = _kdcReaderWrapper.kdcReader.GetDataPrefix();
                    suffixStr = _kdcReaderWrapper.kdcReader.GetDataSuffix();
                    _aimIDStatusDataProcessEntry = _kdcReaderWrapper.kdcReader.GetAIMIDSetting();
                    _dataTerminatorDataProcessEntry = _kdcReaderWrapper.kdcReader.GetDataTerminator();
                    _duplicateCheckDataProcessEntry = _kdcReaderWrapper.kdcReader.IsDuplicateCheckEnabled();
                    _partialDataStartPositionDataProcessEntry = _kdcReaderWrapper.kdcReader.GetPartialDataStartPosition();
                    _partialDataLengthDataProcessEntry = _kdcReaderWrapper.kdcReader.GetPartialDataLength();
                    _partialDataActionDataProcessEntry = _kdcReaderWrapper.kdcReader.GetPartialDataAction();
                    _ageVerifyEntry = _kdcReaderWrapper.kdcReader.IsAgeVerifyEnabled();

                    // Display
                    this.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        // The enum value is used as the list index, so DataProcess 2 selects
                        // "Store only".
                        _comboBoxDataProcessWedgeStore.SelectedIndex = (int)_dataProcessDataProcessEntry;
                        _comboBoxDataProcessDataFormat.SelectedIndex = (int)_dataFormatDataProcessEntry;

                        // UTF8 need to handle special character use for display
                        if (!string.IsNullOrEmpty(prefixStr))
                        {
                            // Each tab, LF, CR, ESC and backslash becomes a visible two-character
                            // escape that SetDataProcessMenu turns back into one byte. For
                            // example, "A", tab, "B" becomes the 4-character text A\tB. Every
                            // other character is copied as is.
                            foreach (char oneByte in prefixStr)
                            {
                                if (oneByte == 0x09)
                                {
                                    _prefixDataProcessEntry += @"\t";
                                }
                                else if (oneByte == 0x0A)
                                {
                                    _prefixDataProcessEntry += @"\n";
                                }
                                else if (oneByte == 0x0D)
                                {
                                    _prefixDataProcessEntry += @"\r";
                                }
                                else if (oneByte == 0x1B)
                                {
                                    _prefixDataProcessEntry += @"\e";
                                }
                                else if (oneByte == 0x5C)
                                {
                                    _prefixDataProcessEntry += @"\\";
                                }
                                else
                                {
                                    _prefixDataProcessEntry += oneByte;
                                }
                            }
                        }

                        // The escaped text is both shown and kept as the baseline, so leaving the
                        // box unchanged writes nothing on save.
                        _txtBoxDataProcessPrefix.Text = _prefixDataProcessEntry;

                        if (!string.IsNullOrEmpty(suffixStr))
                        {
                            // The same escaping as the prefix, giving a round trip with the suffix
                            // decoding in SetDataProcessMenu.
                            foreach (char oneByte in suffixStr)
                            {
                                if (oneByte == 0x09)
                                {
                                    _suffixDataProcessEntry += @"\t";
                                }
                                else if (oneByte == 0x0A)
                                {
                                    _suffixDataProcessEntry += @"\n";
                                }
                                else if (oneByte == 0x0D)
                                {
                                    _suffixDataProcessEntry += @"\r";
                                }
                                else if (oneByte == 0x1B)
                                {
                                    _suffixDataProcessEntry += @"\e";
                                }
                                else if (oneByte == 0x5C)
                                {
                                    _suffixDataProcessEntry += @"\\";
                                }
                                else
                                {
                                    _suffixDataProcessEntry += oneByte;
                                }
                            }
                        }

                        _txtBoxDataProcessSuffix.Text = _suffixDataProcessEntry;
                        _comboBoxDataProcessAIMID.SelectedIndex = (int)_aimIDStatusDataProcessEntry;
                        _comboBoxDataProcessTerminator.SelectedIndex = (int)_dataTerminatorDataProcessEntry;
                        _chkBoxDataProcessDuplicateBarcode.IsChecked = _duplicateCheckDataProcessEntry;

                        // The device values are shown as read, without clamping them to the boxes'
                        // Min and Max.
                        _txtBoxDataProcessPartialDataStartPosition.Text = _partialDataStartPositionDataProcessEntry.ToString();
                        _txtBoxDataProcessPartialDataNoOfChar.Text = _partialDataLengthDataProcessEntry.ToString();
                        _comboBoxDataProcessAction.SelectedIndex = (int)_partialDataActionDataProcessEntry;
                        _chkBoxAgeVerify.IsChecked = _ageVerifyEntry;
                    }));
                }
            }
            catch (Exception ex)
            {
                // A failed read shows the exception message and closes the menu, rather than
                // leaving partly filled controls open for editing.
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    MessageBox.Show(this, ex.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    Close();
                }));
            }

            // This runs after the try and catch, so the flag is set whether or not the read
            // succeeded, as long as a reader object exists.
            if (_kdcReaderWrapper.kdcReader != null)
            {
                _kdcReaderWrapper.kdcReader.IsWakeupRequired = true;
            }
        }

        /// <summary>
        /// A backslash escapes t, n, r, e and itself; else, and at the end of the text, it stands for itself.
        /// </summary>
        private static bool IsEscapeAt(string text, int index)
        {
            // Example: in a\q only the backslash followed by q is checked, and q is not in
            // "tnre\\", so this returns false and the backslash stays literal. A trailing
            // backslash also returns false, because the index + 1 bound check fails first.
            return text[index] == '\\' && index + 1 < text.Length && "tnre\\".IndexOf(text[index + 1]) >= 0;
        }

        /// <summary>
        /// This runs on the BackgroundWorker thread after Save. It reads the controls, compares
        /// each value with its Entry baseline, and calls a device setter only for the values that
        /// changed. It then queues Close. If the reader is not connected, no setter is called, but
        /// the window still closes.
        /// </summary>
        private void SetDataProcessMenu()
        {
            try
            {
                if (_kdcReaderWrapper.kdcReader != null && _kdcReaderWrapper.kdcReader.IsConnected())
                {
                    // Get data process setting user inputs on UI
                    bool readingDone = false;

                    DataProcess dataProcessDataProcessNew = DataProcess.WEDGE_STORE_ALWAYS;
                    DataFormat dataFormatDataProcessNew = DataFormat.BARCODE_ONLY;
                    DataTerminator dataTerminatorDataProcessNew = DataTerminator.NONE;
                    bool duplicateCheckDataProcessNew = false;
                    string prefixDataProcessNew = string.Empty;
                    string suffixDataProcessNew = string.Empty;
                    AIMIDStatus aimIDStatusDataProcessNew = AIMIDStatus.NONE;
                    int partialDataStartPositionDataProcessNew = 0;
                    int partialDataLengthDataProcessNew = 0;
                    PartialDataAction partialDataActionDataProcessNew = PartialDataAction.ERASE;
                    bool ageVerifyNew = false;

                    // Invoke runs the read on the UI thread, because the controls cannot be
                    // touched from this worker thread.
                    this.Dispatcher.Invoke(new System.Action(() =>
                    {
                        dataProcessDataProcessNew = (DataProcess)_comboBoxDataProcessWedgeStore.SelectedIndex;
                        dataFormatDataProcessNew = (DataFormat)_comboBoxDataProcessDataFormat.SelectedIndex;
                        prefixDataProcessNew = _txtBoxDataProcessPrefix.Text;
                        suffixDataProcessNew = _txtBoxDataProcessSuffix.Text;
                        aimIDStatusDataProcessNew = (AIMIDStatus)_comboBoxDataProcessAIMID.SelectedIndex;
                        dataTerminatorDataProcessNew = (DataTerminator)_comboBoxDataProcessTerminator.SelectedIndex;
                        duplicateCheckDataProcessNew = _chkBoxDataProcessDuplicateBarcode.IsChecked.Value;

                        // If parsing fails, the out value is 0; an empty or non-numeric box
                        // therefore sends 0 when it differs from the baseline.
                        Int32.TryParse(_txtBoxDataProcessPartialDataStartPosition.Text, out partialDataStartPositionDataProcessNew);
                        Int32.TryParse(_txtBoxDataProcessPartialDataNoOfChar.Text, out partialDataLengthDataProcessNew);

                        partialDataActionDataProcessNew = (PartialDataAction)_comboBoxDataProcessAction.SelectedIndex;
                        ageVerifyNew = _chkBoxAgeVerify.IsChecked.Value;

                        readingDone = true;
                    }));

                    // Wait for getting all device data prrocess setting from data process menu
                    int t = 2000;
                    // This waits at most 20 steps of 100 ms (2000 ms). After that it goes on with
                    // whatever values have been filled, including the initial defaults.
                    while (!readingDone)
                    {
                        System.Threading.Thread.Sleep(100);
                        t -= 100;
                        if (t <= 0)
                        {
                            break;
                        }
                    }

                    // Set data process values entered by user via data process menu
                    if (dataProcessDataProcessNew != _dataProcessDataProcessEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetDataProcessMode(dataProcessDataProcessNew);
                    }

                    if (dataFormatDataProcessNew != _dataFormatDataProcessEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetDataFormat(dataFormatDataProcessNew);
                    }

                    // The escaped box text is compared with the escaped baseline, so the device is
                    // written, and the escapes decoded, only when the text changed.
                    if (prefixDataProcessNew != _prefixDataProcessEntry)
                    {
                        if (!string.IsNullOrEmpty(prefixDataProcessNew))
                        {
                            int pLength = 0;

                            // The first pass sizes the byte array. Each character adds its UTF-8
                            // byte count. After a recognised escape, the next character is
                            // skipped, so the two-character sequence counts as the backslash's
                            // single byte. For example, \tA counts 1 + 1 = 2 bytes.
                            for (int i = 0; i < prefixDataProcessNew.Length; i++)
                            {
                                pLength += System.Text.Encoding.UTF8.GetByteCount(prefixDataProcessNew.Substring(i, 1));

                                if (IsEscapeAt(prefixDataProcessNew, i))
                                {
                                    i++;
                                }
                            }

                            // An empty prefix skips this block and is written as an empty string,
                            // which clears the device prefix.
                            byte[] prefixByteArray = new byte[pLength];

                            pLength = 0;
                            // The second pass fills the array. An escape writes its control byte
                            // and skips the letter; any other character is UTF-8 encoded in place,
                            // and pLength advances by the number of bytes written.
                            for (int i = 0; i < prefixDataProcessNew.Length; i++)
                            {
                                if (IsEscapeAt(prefixDataProcessNew, i))
                                {
                                    i++;
                                    if (prefixDataProcessNew[i] == 't')
                                    {
                                        prefixByteArray[pLength++] = 0x09;
                                    }
                                    else if (prefixDataProcessNew[i] == 'n')
                                    {
                                        prefixByteArray[pLength++] = 0x0A;
                                    }
                                    else if (prefixDataProcessNew[i] == 'r')
                                    {
                                        prefixByteArray[pLength++] = 0x0D;
                                    }
                                    else if (prefixDataProcessNew[i] == 'e')
                                    {
                                        prefixByteArray[pLength++] = 0x1B;
                                    }
                                    else if (prefixDataProcessNew[i] == '\\')
                                    {
                                        prefixByteArray[pLength++] = 0x5C;
                                    }
                                }
                                else
                                {
                                    pLength += System.Text.Encoding.UTF8.GetBytes(prefixDataProcessNew, i, 1, prefixByteArray, pLength);
                                }
                            }

                            // The decoded bytes become a string again, so SetDataPrefix receives
                            // real control characters: \tA becomes a tab followed by A.
                            prefixDataProcessNew = System.Text.Encoding.UTF8.GetString(prefixByteArray);
                        }

                        _kdcReaderWrapper.kdcReader.SetDataPrefix(prefixDataProcessNew);
                    }

                    if (suffixDataProcessNew != _suffixDataProcessEntry)
                    {
                        if (!string.IsNullOrEmpty(suffixDataProcessNew))
                        {
                            // The same two-pass decode as the prefix: count the bytes, then write
                            // escapes as single bytes and everything else as UTF-8.
                            int pLength = 0;

                            for (int i = 0; i < suffixDataProcessNew.Length; i++)
                            {
                                pLength += System.Text.Encoding.UTF8.GetByteCount(suffixDataProcessNew.Substring(i, 1));

                                if (IsEscapeAt(suffixDataProcessNew, i))
                                {
                                    i++;
                                }
                            }

                            byte[] suffixByteArray = new byte[pLength];

                            pLength = 0;
                            for (int i = 0; i < suffixDataProcessNew.Length; i++)
                            {
                                if (IsEscapeAt(suffixDataProcessNew, i))
                                {
                                    i++;
                                    if (suffixDataProcessNew[i] == 't')
                                    {
                                        suffixByteArray[pLength++] = 0x09;
                                    }
                                    else if (suffixDataProcessNew[i] == 'n')
                                    {
                                        suffixByteArray[pLength++] = 0x0A;
                                    }
                                    else if (suffixDataProcessNew[i] == 'r')
                                    {
                                        suffixByteArray[pLength++] = 0x0D;
                                    }
                                    else if (suffixDataProcessNew[i] == 'e')
                                    {
                                        suffixByteArray[pLength++] = 0x1B;
                                    }
                                    else if (suffixDataProcessNew[i] == '\\')
                                    {
                                        suffixByteArray[pLength++] = 0x5C;
                                    }
                                }
                                else
                                {
                                    pLength += System.Text.Encoding.UTF8.GetBytes(suffixDataProcessNew, i, 1, suffixByteArray, pLength);
                                }
                            }

                            // The suffix decoded to real control characters, ready for
                            // SetDataSuffix.
                            suffixDataProcessNew = System.Text.Encoding.UTF8.GetString(suffixByteArray);
                        }

                        _kdcReaderWrapper.kdcReader.SetDataSuffix(suffixDataProcessNew);
                    }

                    if (aimIDStatusDataProcessNew != _aimIDStatusDataProcessEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetAIMIDSetting(aimIDStatusDataProcessNew);
                    }

                    if (dataTerminatorDataProcessNew != _dataTerminatorDataProcessEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetDataTerminator(dataTerminatorDataProcessNew);
                    }

                    if (duplicateCheckDataProcessNew != _duplicateCheckDataProcessEntry)
                    {
                        _kdcReaderWrapper.kdcReader.EnableDuplicateCheck(duplicateCheckDataProcessNew);
                    }

                    // The partial-data values are compared as parsed integers, so 007 and 7 count
                    // as the same and write nothing.
                    if (partialDataStartPositionDataProcessNew != _partialDataStartPositionDataProcessEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetPartialDataStartPosition(partialDataStartPositionDataProcessNew);
                    }

                    if (partialDataLengthDataProcessNew != _partialDataLengthDataProcessEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetPartialDataLength(partialDataLengthDataProcessNew);
                    }

                    if (partialDataActionDataProcessNew != _partialDataActionDataProcessEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetPartialDataAction(partialDataActionDataProcessNew);
                    }

                    if (ageVerifyNew != _ageVerifyEntry)
                    {
                        _kdcReaderWrapper.kdcReader.EnableAgeVerify(ageVerifyNew);
                    }
                }

                // The close is queued on the UI thread even when the reader was not connected and
                // nothing was written.
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    this.Close();
                }));
            }
            catch (Exception ex)
            {
                // On failure the menu stays open so the user can retry or cancel. Setters that ran
                // before the failing one are not undone here.
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    MessageBox.Show(this, ex.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }));
            }
        }

        /// <summary>
        /// This shows a modal progress window owned by the main window and runs the action on a
        /// BackgroundWorker once that window has loaded. Because ShowDialog blocks, the caller does
        /// not resume until the worker finishes and the progress window closes.
        /// </summary>
        private void ShowProgressWithAction(string text, Action<ProgressWindow> action)
        {
            ProgressWindow wait = new ProgressWindow();
            wait.Text = text;

            wait.Loaded += (w, args) =>
            {
                ProgressWindow pw = (ProgressWindow)w;

                // The worker is created inside Loaded, so the action cannot start before the
                // progress window is on screen.
                BackgroundWorker bw = new BackgroundWorker();
                bw.DoWork += (s, workerArgs) =>
                {
                    action(pw);
                };
                // RunWorkerAsync is called from the UI thread, so this completion handler runs
                // there and can close the window. Done is set before Close.
                bw.RunWorkerCompleted += (s, workerArgs) =>
                {
                    pw.Done = true;
                    pw.Close();
                };
                bw.RunWorkerAsync();
            };

            wait.Owner = Application.Current.MainWindow;
            wait.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            wait.ShowDialog();
        }

        #endregion

        #region Events handling

        /// <summary>
        /// When the control reports the minimum limit, the value jumps to the maximum, so the start
        /// position wraps round: stepping below 1 gives 999.
        /// </summary>
        private void _txtBoxDataProcessPartialDataStartPosition_MinValueLimited(object sender, EventArgs e)
        {
            _txtBoxDataProcessPartialDataStartPosition.Text = PARTIAL_DATA_START_POSITION_MAX.ToString();
        }

        /// <summary>
        /// This is the opposite wrap: stepping past 999 returns the start position to 1.
        /// </summary>
        private void _txtBoxDataProcessPartialDataStartPosition_MaxValueLimited(object sender, EventArgs e)
        {
            _txtBoxDataProcessPartialDataStartPosition.Text = PARTIAL_DATA_START_POSITION_MIN.ToString();
        }

        /// <summary>
        /// The length wraps the same way: below 0 it becomes 999.
        /// </summary>
        private void _txtBoxDataProcessPartialDataNoOfChar_MinValueLimited(object sender, EventArgs e)
        {
            _txtBoxDataProcessPartialDataNoOfChar.Text = PARTIAL_DATA_NO_OF_CHARS_MAX.ToString();
        }

        /// <summary>
        /// Past 999, the length wraps back to 0.
        /// </summary>
        private void _txtBoxDataProcessPartialDataNoOfChar_MaxValueLimited(object sender, EventArgs e)
        {
            _txtBoxDataProcessPartialDataNoOfChar.Text = PARTIAL_DATA_NO_OF_CHARS_MIN.ToString();
        }

        /// <summary>
        /// The save and close happen inside SetDataProcessMenu, which queues Close only after the
        /// device writes.
        /// </summary>
        private void _btnSaveDataProcess_Click(object sender, RoutedEventArgs e)
        {
            // Apply all new setting
            ShowProgressWithAction("Data Process settings being updated...", window =>
            {
                SetDataProcessMenu();
            });
        }

        /// <summary>
        /// This closes without writing anything to the device; the Closing handler then releases
        /// the lists.
        /// </summary>
        private void _btnCancelDataProcess_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion
    }
}
