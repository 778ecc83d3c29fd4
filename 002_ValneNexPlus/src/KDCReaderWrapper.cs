/*
 * Wraps one SDK KDCReader per serial port and exposes its state, busy flags and capabilities to
 * bound windows. Every SDK call here runs inside lock(kdcReader), so calls from the UI and from
 * worker threads never overlap. Connect reads the capabilities each time it succeeds. EraseMemory
 * and Reboot do their work on background threads and clear IsBusy when done, and their state
 * changes raise PropertyChanged on those threads.
 */
using System;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Threading;
using ElnoTra.KDC.SDK;
using Setup;

namespace ValneNex
{
    /// <summary>
    /// Hands over the list of KDCs of the main window.
    /// </summary>
    public delegate ObservableCollection<KDCReaderWrapper> RequestKDCReaderWrapperList();

    /// <summary>
    /// One KDC of the main list, as the windows see it: its reader, its state and what it can do.
    /// </summary>
    public class KDCReaderWrapper : BindableData
    {
        #region Constants
        /// <summary>
        /// MaxRecord holds this value until a connected KDC reports firmware 3.10 or later; then it
        /// becomes MAX_RECORD.
        /// </summary>
        private const int LEGACY_MAX_RECORD = 800;
        private const int MAX_RECORD = 10000;
        /// <summary>
        /// Upper bound in milliseconds for polling an erase, in 100 ms steps, so at most 50 polls.
        /// </summary>
        private const int ERASE_TIMEOUT = 5000;
        /// <summary>
        /// Reboot makes up to 10 attempts, each after a 1000 ms pause, so it gives up after about
        /// 10 s plus the time the Connect calls take.
        /// </summary>
        private const int REBOOT_RETRY_COUNT = 10;
        private const int REBOOT_RETRY_INTERVAL = 1000;
        #endregion

        #region Private data
        private KDCState _state = KDCState.DISCONNECTED;
        private bool _isSelected;
        private bool _isBusy;
        private bool _isErasing;
        private string _destination = string.Empty;
        private string _nameANDnumber = string.Empty;
        #endregion

        #region Public data
        /// <summary>
        /// Created once in the constructor and never replaced. It is also the lock object for every
        /// SDK call in this class.
        /// </summary>
        public KDCReader kdcReader { get; private set; }

        /// <summary>
        /// This KDC's settings: its entry of AppData.kdcSettingsList, else the common ones.
        /// </summary>
        public KTSettings ktSettings;

        public string ComPort { get; private set; }
        /// <summary>
        /// Stays USB: nothing in this class assigns it.
        /// </summary>
        public DeviceClass deviceClass { get; private set; } = DeviceClass.USB;
        public string nameANDnumber { get { return _nameANDnumber; } private set { Set(ref _nameANDnumber, value); } }
        public string destination { get { return _destination; } set { Set(ref _destination, value); } }
        public string BTFwVersion { get; private set; } = string.Empty;
        public KDCState State { get { return _state; } private set { Set(ref _state, value); } }
        public bool IsSelected { get { return _isSelected; } set { Set(ref _isSelected, value); } }
        public bool IsBusy { get { return _isBusy; } private set { Set(ref _isBusy, value); } }
        public bool IsErasing { get { return _isErasing; } private set { Set(ref _isErasing, value); } }
        /// <summary>
        /// Until ReadCapabilities runs, this and all capability flags below keep their defaults
        /// (800 and false).
        /// </summary>
        public int MaxRecord { get; private set; } = LEGACY_MAX_RECORD;
        #endregion

        #region Capabilities
        public bool IsNewTypeByte { get; private set; }
        public bool IsHanXinEnabled { get; private set; }
        public bool IsKDC180 { get; private set; }
        public bool IsJapanese { get; private set; }
        public bool IsOTGSupported { get; private set; }
        public bool IsMultiLanguageSupported { get; private set; }
        public bool IsHibernationSupported { get; private set; }
        public bool IsDBFourthFieldSupported { get; private set; }
        public bool IsInventoryNumberOfFieldsSupported { get; private set; }
        public bool IsDBLookUpEnabled { get; private set; }
        public bool IsInventoryEnabled { get; private set; }
        public bool IsAppGenEnabled { get; private set; }
        public bool IsBTNetworkEnabled { get; private set; }
        public bool IsBTDiscoveringEnabled { get; private set; }
        public bool IsSupportBTFriendName { get; private set; }
        public bool IsBitmapEnabled { get; private set; }
        public bool IsConfigurationSupported { get; private set; }
        public bool IsNewArchitecture { get; private set; }
        public bool IsRFirmwareSupported { get; private set; }
        #endregion

        #region Initialize
        /// <summary>
        /// A KDC on a serial port ("COM&lt;n&gt;"), not connected yet.
        /// </summary>
        public KDCReaderWrapper(string comPort, KTSettings ktSettings)
        {
            ComPort = comPort;
            this.ktSettings = ktSettings;
            // A string snapshot: later changes to ktSettings.dataDestination do not update it.
            destination = ktSettings.dataDestination.ToString();
            kdcReader = new KDCReader();
        }
        #endregion

        #region Public method
        /// <summary>
        /// State becomes CONNECTING first, so the list shows progress. On success the capabilities
        /// are read inside the lock before State becomes CONNECTED, so a listener reacting to
        /// CONNECTED sees current values. Reboot's worker also calls this.
        /// </summary>
        public bool Connect()
        {
            State = KDCState.CONNECTING;
            lock (kdcReader)
            {
                if (kdcReader.Connect(ComPort))
                {
                    ReadCapabilities();
                    State = KDCState.CONNECTED;
                    return true;
                }
            }
            State = KDCState.DISCONNECTED;
            return false;
        }

        public void Disconnect()
        {
            lock (kdcReader)
            {
                kdcReader.Disconnect();
            }
            State = KDCState.DISCONNECTED;
        }

        /// <summary>
        /// Asks the SDK every time, whereas State only holds the last value this class set.
        /// </summary>
        public bool IsConnected()
        {
            return kdcReader != null && kdcReader.IsConnected();
        }

        /// <summary>
        /// Sets the KDC's clock to the PC's time.
        /// </summary>
        public void SetTime()
        {
            lock (kdcReader)
            {
                // DateTime.Now is the PC's local time, not UTC.
                kdcReader.SetTime(DateTime.Now);
            }
        }

        /// <summary>
        /// Starts erasing the barcodes stored in the KDC: busy and erasing until the KDC is empty.
        /// </summary>
        public void EraseMemory()
        {
            // A second erase, or an erase while Reboot runs, returns without effect.
            if (IsBusy)
            {
                return;
            }
            IsBusy = true;
            IsErasing = true;
            State = KDCState.MEMORY_ERASING;

            new Thread(() =>
            {
                // The lock is held for the whole erase and poll, so Connect, Disconnect or SetTime
                // from another thread wait up to about 5 s.
                lock (kdcReader)
                {
                    kdcReader.EraseMemory();
                    // The loop stops when the count reaches 0, when the connection drops, or after
                    // 50 sleeps of 100 ms. waited counts only sleep time, not the time the SDK
                    // calls take.
                    for (int waited = 0; IsConnected() && kdcReader.GetNumberOfStoredBarcode() > 0 && waited < ERASE_TIMEOUT; waited += 100)
                    {
                        Thread.Sleep(100);
                    }
                }
                // If the timeout ends the loop while still connected, State returns to CONNECTED
                // even if barcodes remain.
                State = IsConnected() ? KDCState.CONNECTED : KDCState.CONNECTION_LOST;
                IsErasing = false;
                IsBusy = false;
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The KDC restarts (after ResetKDCDevice): the connection is dropped and made again on the same port.
        /// </summary>
        public void Reboot()
        {
            // Set first, so EraseMemory refuses while the reboot runs.
            IsBusy = true;
            Disconnect();
            State = KDCState.CONNECTING;

            new Thread(() =>
            {
                bool connected = false;
                // Each attempt waits before connecting, so the KDC has time to restart. Each
                // Connect call sets CONNECTING and then CONNECTED or DISCONNECTED, so State
                // changes on every attempt.
                for (int i = 0; i < REBOOT_RETRY_COUNT && !connected; i++)
                {
                    Thread.Sleep(REBOOT_RETRY_INTERVAL);
                    connected = Connect();
                }
                // On success Connect has already set CONNECTED; only a failure needs
                // CONNECTION_LOST here.
                if (!connected)
                {
                    State = KDCState.CONNECTION_LOST;
                }
                IsBusy = false;
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Tells the list that this row's values changed.
        /// </summary>
        public void UpdateDataGrid()
        {
            // A null name means all properties, so every binding on this row reads its value
            // again.
            OnPropertyChanged(null);
        }
        #endregion

        #region Private method
        /// <summary>
        /// What the connected KDC can do, worked out from what it reports: its model name, its firmware version
        /// ("v&lt;major&gt;.&lt;minor&gt;…", with an "R" for RFID firmware and a "J" for Japanese firmware), its Bluetooth
        /// firmware version ("v…" for classic Bluetooth, else a hex BLE version) and the SDK's own probes.
        /// </summary>
        private void ReadCapabilities()
        {
            string model = kdcReader.GetKDCModelName().ToUpper();
            string firmware = kdcReader.GetFirmwareVersion().ToUpper();
            // Takes the first "digits.digits" in the firmware string: "V3.12J" gives
            // Version(3,12). Minor numbers compare as numbers, so 3.9 is below 3.10. With no
            // match, 0.0 leaves every version-based flag false and MaxRecord at 800.
            Match match = Regex.Match(firmware, @"(\d+)\.(\d+)");
            Version version = match.Success ? new Version(int.Parse(match.Groups[1].Value), int.Parse(match.Groups[2].Value)) : new Version(0, 0);

            nameANDnumber = kdcReader.GetKDCModelName() + " " + kdcReader.GetSerialNumber();
            BTFwVersion = kdcReader.GetBluetoothFirmwareVersion();

            // True for 3.x and every later major version; isVersion310 likewise covers 4.x.
            bool isVersion3 = version >= new Version(3, 0);
            bool isVersion310 = version >= new Version(3, 10);

            IsNewTypeByte = kdcReader.IsModel2D();
            IsHanXinEnabled = IsNewTypeByte && isVersion3;
            IsKDC180 = model.Contains("KDC180");
            // Searches the whole upper-cased string, so a lowercase "j" or "r" anywhere also
            // counts.
            IsJapanese = firmware.Contains("J");
            IsRFirmwareSupported = firmware.Contains("R");
            IsNewArchitecture = version.Major >= 4;
            IsOTGSupported = IsNewArchitecture;
            IsAppGenEnabled = version >= new Version(2, 0);
            IsDBLookUpEnabled = IsAppGenEnabled;
            IsInventoryEnabled = isVersion3;
            IsMultiLanguageSupported = isVersion3;
            IsHibernationSupported = isVersion3;
            IsBitmapEnabled = isVersion3;
            IsConfigurationSupported = isVersion3;
            IsDBFourthFieldSupported = isVersion310;
            IsInventoryNumberOfFieldsSupported = isVersion310;
            MaxRecord = isVersion310 ? MAX_RECORD : LEGACY_MAX_RECORD;
            IsBTNetworkEnabled = !string.IsNullOrEmpty(BTFwVersion);
            // Case-sensitive: BTFwVersion is not upper-cased, so a leading "V" does not match.
            IsBTDiscoveringEnabled = IsBTNetworkEnabled && BTFwVersion.StartsWith("v");
            IsSupportBTFriendName = IsBTNetworkEnabled && isVersion310;
        }
        #endregion
    }
}
