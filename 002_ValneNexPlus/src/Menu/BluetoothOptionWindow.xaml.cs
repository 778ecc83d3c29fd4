/*
 * Dialog that binds to its own properties once loaded, exposing id and RegisterData, and reports
 * save or cancel through DialogResult.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValneNex.Menu
{
    public partial class BluetoothOptionWindow
    {
        public int id { get; set; }
        public BluetoothRegisterData RegisterData { get; set; }

        public BluetoothOptionWindow()
        {
            InitializeComponent();

            // DataContext is set on Loaded, so bindings resolve only after the window appears; set
            // id and RegisterData before showing it.
            Loaded += (sender, e) => this.DataContext = this;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == this.saveButton)
            {
                this.DialogResult = true;
                this.Close();
            }
            else if (e.OriginalSource == this.cancelButton)
            {
                this.DialogResult = false;
                this.Close();
            }
        }       
    }
}
