/*
 * Dialog for choosing the operation type (single or multiple) and operation mode (automatic or
 * manual), backed by the shared settings in MainWindow._appData.ktSettings. The ShowDialog
 * overload copies the current settings into the four toggle buttons and then opens the window
 * modally over the given owner. Save reads the buttons back, writes only the values that differ
 * and calls Store at most once. Cancel and close dismiss the window without touching the settings.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ValneNex.Log;
using Setup;

using System.Windows.Controls;

namespace ValneNex
{
    /// <summary>
    /// Interaction logic for ConnectionWindow.xaml
    /// </summary>
    public partial class ConnectionWindow : Window
    {
        public event UpdateLog updateLog;

        public ConnectionWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Use this overload instead of the parameterless ShowDialog so the buttons reflect the
        /// stored settings before the window appears.
        /// </summary>
        public void ShowDialog(Window owner)
        {
            try
            {
                this._btnConnSingle.IsChecked = (MainWindow._appData.ktSettings.operationType == OperationType.Single);
                this._btnConnMultiple.IsChecked = (MainWindow._appData.ktSettings.operationType == OperationType.Multiple);
                this._btnConnAutomatic.IsChecked = (MainWindow._appData.ktSettings.operationMode == OperationMode.Automatic);
                this._btnConnManual.IsChecked = (MainWindow._appData.ktSettings.operationMode == OperationMode.Manual);
                this.Owner = owner;
                this.ShowDialog();
            }
            catch (Exception e)
            {
            }
        }

        #region [Events]
        /// <summary>
        /// DragMove lets the user drag the window by any left-click on its surface.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void _btnConnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // -1 marks a group in which no button is checked.
                int operationType = -1;
                int operationMode = -1;

                // The first checked button in each group wins. IsChecked.Value throws if the state
                // is null, which the catch block reports.
                if(this._btnConnSingle.IsChecked.Value)
                {
                    operationType = (int)(OperationType.Single);
                }
                else if(this._btnConnMultiple.IsChecked.Value)
                {
                    operationType = (int)(OperationType.Multiple);
                }

                if (this._btnConnAutomatic.IsChecked.Value)
                {
                    operationMode = (int)(OperationMode.Automatic);
                }
                else if(this._btnConnManual.IsChecked.Value)
                {
                    operationMode = (int)(OperationMode.Manual);
                }

                // If neither group has a checked button, the settings are left unchanged.
                if(operationType > -1 || operationMode > -1)
                {
                    // Set only when a value actually changes, so Store is skipped when nothing
                    // differs.
                    bool bStore = false;

                    if((int)(MainWindow._appData.ktSettings.operationType) != operationType)
                    {
                        MainWindow._appData.ktSettings.operationType = (OperationType)operationType;
                        bStore = true;
                    }

                    if((int)(MainWindow._appData.ktSettings.operationMode) != operationMode)
                    {
                        MainWindow._appData.ktSettings.operationMode = (OperationMode)operationMode;
                        bStore = true;
                    }

                    if(bStore)
                    {
                        MainWindow._appData.Store();
                    }
                }
                // The window closes after a successful save, even when nothing changed.
                this.Close();
            }
            catch (Exception ex)
            {
                // On failure the window stays open, and the message box title comes from the
                // "warning" resource.
                MessageBox.Show(this, ex.Message, (string)Application.Current.TryFindResource("warning"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void _btnConnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
            }
        }


        /// <summary>
        /// Like Cancel, this closes the window without saving.
        /// </summary>
        private void _btnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
            }
        }

        # endregion
    }
}
