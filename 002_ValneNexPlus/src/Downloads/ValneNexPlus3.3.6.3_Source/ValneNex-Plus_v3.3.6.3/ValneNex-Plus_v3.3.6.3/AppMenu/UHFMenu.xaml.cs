using ValneNex.Common;
using System.Windows;
using System.Windows.Input;

namespace ValneNex
{
    public partial class UHFMenu : Window
    {
        #region Member Variables
        private KDCReaderWrapper _kdcReaderWrapper = null;
        #endregion

        #region Constructor
        public UHFMenu()
        {
            InitializeComponent();
        }
        #endregion

        #region Event Handlers
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void _btnCloseKDCMenu_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void _btnUHF_Settings_Click(object sender, RoutedEventArgs e)
        {
            UHFSettings uhfSettings = new UHFSettings();
            uhfSettings.ShowDialog(this, _kdcReaderWrapper);
        }

        private void btnGetKST_FW_Version_Click(object sender, RoutedEventArgs e)
        {
            GetKST_FW_VersionWindow getKST_FW_VersionWindow = new GetKST_FW_VersionWindow();
            getKST_FW_VersionWindow.ShowDialog(this, _kdcReaderWrapper);
        }
        #endregion

        #region Public Methods
        public void ShowDialog(Window owner, KDCReaderWrapper kdcReaderWrapper)
        {
            Owner = owner;
            _kdcReaderWrapper = kdcReaderWrapper;
            ShowDialog();
        }
        #endregion

    }
}
