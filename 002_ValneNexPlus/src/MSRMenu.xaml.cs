/*
 * A modal WPF dialog that shows and edits the magnetic stripe reader settings of a connected KDC
 * reader. When the window loads, fixed option lists are put in the combo boxes and the controls
 * get default values. The current settings are then read from the device on a background worker
 * and pushed back to the controls on the UI thread. Those values are kept in fields as a snapshot.
 * On save, the control values are read on the UI thread and compared with that snapshot, so only
 * changed settings are written back to the device.
 */
using ElnoTra.KDC.SDK;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using ValneNex.Common;
using System.Threading;
using System.ComponentModel;

namespace ValneNex
{
    /// <summary>
    /// Interaction logic for MSRMenu.xaml
    /// </summary>
    public partial class MSRMenu : Window
    {
        #region Members
        /// <summary>
        /// Partial-data bounds: start position 1 to 255 and length 0 to 255. InitMSRMenu applies
        /// them to the numeric text boxes, and the Limited handlers use them for wrap-around.
        /// </summary>
        private const int MSR_PARTIAL_DATA_START_POSITION_MIN = 1;
        private const int MSR_PARTIAL_DATA_START_POSITION_MAX = 255;
        private const int MSR_PARTIAL_DATA_LENGTH_MIN = 0;
        private const int MSR_PARTIAL_DATA_LENGTH_MAX = 255;

        // MSR menu entries
        private MSRDataType _dataFormatMSRMenuEntry = new MSRDataType();
        /// <summary>
        /// Snapshot of the device settings filled by GetMSRMenu. SetMSRMenu compares the edited
        /// control values against these fields and writes only what differs. If the reader was not
        /// connected, the fields keep their initial defaults.
        /// </summary>
        private bool _track1MSRMenuEntry = false;
        private bool _track2MSRMenuEntry = false;
        private bool _track3MSRMenuEntry = false;
        private bool _beepOnErrorMSRMenuEntry = false;
        private bool _encryptMSRMenuEntry = false;
        private AESBitLengths _aesKeyLengthMSRMenuEntry = new AESBitLengths();
        private string _aesKeyMSRMenuEntry = string.Empty;
        private MSRCardType _cardTypeMSRMenuEntry = new MSRCardType();
        private MSRTrackSeparator _trackSeparatorMSRMenuEntry = new MSRTrackSeparator();
        private bool _attachSentinelMSRMenuEntry = false;
        private int _partialDataStartPositionMSRMenuEntry = 0;
        private int _partialDataLengthMSRMenuEntry = 0;
        private PartialDataAction _partialDataActionMSRMenuEntry = new PartialDataAction();

        // MSR menu lists
        private ObservableCollection<string> _dataFormatMSRMenuList = null;
        /// <summary>
        /// Item sources for the five combo boxes, created in InitMSRMenu and cleared and released
        /// in MSRMenu_Closing.
        /// </summary>
        private ObservableCollection<string> _aesKeyLengthMSRMenuList = null;
        private ObservableCollection<string> _cardTypeMSRMenuList = null;
        private ObservableCollection<string> _trackSeparatorMSRMenuList = null;
        private ObservableCollection<string> _partialDataActionMSRMenuList = null;
        #endregion

        #region Properties
        /// <summary>
        /// Expose the partial-data limits as properties so they can be reached through the
        /// DataContext, which the constructor sets to this window.
        /// </summary>
        public int MSRPartialDataStartPositionMin
        {
            get { return MSR_PARTIAL_DATA_START_POSITION_MIN; }
        }

        public int MSRPartialDataStartPositionMax
        {
            get { return MSR_PARTIAL_DATA_START_POSITION_MAX; }
        }
        public int MSRPartialDataLengthMin
        {
            get { return MSR_PARTIAL_DATA_LENGTH_MIN; }
        }

        public int MSRPartialDataLengthMax
        {
            get { return MSR_PARTIAL_DATA_LENGTH_MAX; }
        }

        /// <summary>
        /// Reader wrapper supplied by ShowDialog(owner, wrapper) and dropped on closing. GetMSRMenu
        /// and SetMSRMenu dereference it, so it must be set before the window loads.
        /// </summary>
        KDCReaderWrapper _kdcReaderWrapper;
        #endregion

        #region Constructor
        /// <summary>
        /// Loaded and Closing are hooked before InitializeComponent. DataContext is set to the
        /// window itself, so bindings resolve against its own properties.
        /// </summary>
        public MSRMenu()
        {
            this.Loaded += new RoutedEventHandler(MSRMenu_Loaded);
            this.Closing += new System.ComponentModel.CancelEventHandler(MSRMenu_Closing);
            InitializeComponent();
            this.DataContext = this;
        }

        /// <summary>
        /// InitMSRMenu runs first on the UI thread so every combo box has items before GetMSRMenu
        /// later sets SelectedIndex from device values. The device read then runs behind a modal
        /// progress window.
        /// </summary>
        void MSRMenu_Loaded(object sender, RoutedEventArgs e)
        {
            InitMSRMenu();
            ShowProgressWithAction("Getting MSR settings...", (ProgressWindow window) => 
            {
                GetMSRMenu();
            });
        }

        /// <summary>
        /// Drops the reader reference and detaches each combo box from its list before clearing the
        /// list, so the Clear calls do not change the items shown by the closing controls.
        /// </summary>
        void MSRMenu_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _kdcReaderWrapper = null;

            _comboBoxMSRDataFormat.ItemsSource = null;
            _comboBoxMSRAESKeyLength.ItemsSource = null;
            _comboBoxMSRCardType.ItemsSource = null;
            _comboBoxMSRTrackSeparator.ItemsSource = null;
            _comboBoxMSRPartialDataAction.ItemsSource = null;

            if (_dataFormatMSRMenuList != null)
            {
                _dataFormatMSRMenuList.Clear();
                _dataFormatMSRMenuList = null;
            }
            if (_aesKeyLengthMSRMenuList != null)
            {
                _aesKeyLengthMSRMenuList.Clear();
                _aesKeyLengthMSRMenuList = null;
            }
            if (_cardTypeMSRMenuList != null)
            {
                _cardTypeMSRMenuList.Clear();
                _cardTypeMSRMenuList = null;
            }
            if (_trackSeparatorMSRMenuList != null)
            {
                _trackSeparatorMSRMenuList.Clear();
                _trackSeparatorMSRMenuList = null;
            }
            if (_partialDataActionMSRMenuList != null)
            {
                _partialDataActionMSRMenuList.Clear();
                _partialDataActionMSRMenuList = null;
            }
        }
        #endregion

        #region Show Dialog
        /// <summary>
        /// Use this overload rather than the parameterless ShowDialog. The wrapper is assigned
        /// before showing because the Loaded handler, which runs during ShowDialog, reads from it.
        /// </summary>
        public void ShowDialog(Window owner, KDCReaderWrapper kdcReaderWrapper)
        {
            // Set owner
            this.Owner = owner;

            // Assign member with reference (do NOT initialize with constructor if possible!)
            this._kdcReaderWrapper = kdcReaderWrapper;

            // Show MSR Menu dialog
            this.ShowDialog();
        }
        #endregion

        #region Init/Get/Set Settings
        /// <summary>
        /// Fills each combo box and sets the defaults. Item order matters: GetMSRMenu and
        /// SetMSRMenu cast SelectedIndex to and from the SDK enums directly. Index 0 to 2 of the
        /// card type list, for example, stands for the enum values 0 to 2 of MSRCardType.
        /// </summary>
        private void InitMSRMenu()
        {
            // Set up for Data Format dropbox
            _dataFormatMSRMenuList = new ObservableCollection<string>();
            _dataFormatMSRMenuList.Add("Data Only");
            _dataFormatMSRMenuList.Add("Packet Data");
            _comboBoxMSRDataFormat.ItemsSource = _dataFormatMSRMenuList;
            _comboBoxMSRDataFormat.SelectedIndex = 0;

            // Every checkbox gets an explicit true or false here. SetMSRMenu later casts IsChecked
            // to bool, which needs a value.
            _chkBoxMSRTrack1.IsChecked = false;
            _chkBoxMSRTrack2.IsChecked = false;
            _chkBoxMSRTrack3.IsChecked = false;
            _chkBoxMSRBeepOnErrorReading.IsChecked = false;

            _chkBoxMSREncryptData.IsChecked = false;

            // Set up for AES key length dropbox
            _aesKeyLengthMSRMenuList = new ObservableCollection<string>();
            _aesKeyLengthMSRMenuList.Add("128 bits");
            _aesKeyLengthMSRMenuList.Add("192 bits");
            _aesKeyLengthMSRMenuList.Add("256 bits");
            _comboBoxMSRAESKeyLength.ItemsSource = _aesKeyLengthMSRMenuList;
            _comboBoxMSRAESKeyLength.SelectedIndex = 0;

            _txtMSRAESKey.Text = string.Empty;

            // Set up for Card Type dropbox
            _cardTypeMSRMenuList = new ObservableCollection<string>();
            _cardTypeMSRMenuList.Add("ISO");
            _cardTypeMSRMenuList.Add("OTHER 1");
            _cardTypeMSRMenuList.Add("AAMVA");
            _comboBoxMSRCardType.ItemsSource = _cardTypeMSRMenuList;
            _comboBoxMSRCardType.SelectedIndex = 0;

            // Set up for Track Separator dropbox
            _trackSeparatorMSRMenuList = new ObservableCollection<string>();
            _trackSeparatorMSRMenuList.Add("None");
            _trackSeparatorMSRMenuList.Add("Space");
            _trackSeparatorMSRMenuList.Add("Comma");
            _trackSeparatorMSRMenuList.Add("Semicolon");
            _trackSeparatorMSRMenuList.Add("CR");
            _trackSeparatorMSRMenuList.Add("LF");
            _trackSeparatorMSRMenuList.Add("CR & LF");
            _trackSeparatorMSRMenuList.Add("Tab");
            _comboBoxMSRTrackSeparator.ItemsSource = _trackSeparatorMSRMenuList;
            _comboBoxMSRTrackSeparator.SelectedIndex = 0;

            _chkBoxMSRAttachSentinel.IsChecked = false;

            // Set up for Start & Length
            _txtMSRPartialDataStartPosition.Min = MSR_PARTIAL_DATA_START_POSITION_MIN;
            _txtMSRPartialDataStartPosition.Max = MSR_PARTIAL_DATA_START_POSITION_MAX;
            _txtMSRPartialDataStartPosition.Text = MSR_PARTIAL_DATA_START_POSITION_MIN.ToString();

            _txtMSRPartialDataLength.Min = MSR_PARTIAL_DATA_LENGTH_MIN;
            _txtMSRPartialDataLength.Max = MSR_PARTIAL_DATA_LENGTH_MAX;
            _txtMSRPartialDataLength.Text = MSR_PARTIAL_DATA_LENGTH_MIN.ToString();

            // Set up for Partial Data Action dropbox
            _partialDataActionMSRMenuList = new ObservableCollection<string>();
            _partialDataActionMSRMenuList.Add("Erase");
            _partialDataActionMSRMenuList.Add("Select");
            _comboBoxMSRPartialDataAction.ItemsSource = _partialDataActionMSRMenuList;
            _comboBoxMSRPartialDataAction.SelectedIndex = 0;
        }

        /// <summary>
        /// Runs on the BackgroundWorker thread started by ShowProgressWithAction. It queries each
        /// setting from the device into the snapshot fields, then queues one UI update that copies
        /// them into the controls.
        /// </summary>
        private void GetMSRMenu()
        {
            try
            {
                // If there is no reader or it is not connected, nothing is read. The controls keep
                // the InitMSRMenu defaults and the snapshot keeps its field defaults.
                if ((_kdcReaderWrapper.kdcReader != null) && _kdcReaderWrapper.kdcReader.IsConnected())
                {
                    KDCMSRTrack track = null;
                    MSRDataEncryption encryption = MSRDataEncryption.NONE;

                    _dataFormatMSRMenuEntry = _kdcReaderWrapper.kdcReader.GetMSRDataType();

                    // A null track selection leaves the three track fields as they were, false
                    // unless set before.
                    track = _kdcReaderWrapper.kdcReader.GetMSRTrackSelection();
                    if (track != null)
                    {
                        _track1MSRMenuEntry = track.IsTrack1Enabled();
                        _track2MSRMenuEntry = track.IsTrack2Enabled();
                        _track3MSRMenuEntry = track.IsTrack3Enabled();
                    }

                    _beepOnErrorMSRMenuEntry = _kdcReaderWrapper.kdcReader.IsMSRErrorBeepEnabled();

                    encryption = _kdcReaderWrapper.kdcReader.GetMSRDataEncryption();
                    // Only AES counts as encrypted. Any other value reported by the device shows
                    // the checkbox unchecked.
                    _encryptMSRMenuEntry = (encryption == MSRDataEncryption.AES) ? true : false;

                    _aesKeyLengthMSRMenuEntry = _kdcReaderWrapper.kdcReader.GetAESKeyLength();

                    _aesKeyMSRMenuEntry = _kdcReaderWrapper.kdcReader.GetAESKey();

                    _cardTypeMSRMenuEntry = _kdcReaderWrapper.kdcReader.GetMSRCardType();

                    _trackSeparatorMSRMenuEntry = _kdcReaderWrapper.kdcReader.GetMSRTrackSeparator();

                    _attachSentinelMSRMenuEntry = _kdcReaderWrapper.kdcReader.IsMSRStartEndSentinelAttached();

                    _partialDataStartPositionMSRMenuEntry = _kdcReaderWrapper.kdcReader.GetPartialDataMSRStartPosition();

                    _partialDataLengthMSRMenuEntry = _kdcReaderWrapper.kdcReader.GetPartialDataMSRLength();

                    _partialDataActionMSRMenuEntry = _kdcReaderWrapper.kdcReader.GetPartialDataMSRAction();

                    // The controls belong to the UI thread, so they are updated through the
                    // dispatcher. BeginInvoke queues the update without waiting for it.
                    this.Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        _comboBoxMSRDataFormat.SelectedIndex = (int)_dataFormatMSRMenuEntry;

                        _chkBoxMSRTrack1.IsChecked = _track1MSRMenuEntry;
                        _chkBoxMSRTrack2.IsChecked = _track2MSRMenuEntry;
                        _chkBoxMSRTrack3.IsChecked = _track3MSRMenuEntry;

                        _chkBoxMSRBeepOnErrorReading.IsChecked = _beepOnErrorMSRMenuEntry;

                        _chkBoxMSREncryptData.IsChecked = _encryptMSRMenuEntry;

                        _comboBoxMSRAESKeyLength.SelectedIndex = (int)_aesKeyLengthMSRMenuEntry;

                        // The real key is never put in the text box. It shows one asterisk per key
                        // character, so a 16-character key appears as 16 asterisks. SetMSRMenu
                        // relies on this exact mask to tell an untouched key from a new one.
                        _txtMSRAESKey.Text = string.Empty;
                        if (!string.IsNullOrEmpty(_aesKeyMSRMenuEntry))
                        {
                            for (int index = 0; index < _aesKeyMSRMenuEntry.Length; index++)
                            {
                                _txtMSRAESKey.Text = _txtMSRAESKey.Text + "*";
                            }
                        }

                        _comboBoxMSRCardType.SelectedIndex = (int)_cardTypeMSRMenuEntry;

                        _comboBoxMSRTrackSeparator.SelectedIndex = (int)_trackSeparatorMSRMenuEntry;

                        _chkBoxMSRAttachSentinel.IsChecked = _attachSentinelMSRMenuEntry;

                        _txtMSRPartialDataStartPosition.Text = _partialDataStartPositionMSRMenuEntry.ToString();

                        _txtMSRPartialDataLength.Text = _partialDataLengthMSRMenuEntry.ToString();

                        _comboBoxMSRPartialDataAction.SelectedIndex = (int)_partialDataActionMSRMenuEntry;
                    }));
                }
            }
            catch (Exception ex)
            {
                // On any read failure, a warning with the exception message is shown and the menu
                // closes, so no half-read settings can be saved.
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    MessageBox.Show(this, ex.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    Close();
                }));
            }
            // Reached after both the success and the failure path, so the flag is set whenever a
            // reader object exists.
            if (_kdcReaderWrapper.kdcReader != null)
            {
                _kdcReaderWrapper.kdcReader.IsWakeupRequired = true;
            }
        }

        /// <summary>
        /// Runs on the BackgroundWorker thread after Save. It reads the controls, writes only
        /// settings that differ from the GetMSRMenu snapshot, then closes the window.
        /// </summary>
        private void SetMSRMenu()
        {
            try
            {
                if ((_kdcReaderWrapper.kdcReader != null) && _kdcReaderWrapper.kdcReader.IsConnected())
                {
                    // Locals start at the first value of each enum and are overwritten by the
                    // dispatcher callback below.
                    bool readingDone = false;

                    MSRDataType dataFormatMSRMenuEntryNew = MSRDataType.PAYLOAD;
                    bool track1MSRMenuEntryNew = false;
                    bool track2MSRMenuEntryNew = false;
                    bool track3MSRMenuEntryNew = false;
                    bool beepOnErrorMSRMenuEntryNew = false;
                    bool encryptMSRMenuEntryNew = false;
                    AESBitLengths aesKeyLengthMSRMenuEntryNew = AESBitLengths.AES_128_BITS;
                    string aesKeyMSRMenuEntryNew = string.Empty;
                    MSRCardType cardTypeMSRMenuEntrynew = MSRCardType.ISO;
                    MSRTrackSeparator trackSeparatorMSRMenuEntryNew = MSRTrackSeparator.NONE;
                    bool attachSentinelMSRMenuEntryNew = false;
                    int partialDataStartPositionMSRMenuEntryNew = 0;
                    int partialDataLengthMSRMenuEntryNew = 0;
                    PartialDataAction partialDataActionMSRMenuEntryNew = PartialDataAction.ERASE;

                    // Dispatcher.Invoke runs the reads on the UI thread and waits for them. It can
                    // run while the Save handler is blocked because the progress window's
                    // ShowDialog keeps the dispatcher processing messages.
                    this.Dispatcher.Invoke(new System.Action(() =>
                    {
                        dataFormatMSRMenuEntryNew = (MSRDataType)_comboBoxMSRDataFormat.SelectedIndex;
                        track1MSRMenuEntryNew = (bool)_chkBoxMSRTrack1.IsChecked;
                        track2MSRMenuEntryNew = (bool)_chkBoxMSRTrack2.IsChecked;
                        track3MSRMenuEntryNew = (bool)_chkBoxMSRTrack3.IsChecked;
                        beepOnErrorMSRMenuEntryNew = (bool)_chkBoxMSRBeepOnErrorReading.IsChecked;
                        encryptMSRMenuEntryNew = (bool)_chkBoxMSREncryptData.IsChecked;
                        aesKeyLengthMSRMenuEntryNew = (AESBitLengths)_comboBoxMSRAESKeyLength.SelectedIndex;
                        aesKeyMSRMenuEntryNew = _txtMSRAESKey.Text;
                        cardTypeMSRMenuEntrynew = (MSRCardType)_comboBoxMSRCardType.SelectedIndex;
                        trackSeparatorMSRMenuEntryNew = (MSRTrackSeparator)_comboBoxMSRTrackSeparator.SelectedIndex;
                        attachSentinelMSRMenuEntryNew = (bool)_chkBoxMSRAttachSentinel.IsChecked;
                        // TryParse sets the value to 0 when the text is empty or not a number.
                        // That 0 is then compared and written like any other value.
                        Int32.TryParse(_txtMSRPartialDataStartPosition.Text, out partialDataStartPositionMSRMenuEntryNew);
                        Int32.TryParse(_txtMSRPartialDataLength.Text, out partialDataLengthMSRMenuEntryNew);
                        partialDataActionMSRMenuEntryNew = (PartialDataAction)_comboBoxMSRPartialDataAction.SelectedIndex;

                        readingDone = true;
                    }));

                    // Polls the flag up to 20 times at 100 ms, about 2 seconds in total. Since
                    // Invoke has already returned, the flag is normally set on the first check.
                    int timeout = 2000;
                    while (!readingDone)
                    {
                        Thread.Sleep(100);
                        timeout -= 100;
                        if (timeout <= 0)
                        {
                            break;
                        }
                    }

                    // Each block below follows the same rule: a setting is sent only when the
                    // edited value differs from the value read at load time.
                    if (dataFormatMSRMenuEntryNew != _dataFormatMSRMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetMSRDataType(dataFormatMSRMenuEntryNew);
                    }

                    // Track selection is sent as one object. A new KDCMSRTrack gets only the
                    // checked tracks enabled. For example, if tracks 1 and 2 were on and only
                    // track 1 is now checked, an object with just TRACK_01 enabled is sent.
                    if ((track1MSRMenuEntryNew != _track1MSRMenuEntry) ||
                        (track2MSRMenuEntryNew != _track2MSRMenuEntry) ||
                        (track3MSRMenuEntryNew != _track3MSRMenuEntry))
                    {
                        KDCMSRTrack track = new KDCMSRTrack(null);

                        if (track1MSRMenuEntryNew)
                        {
                            track.Enable(MSRTracks.TRACK_01);
                        }
                        if (track2MSRMenuEntryNew)
                        {
                            track.Enable(MSRTracks.TRACK_02);
                        }
                        if (track3MSRMenuEntryNew)
                        {
                            track.Enable(MSRTracks.TRACK_03);
                        }

                        _kdcReaderWrapper.kdcReader.SetMSRTrackSelection(track);
                    }

                    if (beepOnErrorMSRMenuEntryNew != _beepOnErrorMSRMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.EnableMSRErrorBeep(beepOnErrorMSRMenuEntryNew);
                    }

                    // The checkbox maps to AES when checked and NONE when cleared, the inverse of
                    // the mapping in GetMSRMenu.
                    if (encryptMSRMenuEntryNew != _encryptMSRMenuEntry)
                    {
                        MSRDataEncryption encryption = MSRDataEncryption.NONE;
                        if (encryptMSRMenuEntryNew)
                        {
                            encryption = MSRDataEncryption.AES;
                        }

                        _kdcReaderWrapper.kdcReader.SetMSRDataEncryption(encryption);
                    }

                    if (aesKeyLengthMSRMenuEntryNew != _aesKeyLengthMSRMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetAESKeyLength(aesKeyLengthMSRMenuEntryNew);
                    }

                    // The key is sent only if the text differs both from the stored key and from
                    // its asterisk mask. A 16-character key left untouched reads back as 16
                    // asterisks and is skipped. If no key was read, the mask is empty, so an empty
                    // box is skipped too.
                    if ((aesKeyMSRMenuEntryNew != _aesKeyMSRMenuEntry) &&
                        (aesKeyMSRMenuEntryNew != new string('*', (_aesKeyMSRMenuEntry ?? string.Empty).Length)))
                    {
                        _kdcReaderWrapper.kdcReader.SetAESKey(aesKeyMSRMenuEntryNew);
                    }

                    if (cardTypeMSRMenuEntrynew != _cardTypeMSRMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetMSRCardType(cardTypeMSRMenuEntrynew);
                    }

                    if (trackSeparatorMSRMenuEntryNew != _trackSeparatorMSRMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetMSRTrackSeparator(trackSeparatorMSRMenuEntryNew);
                    }

                    if (attachSentinelMSRMenuEntryNew != _attachSentinelMSRMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.EnableMSRStartEndSentinelAttach(attachSentinelMSRMenuEntryNew);
                    }

                    if (partialDataStartPositionMSRMenuEntryNew != _partialDataStartPositionMSRMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetPartialDataMSRStartPosition(partialDataStartPositionMSRMenuEntryNew);
                    }

                    if (partialDataLengthMSRMenuEntryNew != _partialDataLengthMSRMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetPartialDataMSRLength(partialDataLengthMSRMenuEntryNew);
                    }

                    if (partialDataActionMSRMenuEntryNew != _partialDataActionMSRMenuEntry)
                    {
                        _kdcReaderWrapper.kdcReader.SetPartialDataMSRAction(partialDataActionMSRMenuEntryNew);
                    }
                }

                // The window closes after the writes. This also happens when the reader was not
                // connected, in which case nothing is written.
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    this.Close();
                }));
            }
            catch (Exception ex)
            {
                // On a write failure, only the warning is shown. The menu stays open with the
                // user's edits still in place.
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    MessageBox.Show(this, ex.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }));
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Shows a modal progress window owned by the main window and starts a BackgroundWorker on
        /// its Loaded event, so the action runs off the UI thread. The caller blocks in ShowDialog
        /// until the worker completes, then the progress window is marked done and closed.
        /// </summary>
        private void ShowProgressWithAction(string text, Action<ProgressWindow> action)
        {
            var progressWindow = new ProgressWindow { Text = text };
            progressWindow.Loaded += (w, args) =>
            {
                var pw = (ProgressWindow)w;
                var backgroundWorker = new BackgroundWorker();
                backgroundWorker.DoWork += (s, workerArgs) =>
                {
                    // The progress window is passed in, but neither GetMSRMenu nor SetMSRMenu uses
                    // it.
                    action(pw);
                };

                // RunWorkerCompleted also fires when the action throws. Both menu actions catch
                // their own exceptions, though.
                backgroundWorker.RunWorkerCompleted += (s, workerArgs) =>
                {
                    pw.Done = true;
                    pw.Close();
                };

                backgroundWorker.RunWorkerAsync();
            };


            progressWindow.Owner = Application.Current.MainWindow;
            progressWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            progressWindow.ShowDialog();
        }

        /// <summary>
        /// When the start-position box raises MinValueLimited, its text is set to the maximum of
        /// 255. The paired handler below sets 1 on MaxValueLimited, so the value wraps around at
        /// both ends.
        /// </summary>
        private void _txtMSRPartialDataStartPosition_MinValueLimited(object sender, EventArgs e)
        {
            _txtMSRPartialDataStartPosition.Text = MSR_PARTIAL_DATA_START_POSITION_MAX.ToString();
        }

        private void _txtMSRPartialDataStartPosition_MaxValueLimited(object sender, EventArgs e)
        {
            _txtMSRPartialDataStartPosition.Text = MSR_PARTIAL_DATA_START_POSITION_MIN.ToString();
        }

        /// <summary>
        /// Same wrap-around for the length box: MinValueLimited sets 255 and MaxValueLimited sets
        /// 0.
        /// </summary>
        private void _txtMSRPartialDataLength_MinValueLimited(object sender, EventArgs e)
        {
            _txtMSRPartialDataLength.Text = MSR_PARTIAL_DATA_LENGTH_MAX.ToString();
        }

        private void _txtMSRPartialDataLength_MaxValueLimited(object sender, EventArgs e)
        {
            _txtMSRPartialDataLength.Text = MSR_PARTIAL_DATA_LENGTH_MIN.ToString();
        }

        /// <summary>
        /// Saving runs SetMSRMenu behind a progress window. Closing the menu on success is left to
        /// SetMSRMenu.
        /// </summary>
        private void _btnSaveMSRMenu_Click(object sender, RoutedEventArgs e)
        {
            ShowProgressWithAction("MSR settings being updated...", (ProgressWindow window) =>
            {
                SetMSRMenu();
            });
        }

        /// <summary>
        /// Cancel closes without writing anything to the reader. The closing handler still releases
        /// the lists and the reader reference.
        /// </summary>
        private void _btnCancelMSRMenu_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion
    }
}
