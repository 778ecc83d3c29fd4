/*
 * Lets the user pick a connected reader with Bluetooth networking enabled, load its table of up to
 * ten Bluetooth registrations, edit it and write it back. Choosing a device in the combo box reads
 * the device's raw byte block on a background worker. ParseBluetoothInformation decodes that block
 * into the shared RegisterDataList. ComposeBluetoothInformation turns the same list back into a
 * framed block for RegisterButton_Clicked. Prefix and suffix text pass through CtrlCharToString
 * and StringToCtrlChar, which convert control bytes to and from an escaped form. Every device call
 * runs inside ShowProgressWithAction, which blocks behind a modal progress window until the work
 * ends.
 */
using ElnoTra.KDC.SDK;
using ValneNex.Common;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;


namespace ValneNex.Menu
{
    /// <summary>
    /// BluetoothRegisterWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class BluetoothRegisterWindow : Window
    {
        /// <summary>
        /// Fixed number of registration slots; the constructor fills RegisterDataList up to this
        /// count, and parsing and composing walk the slots in order.
        /// </summary>
        private const Int32 BLUETOOTH_DEVICE_LIST_SIZE = 10;
        
        /// <summary>
        /// Callback supplied by the window's owner; RefreshWrapperList calls it on every refresh to
        /// get the current reader wrappers before filtering them.
        /// </summary>
        public RequestKDCReaderWrapperList requestKDCReaderWrapperList;

        /// <summary>
        /// The slots exist from construction onward and are reused: parsing resets and refills them
        /// in place, and option buttons address them by a 1-based tag.
        /// </summary>
        public List<BluetoothRegisterData> RegisterDataList { get; } = new List<BluetoothRegisterData>(BLUETOOTH_DEVICE_LIST_SIZE);

        public Boolean IsDiscoverButtonEnable { get; set; }


        /// <summary>
        /// Reader chosen in the combo box; null until a valid selection, and checked by the
        /// discover and register handlers before any device call.
        /// </summary>
        private KDCReaderWrapper readerWrapper = null;
        private List<KDCReaderWrapper> availWrapperList = new List<KDCReaderWrapper>();

        public BluetoothRegisterWindow()
        {
            InitializeComponent();

            // Bindings resolve against the window itself, so XAML can reach RegisterDataList and
            // IsDiscoverButtonEnable directly.
            DataContext = this;            

            // Capacity was set to BLUETOOTH_DEVICE_LIST_SIZE, so this adds exactly ten empty
            // entries.
            while (RegisterDataList.Count < RegisterDataList.Capacity)
            {
                RegisterDataList.Add(new BluetoothRegisterData());
            }
        }        

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs the same refresh as the button, so opening the window selects a device and
            // thereby triggers the first load.
            RefreshButton_Clicked();
        }

        private void RefreshWrapperList()
        {
            var list = requestKDCReaderWrapperList?.Invoke();

            availWrapperList.Clear();

            // Only readers that report a connection and have Bluetooth networking enabled are
            // offered; combo item i corresponds to availWrapperList[i].
            foreach (KDCReaderWrapper entry in list)
            {
                if (entry.kdcReader.IsConnected() == true && entry.IsBTNetworkEnabled == true)
                {
                    availWrapperList.Add(entry);
                }
            }

            availDeviceComboBox.Items.Clear();

            foreach (KDCReaderWrapper entry in availWrapperList)
            {
                var aItem = String.Format("{0} - {1}", entry.ComPort, entry.nameANDnumber) ;
                availDeviceComboBox.Items.Add(aItem);
            }
        }

        /// <summary>
        /// Decodes a device byte block into RegisterDataList. Each record holds an optional 12-byte
        /// address, present when the first byte's high bit is clear. Next comes a status byte whose
        /// 0x40 bit sets IsChecked, then an optional PIN ended by 0xAA. Prefix and suffix follow,
        /// each ended by 0xAA. A 0xFE in record position ends the list early.
        /// </summary>
        private void ParseBluetoothInformation(byte[] data)
        {
            var list = RegisterDataList;

            // 연결 상태 초기화
            Int32 c = 0;
            var chArray = new List<byte>();
            foreach (var entry in list)
            {
                // All slots are cleared first, so slots absent from the data end up empty instead
                // of keeping values from an earlier read.
                entry.Reset();
            }

            // A buffer that ends before a terminator throws IndexOutOfRangeException, which is
            // swallowed below; slots filled up to that point keep their values and the rest stay
            // reset.
            try
            {
                foreach (var entry in list)
                {
                    if (data[c] == 0xFE)
                    {
                        break;
                    }

                    // Address
                    if ((data[c] & 0x80) == 0x00)
                    {
                        chArray.Clear();

                        // Exactly 12 bytes are taken as the address. When the high bit was set, no
                        // address is read and the same byte serves as the status byte below. This
                        // matches ComposeBluetoothInformation, which writes only the status byte
                        // (0x80 or 0xC0) for an empty address.
                        for (int i = 0; i < 12; i++)
                        {
                            chArray.Add(data[c++]);
                        }
                        entry.Address = string.Format("{0}", Encoding.UTF8.GetString(chArray.ToArray()));
                    }

                    // Connect status
                    entry.IsChecked = (data[c] & 0x40) > 0;
                    // Advance past the status byte.
                    c++;

                    // Password
                    if ((data[c] & 0x80) == 0x00)
                    {
                        chArray.Clear();

                        // Reads PIN bytes up to the 0xAA terminator, refreshing PinNumber on each
                        // byte so it ends as the full string. An empty PIN arrives as a lone 0xAA,
                        // whose high bit is set, so this block is skipped.
                        while (data[c] != 0xAA)
                        {
                            chArray.Add(data[c++]);
                            entry.PinNumber = string.Format("{0}", Encoding.UTF8.GetString(chArray.ToArray()));
                        }
                    }
                    // Steps over the 0xAA that ends the PIN, whether or not PIN bytes were read.
                    c++;

                    // Prefix
                    chArray.Clear();
                    byte ch = 0x00;
                    // The post-increment also consumes the terminator, so c lands on the suffix's
                    // first byte; an empty prefix is a lone 0xAA and yields an empty array.
                    while ((ch = data[c++]) != 0xAA)
                    {
                        chArray.Add(ch);
                    }

                    // Control bytes become escapes the text box can show; for example, 0x0D 0x0A
                    // becomes \M\J.
                    entry.Prefix = CtrlCharToString(chArray.ToArray());

                    // Suffix
                    chArray.Clear();
                    while ((ch = data[c++]) != 0xAA)
                    {
                        chArray.Add(ch);
                    }

                    entry.Suffix = CtrlCharToString(chArray.ToArray());
                }

                if (readerWrapper != null && readerWrapper.IsSupportBTFriendName == true)
                {
                    // Skips the 0xFE that separates the records from the friendly names, which
                    // ComposeBluetoothInformation writes; c already points at it whether the
                    // record loop stopped early or read all ten slots.
                    c++;

                    // Device name 명칭
                    foreach (BluetoothRegisterData entry in list)
                    {
                        // Device name 이 없을 경우 0xFE 가 리턴됨
                        if (data[c] == 0xFE)
                        {
                            break;
                        }

                        chArray.Clear();

                        while (data[c] != 0xAA)
                        {
                            chArray.Add(data[c++]);
                        }
                        // Names fill the slots in order, each ended by 0xAA, which the c++ below
                        // skips.
                        entry.Name = string.Format("{0}", Encoding.UTF8.GetString(chArray.ToArray()));

                        c++;
                    }
                }
            }
            catch (System.IndexOutOfRangeException)
            {
            }
        }

        /// <summary>
        /// Builds the block that RegisterButton_Clicked sends, mirroring the layout
        /// ParseBluetoothInformation reads. It returns an empty array when any address is non-empty
        /// but shorter than 12 bytes, and the caller reports that as a registration failure.
        /// </summary>
        private byte[] ComposeBluetoothInformation()
        {
            var list = RegisterDataList;

            var data = new List<byte>();

            foreach (var entry in list)
            {
                // address 
                byte[] address = Encoding.UTF8.GetBytes(entry.Address);
                if (address.Length != 0 && address.Length < 12)
                {
                    // data has no bluetooth information
                    data.Clear();
                    break;
                }
                // Address bytes carry no terminator; the parser relies on their fixed length of
                // 12.
                data.AddRange(address);

                // connection
                data.Add(entry.IsChecked == true ? (byte)0xC0 : (byte)0x80);

                // password
                data.AddRange(Encoding.UTF8.GetBytes(entry.PinNumber));
                data.Add(0xAA);

                // prefix
                data.AddRange(StringToCtrlChar(entry.Prefix));
                // suffix
                data.AddRange(StringToCtrlChar(entry.Suffix));
            }

            // The 0xFE separator and the names are written only when records were produced; every
            // slot contributes a name ended by 0xAA, even an empty one.
            if (readerWrapper != null && readerWrapper.IsSupportBTFriendName == true && data.Count > 0)
            {
                data.Add(0xFE);

                // friendly name
                foreach (var entry in list)
                {
                    data.AddRange(Encoding.UTF8.GetBytes(entry.Name));
                    data.Add(0xAA);
                }
            }

            if (data.Count > 0)
            {
                // Supply ending byte
                data.Add(0xFE);
                data.Add(0xFE);

                // Frame: two 0x55 bytes, then the payload length as two bytes (high byte first),
                // then the payload. p is counted after the two 0xFE end bytes but before the
                // header, so 300 payload bytes give 0x01 0x2C. A length of 65536 or more makes
                // Convert.ToByte throw OverflowException.
                int p = data.Count;
                data.Insert(0, 0x55);
                data.Insert(1, 0x55);
                data.Insert(2, Convert.ToByte(p / 256));
                data.Insert(3, Convert.ToByte(p % 256));
            }

            return data.ToArray();
        }

        /// <summary>
        /// Turns raw prefix or suffix bytes into editable text. 0x5C is doubled, bytes 0x00 to 0x1F
        /// become 0x5C followed by the byte plus 0x40, and all other bytes pass through before
        /// UTF-8 decoding. Example: 0x09 becomes 0x5C 0x49, shown as \I.
        /// </summary>
        private string CtrlCharToString(byte[] ctrl)
        {
            var buff = new List<byte>();

            foreach (byte ch in ctrl)
            {
                switch (ch)
                {
                    case 0x5C:
                        buff.Add(0x5C);
                        buff.Add(0x5C);
                        break;

                    default:
                        switch (ch)
                        {
                            case 0x00:
                            case 0x01:
                            case 0x02:
                            case 0x03:
                            case 0x04:
                            case 0x05:
                            case 0x06:
                            case 0x07:
                            case 0x08:
                            case 0x09:
                            case 0x0A:
                            case 0x0B:
                            case 0x0C:
                            case 0x0D:
                            case 0x0E:
                            case 0x0F:
                            case 0x10:
                            case 0x11:
                            case 0x12:
                            case 0x13:
                            case 0x14:
                            case 0x15:
                            case 0x16:
                            case 0x17:
                            case 0x18:
                            case 0x19:
                            case 0x1A:
                            case 0x1B:
                            case 0x1C:
                            case 0x1D:
                            case 0x1E:
                            case 0x1F:
                                buff.Add(0x5C);
                                buff.Add((byte)(ch + 0x40));
                                break;

                            default:
                                buff.Add(ch);
                                break;
                        }
                        break;
                }
            }

            return string.Format("{0}", Encoding.UTF8.GetString(buff.ToArray()));
        }

        /// <summary>
        /// Reverse of CtrlCharToString: 0x5C followed by another byte yields that byte minus 0x40,
        /// except a doubled 0x5C yields one 0x5C, and a trailing lone 0x5C is kept. Example: \M
        /// gives 0x0D. The 0xAA field terminator is appended here, so callers need not add one.
        /// </summary>
        private byte[] StringToCtrlChar(string s)
        {
            var ctrl = new List<byte>();
            var enumerator = Encoding.UTF8.GetBytes(s).GetEnumerator();
            while (enumerator.MoveNext())
            {
                byte ch = (byte)enumerator.Current;
                if (ch == 0x5C && enumerator.MoveNext())
                {
                    ch = (byte)enumerator.Current;
                    if (ch != 0x5C)
                    {
                        ch -= 0x40;
                    }
                }
                ctrl.Add(ch);
            }
            ctrl.Add(0xAA);

            return ctrl.ToArray();
        }

        /// <summary>
        /// One handler serves all buttons; per-slot option buttons are told apart by a Tag that
        /// parses as an integer.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == discoverButton)
            {
                DiscoverButton_Clicked();
            }
            else if (e.OriginalSource == registerButton)
            {
                RegisterButton_Clicked();
            }
            else if (e.OriginalSource == cancelButton)
            {
                CancelButton_Clicked();
            }
            else if (e.OriginalSource == refreshListButton)
            {
                RefreshButton_Clicked();
            }
            else if (e.OriginalSource is Button button && int.TryParse(button.Tag as string, out int value))
            {
                OptionButton_Clicked(value);
            }
        }   
        
        private void DiscoverButton_Clicked()
        {
            // IsBusy is checked again because the selection handler keeps a busy wrapper selected.
            if (readerWrapper != null && readerWrapper.IsBusy == false)
            {
                var caption = (String)Application.Current.TryFindResource("wait_discover_bluetooth");

                ShowProgressWithAction(caption, (window) =>
                {
                    var sdk = readerWrapper.kdcReader;
                    if (sdk != null && sdk.IsConnected() == true)
                    {
                        // The discovered block uses the stored layout, so parsing it resets and
                        // refills the slots.
                        var data = sdk.DiscoverBluetoothInformation();
                        if (data != null)
                        {
                            ParseBluetoothInformation(data);
                        }
                    }
                });
            }
        }

        private void RegisterButton_Clicked()
        {
            if (readerWrapper != null && readerWrapper.IsBusy == false)
            {
                // Composed on the UI thread before the worker starts, so the worker only sends a
                // finished array.
                var data = ComposeBluetoothInformation();

                if (data == null || data.Length == 0)
                {
                    ShowWarningMessageBox("register_bluetooth_fail");
                    return;
                }

                var caption = (String)Application.Current.TryFindResource("wait_register_bluetooth");

                ShowProgressWithAction(caption, (window) =>
                {
                    var sdk = readerWrapper.kdcReader;
                    if (sdk != null && sdk.IsConnected() == true)
                    {
                        sdk.SetBluetoothInformation(data);
                    }
                });
            }
            
        }

        private void CancelButton_Clicked()
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Picks the first listed reader that is idle and connected; with none, index -1 clears the
        /// selection. Setting a valid index raises SelectionChanged, which loads that reader's
        /// Bluetooth data.
        /// </summary>
        private void RefreshButton_Clicked()
        {            
            Int32 selectedIndex = -1;

            RefreshWrapperList();

            for (Int32 i = 0; i < availWrapperList.Count; i++)
            {
                var wrapper = availWrapperList[i];
                var sdk = wrapper.kdcReader;
                if (wrapper.IsBusy == false && sdk.IsConnected() == true)
                {                    
                    selectedIndex = i;
                    break;
                }
            }

            availDeviceComboBox.SelectedIndex = selectedIndex;
        }

        private void OptionButton_Clicked(int id)
        {
            var window = new BluetoothOptionWindow();
            // Tags are 1-based, so Tag 1 edits RegisterDataList[0].
            window.RegisterData = RegisterDataList[id - 1];
            window.ShowDialog();
        }

        /// <summary>
        /// Shows a modal progress window and, once it has loaded, runs action on a BackgroundWorker
        /// thread. Completion runs back on the UI thread, sets Done before closing the window and
        /// shows any exception from action in a warning box. Because ShowDialog blocks, the caller
        /// continues only after the work has ended.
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
            // Queued on the dispatcher, so it returns at once even from a worker thread, and the
            // box appears when the dispatcher reaches it.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var caption = (String)Application.Current.TryFindResource("warning");
                var message = (String)Application.Current.TryFindResource(messageKey);
                MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }));
        }

        private void AvailDeviceComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox box = (sender as ComboBox);

            // Ignores the -1 that an empty or cleared combo box reports, and any index past the
            // wrapper list.
            if (availWrapperList.Count <= box.SelectedIndex || box.SelectedIndex < 0)
            {
                return;
            }            

            // Kept even when busy; the discover and register handlers recheck IsBusy before using
            // it.
            readerWrapper = availWrapperList[box.SelectedIndex];

            if (readerWrapper == null)
            {
                this.ShowWarningMessageBox("no_kdc_selected");
                return;
            }

            if (readerWrapper.IsBusy == true)
            {
                ShowWarningMessageBox("error_device_busy");
                return;
            }            

            // Discovery is offered only for readers that have discovery enabled and are attached
            // as DeviceClass.USB.
            discoverButton.IsEnabled = readerWrapper.IsBTDiscoveringEnabled && 
                                       readerWrapper.deviceClass == DeviceClass.USB;

            var caption = (String)Application.Current.TryFindResource("wait_load_bluetooth");

            ShowProgressWithAction(caption, (window) =>
            {
                var sdk = readerWrapper.kdcReader;

                // Runs on the worker thread; a null or empty reply leaves the slots unchanged.
                var result = sdk.GetBluetoothInformation();

                if (result != null && result.Length != 0)
                {
                    ParseBluetoothInformation(result);
                }
            });
        }
    }
}
