/*
 * Shows a modal license dialog and reports the user's choice through the static MainWindow.YESorOK
 * flag. ShowMessage fills the heading and info text, then blocks in ShowDialog until a button
 * handler sets the flag and closes the window, so callers read the flag once ShowMessage returns.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace Setup {
    /// <summary>
    /// Interaction logic for LicenseWindow.xaml
    /// </summary>
    public partial class LicenseWindow : Window {
        public LicenseWindow() {
            InitializeComponent();
        }

        public void ShowMessage(Window owner) {
            try {
                Owner = owner;

                _txtHeading.Text = "License Agreement";

                _txtInfo.Text = "Please take a moment to read the license agreement now. If you accept the terms below, click \"I Agree\". Otherwise click \"I Do Not Agree\"";

                _txtLicense.Text = "";

                ShowDialog();
            } catch {
            }
        }

        private void _btnAgree_Click(object sender, RoutedEventArgs e) {
            try {
                // The flag is set before Close so the value is already in place when ShowDialog
                // returns to the caller.
                MainWindow.YESorOK = true;
                Close();
            } catch {
            }
        }

        private void _btnCancel_Click(object sender, RoutedEventArgs e) {
            try {
                MainWindow.YESorOK = false;
                Close();
            } catch {
            }
        }
    }
}
