using ValneNex.Common;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace ValneNex
{
    /// <summary>
    /// Interaction logic for SocialDistanceFindingMenu.xaml
    /// </summary>
    public partial class SocialDistanceFindingMenu : Window
    {
        private KDCReaderWrapper _kdcReaderWrapper = null;
        public SocialDistanceFindingMenu()
        {
            Closing += SocialDistanceFindingMenu_Closing;
            InitializeComponent();
        }

        private void SocialDistanceFindingMenu_Closing(object sender, CancelEventArgs e)
        {
            _kdcReaderWrapper = null;
        }

        public void ShowDialog(Window owner, KDCReaderWrapper kdcReaderWrapper)
        {
            Owner = owner;
            _kdcReaderWrapper = kdcReaderWrapper;
            ShowDialog();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void _btnSDIF_TemperatureUnitSetting_Click(object sender, RoutedEventArgs e)
        {
            TemperatureUnitSettingWindow temperatureUnitSettingWindow = new TemperatureUnitSettingWindow();
            temperatureUnitSettingWindow.ShowDialog(this, _kdcReaderWrapper);
        }

        private void _btnSDIF_TemperatureUnitMFConfig_Click(object sender, RoutedEventArgs e)
        {
            if ((_kdcReaderWrapper != null) && (_kdcReaderWrapper.kdcReader != null))
            {
                TemperatureUnitMFConfigWindow temperatureUnitMFConfigWindow = new TemperatureUnitMFConfigWindow();
                temperatureUnitMFConfigWindow.ShowDialog(this, _kdcReaderWrapper);
            }
        }

        private void _btnSDIF_MinDistanceSetting_Click(object sender, RoutedEventArgs e)
        {
            MinDistanceSettingWindow minDistanceSettingWindow = new MinDistanceSettingWindow();
            minDistanceSettingWindow.ShowDialog(this, _kdcReaderWrapper);
        }

        private void _btnSDIF_TemperatureOutputSetting_Click(object sender, RoutedEventArgs e)
        {
            if ((_kdcReaderWrapper != null) && (_kdcReaderWrapper.kdcReader != null))
            {
                TemperatureOutputSettingWindow temperatureOutputSettingWindow = new TemperatureOutputSettingWindow();
                temperatureOutputSettingWindow.ShowDialog(this, _kdcReaderWrapper);
            }
        }

        private void _btnSDIF_TemperatureWarningSetting_Click(object sender, RoutedEventArgs e)
        {
            if ((_kdcReaderWrapper != null) && (_kdcReaderWrapper.kdcReader != null))
            {
                TemperatureWarningSettingWindow temperatureWarningSettingWindow = new TemperatureWarningSettingWindow();
                temperatureWarningSettingWindow.ShowDialog(this, _kdcReaderWrapper);
            }
        }

        private void _btnSDIF_SDFModeEnableDisable_Click(object sender, RoutedEventArgs e)
        {
            SDFModeEnableDisableWindow sdfModeEnableDisableWindow = new SDFModeEnableDisableWindow();
            sdfModeEnableDisableWindow.ShowDialog(this, _kdcReaderWrapper);
        }

        private void _btnSDIF_PairingMethodSetting_Click(object sender, RoutedEventArgs e)
        {
            PairedListWindow pairedListWindow = new PairedListWindow();
            pairedListWindow.ShowDialog(this, _kdcReaderWrapper);
        }

        private void _btnCloseKDCMenu_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
