/*
 * A modal dialog that edits two symbol values through a SymbolData object that the window exposes
 * and binds to. The constructor shows the 2D or 1D grid and wraps the incoming values in
 * Symbol2Data or Symbol1Data to match. Callers read symbol.symbol and symbol.symbol2 after a true
 * DialogResult.
 */
using System.Timers;
using System.Windows;

namespace ValneNex.Common
{
    /// <summary>
    /// Interaction logic for SymbolSettings.xaml
    /// </summary>
    public partial class SymbolSettings : Window
    {
        public ValneNex.ApplicationProgram.SymbolData symbol { get; }
        private bool isHanxinSupported;

        #region Constructor|Destructor
        public SymbolSettings(uint symbol1, uint symbol2, bool is2dModel, bool isHanxinSupported)
        {
            InitializeComponent();
            this.isHanxinSupported = isHanxinSupported;

            if (is2dModel)
            {
                _grid2DModel.Visibility = Visibility.Visible;
                this.symbol = new ValneNex.ApplicationProgram.Symbol2Data(symbol1, symbol2, true);
                // Without Hanxin support, the checkbox is disabled and hanxin is forced off in the
                // data object before the window binds to it.
                if (!isHanxinSupported)
                {
                    _hanxinSymbol.IsEnabled = false;
                    ((ValneNex.ApplicationProgram.Symbol2Data)this.symbol).hanxin = false;
                }
            }
            else
            {
                _grid1DModel.Visibility = Visibility.Visible;
                this.symbol = new ValneNex.ApplicationProgram.Symbol1Data(symbol1, symbol2);
            }

            // Assigned after symbol is created, so the bindings see the chosen data object.
            DataContext = this;
        }
        #endregion

        #region UI Event handler
        private void _Button_Save_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            Close();
        }

        private void _Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }

        private void _RadioButton_SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // The Hanxin support flag is forwarded to SelectAll, while UnselectAll takes no flag.
            symbol.SelectAll(this.isHanxinSupported);
        }

        private void _RadioButton_UnselectAll_Click(object sender, RoutedEventArgs e)
        {
            symbol.UnselectAll();
        }
        #endregion
    }
}
