/*
 * The main window loads the program settings, keeps one KDCReaderWrapper per COM port in an
 * observable list bound through DataContext, and opens the other windows. Connect reuses or
 * creates the wrapper for a port, applies any saved per-KDC settings matched by nameANDnumber, and
 * stores the port as the latest device. On Loaded, automatic operation reconnects to that port.
 * The settings windows receive the selection as an index that packs the count and the first
 * position.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using Setup;

namespace ValneNex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml: the list of KDCs, their connection, and the menus.
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Public data

        /// <summary>
        /// The settings of the program, loaded before any other window opens.
        /// </summary>
        public static AppData _appData;

        /// <summary>
        /// There is at most one wrapper per COM port, because Connect looks ports up here before
        /// creating a wrapper.
        /// </summary>
        public ObservableCollection<KDCReaderWrapper> KDCReaderWrapperList { get; } = new ObservableCollection<KDCReaderWrapper>();

        #endregion

        #region Initialize

        public MainWindow()
        {
            // Loaded before InitializeComponent and before the port and minimize settings below
            // are read.
            _appData = new AppData();
            _appData.Load();

            Loaded += MainWindow_Loaded;
            Closing += MainWindow_Closing;

            InitializeComponent();

            // Lets the XAML bind to KDCReaderWrapperList.
            DataContext = this;
            // The port names are read once, when the window is built.
            _comboBoxPort.ItemsSource = SerialPort.GetPortNames();
            _comboBoxPort.Text = _appData.connectedDeviceLatest.comPort;

            if (_appData.ktSettings.synchronizationSettings.minimizeOnStart)
            {
                WindowState = WindowState.Minimized;
            }
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Automatic operation: connect to the last connected KDC at start
            string comPort = _appData.connectedDeviceLatest.comPort;
            // Runs only in Automatic operation and only when a port was stored.
            if (_appData.ktSettings.operationMode == OperationMode.Automatic && !string.IsNullOrEmpty(comPort))
            {
                if (_appData.ktSettings.synchronizationSettings.confirmConnection)
                {
                    string message = string.Format((string)Application.Current.TryFindResource("confirm_auto_connection"), comPort);
                    if (MessageBox.Show(this, message, "ValneNex Plus", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }
                Connect(comPort);
            }
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            foreach (KDCReaderWrapper wrapper in KDCReaderWrapperList)
            {
                // Each reader is disposed; the list itself is left as it is.
                wrapper.kdcReader.Dispose();
            }
        }

        #endregion

        #region Private method

        private void Connect(string comPort)
        {
            // A port that is already connected is left alone, without reselecting it or storing it
            // again.
            if (KDCReaderWrapperList.Any(w => w.ComPort == comPort && w.IsConnected()))
            {
                return;
            }

            // Single operation: a new connection replaces the current one
            if (_appData.ktSettings.operationType == OperationType.Single)
            {
                // Disconnect removes the wrapper from the list, so the loop keeps taking index 0
                // until the list is empty; this also drops an unconnected wrapper for the
                // requested port.
                while (KDCReaderWrapperList.Count > 0)
                {
                    Disconnect(KDCReaderWrapperList[0]);
                }
            }

            // An existing disconnected wrapper for the port is reused; a new one starts from the
            // global settings.
            KDCReaderWrapper wrapper = KDCReaderWrapperList.FirstOrDefault(w => w.ComPort == comPort);
            if (wrapper == null)
            {
                wrapper = new KDCReaderWrapper(comPort, _appData.ktSettings);
                KDCReaderWrapperList.Add(wrapper);
            }

            // On failure the wrapper stays in the list, disconnected, and the port is not stored.
            if (!wrapper.Connect())
            {
                ShowWarningMessageBox("no_kdc_connected");
                return;
            }
            wrapper.IsSelected = true;

            // nameANDnumber is matched only after Connect, and saved per-KDC settings then replace
            // the wrapper's settings and destination.
            KDCSettings kdcSettings = _appData.kdcSettingsList.FirstOrDefault(s => s.nameAndNumber == wrapper.nameANDnumber);
            if (kdcSettings != null)
            {
                wrapper.ktSettings = kdcSettings.ktSettings;
                wrapper.destination = wrapper.ktSettings.dataDestination.ToString();
            }

            // The port is stored only after a successful connection.
            _appData.connectedDeviceLatest.comPort = comPort;
            _appData.Store();
        }

        private void Disconnect(KDCReaderWrapper wrapper)
        {
            wrapper.Disconnect();
            wrapper.kdcReader.Dispose();
            KDCReaderWrapperList.Remove(wrapper);
        }

        /// <summary>
        /// The index as Settings reads it: -1 for none, else the number of selected connected KDCs shifted left 8,
        /// or-ed with the list index of the first of them.
        /// </summary>
        private int SelectedWrapperIndex()
        {
            // For example, connected KDCs selected at positions 2 and 5 give (2 << 8) | 2 = 514.
            // The low byte holds a position only up to 255.
            int[] selected = Enumerable.Range(0, KDCReaderWrapperList.Count)
                .Where(i => KDCReaderWrapperList[i].IsSelected && KDCReaderWrapperList[i].IsConnected()).ToArray();
            return selected.Length == 0 ? -1 : (selected.Length << 8) | selected[0];
        }

        /// <summary>
        /// The selected connected KDC, or null after a warning.
        /// </summary>
        private KDCReaderWrapper SelectedWrapper()
        {
            int index = SelectedWrapperIndex();
            if (index == -1)
            {
                // The warning tells "nothing selected" apart from "nothing connected".
                ShowWarningMessageBox(KDCReaderWrapperList.Any(w => w.IsConnected()) ? "no_kdc_selected" : "no_kdc_connected");
                return null;
            }
            // The low 8 bits are the list position of the first selected connected KDC.
            return KDCReaderWrapperList[index & 0x0ff];
        }

        private void ShowWarningMessageBox(string messageKey)
        {
            string caption = (string)Application.Current.TryFindResource("warning");
            string message = (string)Application.Current.TryFindResource(messageKey);
            MessageBox.Show(this, message, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        #endregion

        #region Event handling

        private void _btnConnect_Click(object sender, RoutedEventArgs e)
        {
            Connect(_comboBoxPort.Text.Trim());
        }

        private void _btnDisconnect_Click(object sender, RoutedEventArgs e)
        {
            // The list is copied because Disconnect removes items from the collection; selected
            // KDCs are disconnected whether or not they are connected.
            foreach (KDCReaderWrapper wrapper in KDCReaderWrapperList.Where(w => w.IsSelected).ToList())
            {
                Disconnect(wrapper);
            }
        }

        private void _btnFile_Click(object sender, RoutedEventArgs e)
        {
            FileMenu fileMenu = new FileMenu();
            fileMenu.requestKDCReaderWrapperList = () => KDCReaderWrapperList;
            fileMenu.ShowDialog(this, KDCReaderWrapperList);
        }

        private void _btnSettings_Click(object sender, RoutedEventArgs e)
        {
            Settings settings = new Settings();
            settings.ShowDialog(this, KDCReaderWrapperList, SelectedWrapperIndex(), _appData);
        }

        private void _btnKDCSettings_Click(object sender, RoutedEventArgs e)
        {
            KDCReaderWrapper wrapper = SelectedWrapper();
            if (wrapper == null)
            {
                return;
            }

            // A KDC without saved settings gets an entry built from its current ktSettings, added
            // to the list but not stored here.
            KDCSettings kdcSettings = _appData.kdcSettingsList.FirstOrDefault(s => s.nameAndNumber == wrapper.nameANDnumber);
            if (kdcSettings == null)
            {
                kdcSettings = new KDCSettings { nameAndNumber = wrapper.nameANDnumber, ktSettings = wrapper.ktSettings };
                _appData.kdcSettingsList.Add(kdcSettings);
            }

            Settings settings = new Settings();
            settings.ShowDialog(this, KDCReaderWrapperList, SelectedWrapperIndex(), kdcSettings);
        }

        private void _btnApplication_Click(object sender, RoutedEventArgs e)
        {
            KDCReaderWrapper wrapper = SelectedWrapper();
            if (wrapper != null)
            {
                SettingsApplication settingsApplication = new SettingsApplication();
                settingsApplication.ShowDialog(this, wrapper);
            }
        }

        #endregion
    }
}
