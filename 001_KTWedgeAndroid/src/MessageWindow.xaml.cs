/*
 * Shows a modal message box with captions chosen from a MessageBoxButton and reports the answer
 * through MainWindow.YESorOK. ShowMessage clears the flag, sets the text and buttons, then blocks
 * in ShowDialog. The left button sets the flag true and the right button sets it false before
 * closing.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

namespace Setup {
    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    public partial class MessageWindow : Window {
        public MessageWindow() {
            InitializeComponent();
        }

        public void ShowMessage(Window owner, string message, MessageBoxButton messageBoxButton) {
            // Cleared first so that closing the window without pressing a button reads as false.
            MainWindow.YESorOK = false;
            _txtInfo.Text = message;
            _txtInfo.HorizontalAlignment = HorizontalAlignment.Center;

            if(messageBoxButton == MessageBoxButton.YesNo) {
                _btnLeft.Content = "Yes";
                _btnRight.Content = "No";
            } else if(messageBoxButton == MessageBoxButton.OKCancel) {
                _btnLeft.Content = "OK";
                _btnRight.Content = "Cancel";
            } else {
                _btnLeft.Content = string.Empty;
                _btnLeft.IsEnabled = false;
                _btnLeft.Visibility = Visibility.Collapsed;
                _btnRight.Content = "OK";
            }

            Owner = owner;

            ShowDialog();
        }

        private void _btnLeft_Click(object sender, RoutedEventArgs e) {
            try {
                MainWindow.YESorOK = true;
                Close();
            } catch {
            }
        }

        private void _btnRight_Click(object sender, RoutedEventArgs e) {
            try {
                MainWindow.YESorOK = false;
                Close();
            } catch {
            }
        }
    }
}
