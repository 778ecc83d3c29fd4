/*
 * A modal, draggable window: ShowWait sets the owner and shows the window with ShowDialog, and
 * construction, showing and dragging each swallow any exception.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Setup
{
    /// <summary>
    /// Interaction logic for WaitWindow.xaml
    /// </summary>
    public partial class WaitWindow : Window
    {
        public WaitWindow()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception)
            { }
        }

        public void ShowWait(Window owner)
        {
            try
            {

                this.Owner = owner;
                // ShowDialog blocks the caller until this window closes.
                this.ShowDialog();
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Pressing the left mouse button drags the window.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.DragMove();
            }
            catch (Exception)
            { }
        }

    }
}
