using ValneNex.Common;
using System;
using System.Windows;
using System.Windows.Input;

namespace ValneNex
{
    /// <summary>
    /// Interaction logic for SystemMenu.xaml
    /// </summary>
    public partial class SystemMenu : Window
    {
        private KDCReaderWrapper _kdcReaderWrapper = null;
        public SystemMenu()
        {
            InitializeComponent();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        public void ShowDialog(Window owner, KDCReaderWrapper kdcReaderWrapper)
        {
            if ((kdcReaderWrapper != null) && (kdcReaderWrapper.kdcReader != null))
            {
                if (!kdcReaderWrapper.kdcReader.IsMotionDWOptionSupported())
                {
                    _btnMenuMotionOption.IsEnabled = false;
                    _btnMenuMotionOption.Visibility = Visibility.Collapsed;
                }

                if (!kdcReaderWrapper.kdcReader.LaserSupported)
                {
                    _btnMenuLaserPower.IsEnabled = false;
                    _btnMenuLaserPower.Visibility = Visibility.Collapsed;
                }
                _kdcReaderWrapper = kdcReaderWrapper;
                Owner = owner;
                ShowDialog();
            }
        }

        private void SetSleepMode()
        {
            SleepModeWindow sleepModeWindow = new SleepModeWindow();
            sleepModeWindow.ShowDialog(this, _kdcReaderWrapper);
        }

        private void Gls_language()
        {
            GlsLanguage gls_language = new GlsLanguage();
            gls_language.ShowDialog(this, _kdcReaderWrapper);
        }

        private void Web_KeyboardSetting()
        {
            WebKeyboardSetting web_keySetting = new WebKeyboardSetting();
            web_keySetting.ShowDialog(this, _kdcReaderWrapper);
        }

        private void Control_Capslock()
        {
            ControlCapslock control_Capslock = new ControlCapslock();
            control_Capslock.ShowDialog(this, _kdcReaderWrapper);
        }

        private void Command_Echo()
        {
            CommandEcho command_Echo = new CommandEcho();
            command_Echo.ShowDialog(this, _kdcReaderWrapper);
        }

        private void Scan_Test()
        {
        }

        private void BatteryInfo()
        {
            KDCBatteryInfo kdcBatteryInfo = new KDCBatteryInfo();
            kdcBatteryInfo.ShowDialog(this, _kdcReaderWrapper);
        }
        private void LaserPower()
        {
            _kdcReaderWrapper.myParser.SetReader(_kdcReaderWrapper.kdcReader);

            string sCmd = "StruserLaserPower" + (char)30 + "INTINTINT" + (char)30 + (int)MyParser.SymbologyMenuInts.siGetMenu + (char)30 +
                (int)MyParser.SystemMenuInts.LaserPower+ (char)30 + 0;
            string result = _kdcReaderWrapper.myParser.KDCMenuSymbologySetting(sCmd, false).Trim(new char[] { (char)0x00 });
            SetLaserPowerWindow setLaserPowerWindow = new SetLaserPowerWindow(result);
            setLaserPowerWindow.ShowDialog(this, _kdcReaderWrapper);
        }

        private void _btnMenuSleepMode_Click(object sender, RoutedEventArgs e)
        {
            SetSleepMode();
        }
        private void _btnMenuMotionOption_Click(object sender, RoutedEventArgs e)
        {
            MotionOptionWindow motionOptionWindow = new MotionOptionWindow();
            motionOptionWindow.ShowDialog(this, _kdcReaderWrapper);
        }

        private void _btnGls_language_Click(object sender, RoutedEventArgs e)
        {
            Gls_language(); 
        }

        private void _btnWeb_KeyboardSetting_Click(object sender, RoutedEventArgs e)
        {
            Web_KeyboardSetting(); 
        }

        private void _btnControl_Capslock_Click(object sender, RoutedEventArgs e)
        {
            Control_Capslock(); 
        }

        private void _btnCommand_Echo_Click(object sender, RoutedEventArgs e)
        {
            Command_Echo(); 
        }

        private void _btnScan_Test_Click(object sender, RoutedEventArgs e)
        {
            Scan_Test();
        }

        private void _btnBatteryInfo_Click(object sender, RoutedEventArgs e)
        {
            BatteryInfo();
        }

        private void _btnLaserPower_Click(object sender, RoutedEventArgs e)
        {
            LaserPower();
        }

        private void _btnLaserGuidePower_Click(object sender, RoutedEventArgs e)
        {
            SetLaserGuidePowerWindow setLaserGuidePowerWindow = new SetLaserGuidePowerWindow();
            setLaserGuidePowerWindow.ShowDialog(this, _kdcReaderWrapper);
        }
        private void _btnCloseKDCMenu_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}
