/*
 * Shows a modal menu over a shared collection of KDC reader wrappers and opens the device-related
 * child windows from it. ShowDialog keeps the caller's collection by reference and scans it once
 * to set three flags: any reader connected, any selected, and any both. The button handlers use
 * those flags to decide whether to open a child window or show a warning. Each child window gets a
 * handler that forwards to the public requestKDCReaderWrapperList delegate, so the menu's owner
 * supplies the current list on demand. Erasing runs on a BackgroundWorker behind a modal progress
 * window, and Exit disposes the readers before shutting the application down.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using ValneNex.Common;
using ValneNex.Menu;

namespace ValneNex
{
    /// <summary>
    /// Interaction logic for FileMenu.xaml
    /// </summary>
    public partial class FileMenu : Window
    {
        #region Private data
        /// <summary>
        /// Same collection instance the caller passed to ShowDialog, not a copy, so the Clear in
        /// the Exit handler empties it for the caller too. It is null before ShowDialog and after
        /// the window closes.
        /// </summary>
        private ObservableCollection<KDCReaderWrapper> _kdcReaderWrapperList;

        /// <summary>
        /// These flags are set only in ShowDialog, before the window is shown, and the handlers
        /// never re-scan the list. A reader that connects or disconnects while the menu is open
        /// does not change which actions are allowed.
        /// </summary>
        bool _anyKDCConnected;
        bool _anyKDCSelected;
        bool _anyKDCConnectedAndSelected;
        #endregion

        #region Initialize
        /// <summary>
        /// Constructor
        /// </summary>
        public FileMenu()
        {
            Loaded += FileMenu_Loaded;
            Closing += FileMenu_Closing;

            InitializeComponent();
        }
        /// <summary>
        /// Windows Form Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileMenu_Loaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Windows Form Closing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FileMenu_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Drops the references to the caller's collection and delegate. The readers themselves
            // are disposed only by the Exit handler, not here.
            _kdcReaderWrapperList = null;
            this.requestKDCReaderWrapperList = null;
        }
        /// <summary>
        /// Show dialog
        /// </summary>
        /// <param name="owner">owner</param>
        /// <param name="kdcReaderWrapperList">kdcReaderWrapperList</param>
        public void ShowDialog(Window owner, ObservableCollection<KDCReaderWrapper> kdcReaderWrapperList)
        {
            Owner = owner;
            _kdcReaderWrapperList = kdcReaderWrapperList;

            // A null list leaves all three flags false, so every action button falls through to
            // its warning.
            if(_kdcReaderWrapperList != null)
            {
                for(int i = 0; i < _kdcReaderWrapperList.Count; i++)
                {
                    if(_kdcReaderWrapperList[i].IsSelected == true)
                    {
                        _anyKDCSelected = true;
                    }

                    if(_kdcReaderWrapperList[i].kdcReader.IsConnected() == true)
                    {
                        _anyKDCConnected = true;

                        if(_kdcReaderWrapperList[i].IsSelected == true)
                        {
                            _anyKDCConnectedAndSelected = true;
                        }
                    }
                }
            }

            base.ShowDialog();
        }
        #endregion
        #region Private method
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        #endregion
        #region Private data

        /// <summary>
        /// The owner sets this before the menu is used. FileMenu_RequestKDCReaderWrapperList
        /// forwards to it so child windows can fetch the list, and it is set to null when the menu
        /// closes.
        /// </summary>
        public RequestKDCReaderWrapperList requestKDCReaderWrapperList;


        #endregion
        #region Private method

        /// <summary>
        /// Erase Memory
        /// </summary>
        private void EraseMemory()
        {
            // Runs on the BackgroundWorker thread started by ShowProgressWithAction, so it can
            // block with Thread.Sleep and reaches the UI only through the dispatcher in the catch
            // block.
            try
            {
                if(_kdcReaderWrapperList != null)
                {
                    // Send data in queue
                    for(int i = 0; i < _kdcReaderWrapperList.Count; i++)
                    {
                        if(_kdcReaderWrapperList[i].IsConnected() == true && _kdcReaderWrapperList[i].IsSelected == true)
                        {
                            _kdcReaderWrapperList[i].EraseMemory();
                        }
                    }

                    // Wait for Erasing memory ...
                    bool waiting = false;
                    // Polls every 500 ms while any connected reader reports IsErasing. Trace:
                    // timeout drops from 5000 to 0 after ten sleeps, and 0 still passes the >= 0
                    // test. An eleventh poll then leaves it at -500, so the wait lasts at most
                    // about 5.5 seconds. It ends sooner once a pass finds no reader erasing.
                    int timeout = 5 * 1000;     // 5 seconds
                    do
                    {
                        waiting = false;

                        Thread.Sleep(500);
                        timeout -= 500;

                        // check
                        for(int i = 0; i < _kdcReaderWrapperList.Count; i++)
                        {
                            // Every connected reader is checked, selected or not. The break keeps
                            // waiting true as soon as one reader is still erasing; without a
                            // break, waiting ends as the last connected reader's false.
                            if(_kdcReaderWrapperList[i].IsConnected() == true)
                            {
                                waiting = _kdcReaderWrapperList[i].IsErasing;
                                if(waiting == true)
                                {
                                    break;
                                }
                            }
                        }
                    } while(waiting == true && timeout >= 0);
                }
            }
            catch(Exception ex)
            {
                // This catch runs on the worker thread, so BeginInvoke queues the message box to
                // the UI thread. The worker completes and the progress window closes without
                // waiting for the box.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show(this, ex.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }));
            }
        }

        /// <summary>
        /// Opens a modal progress window owned by the application's main window and, once it has
        /// loaded, runs action on a BackgroundWorker. RunWorkerCompleted runs on the UI thread,
        /// sets Done and closes the window, which lets the ShowDialog call below return. Exceptions
        /// from action are not reported by this method, so EraseMemory catches its own.
        /// </summary>
        private void ShowProgressWithAction(string text, System.Action<ValneNex.Common.ProgressWindow> action)
        {
            var progressWindow = new ProgressWindow()
            {
                Text = text
            };

            progressWindow.Loaded += (object w, RoutedEventArgs args) =>
            {
                ProgressWindow window = (ProgressWindow)w;

                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += (object s, DoWorkEventArgs workerArgs) => { action(window); };
                worker.RunWorkerCompleted += (object s, RunWorkerCompletedEventArgs workerArgs) =>
                {
                    window.Done = true;
                    window.Close();
                };
                worker.RunWorkerAsync();
            };

            progressWindow.Owner = Application.Current.MainWindow;
            progressWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            progressWindow.ShowDialog();
        }
        #endregion

        #region Delegate

        /// <summary>
        /// FileMenu_RequestKDCReaderWrapperList
        /// </summary>
        /// <returns></returns>
        private ObservableCollection<KDCReaderWrapper> FileMenu_RequestKDCReaderWrapperList()
        {
            // Returns null when no owner delegate is set, including after the menu has closed;
            // child windows receive whatever the delegate returns.
            if(requestKDCReaderWrapperList != null)
            {
                return requestKDCReaderWrapperList();
            }
            else
            {
                return null;
            }
        }
        #endregion
        #region Event handling
        private void _btnFileMenuBluetooth_Click(object sender, RoutedEventArgs e)
        {
            // Relies on the flag cached by ShowDialog. The Bluetooth, Bitmap, Configuration and
            // Download Font handlers all follow this pattern: a modal child owned by and centered
            // on this menu, wired to the list request.
            if(_anyKDCConnected == true)
            {
                BluetoothRegisterWindow win = new BluetoothRegisterWindow();
                win.requestKDCReaderWrapperList += FileMenu_RequestKDCReaderWrapperList;
                win.Owner = this;
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                win.ShowDialog();
            }
            else
            {
                MessageBox.Show("No KDC(s) connected", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        private void _btnFileMenuBitmap_Click(object sender, RoutedEventArgs e)
        {
            if(_anyKDCConnected == true)
            {
                BitmapControlWindow win = new BitmapControlWindow();
                win.requestKDCReaderWrapperList += FileMenu_RequestKDCReaderWrapperList;
                win.Owner = this;
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                win.ShowDialog();
            }
            else
            {
                MessageBox.Show("No KDC(s) connected", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        private void _btnFileMenuEraseMemory_Click(object sender, RoutedEventArgs e)
        {
            // Example: reader A is connected but not selected, and reader B is selected but
            // disconnected. That gives _anyKDCConnected true and _anyKDCConnectedAndSelected
            // false, so the user sees the not-selected warning rather than the not-connected one.
            if(_anyKDCConnectedAndSelected == true)
            {
                MessageBoxResult result = MessageBox.Show("Do you want to Erase Selected KDC's Memory?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if(result != MessageBoxResult.Yes)
                {
                    return;
                }

                // The progress window's ShowDialog blocks this handler until the erase commands
                // and the polling have finished.
                ShowProgressWithAction("Erasing memory...", (ProgressWindow window) => EraseMemory());
            }
            else
            {
                if(_anyKDCConnected == false)
                {
                    MessageBox.Show("No KDC(s) connected", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    MessageBox.Show("No KDC is selected for erasing", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }
        private void _btnFileMenuConfiguration_Click(object sender, RoutedEventArgs e)
        {
            if(_anyKDCConnected == true)
            {
                AllConfigurationWindow win = new AllConfigurationWindow();
                win.requestKDCReaderWrapperList += FileMenu_RequestKDCReaderWrapperList;
                win.Owner = this;
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                win.ShowDialog();
            }
            else
            {
                MessageBox.Show("No KDC(s) connected", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        private void _btnFileMenuDownloadFont_Click(object sender, RoutedEventArgs e)
        {
            if(_anyKDCConnected == true)
            {
                DownloadFontWindow win = new DownloadFontWindow();
                win.requestKDCReaderWrapperList += FileMenu_RequestKDCReaderWrapperList;
                win.Owner = this;
                win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                win.ShowDialog();
            }
            else
            {
                MessageBox.Show("No KDC(s) connected", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
        private void _btnFileMenuExit_Click(object sender, RoutedEventArgs e)
        {
            // Disposes each non-null reader, then clears the shared collection. Any exception is
            // swallowed, so Shutdown below is still reached.
            try
            {
                // Clear
                if(_kdcReaderWrapperList != null)
                {
                    for(int i = 0; i < _kdcReaderWrapperList.Count; i++)
                    {
                        if(_kdcReaderWrapperList[i].kdcReader != null)
                        {
                            _kdcReaderWrapperList[i].kdcReader.Dispose();
                        }
                    }

                    _kdcReaderWrapperList.Clear();
                    _kdcReaderWrapperList = null;
                }
            }
            catch(Exception)
            {
            }

            Application.Current.Shutdown();
        }
        private void _btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion
    }
}
