/*
 * A modal dialog for editing a FilterData object that the caller assigns to the filter property
 * before showing it. The constructor sets the upper limits of the length and position number boxes
 * from the 1D or 2D limit pair. The symbol button opens SymbolSettings and copies its two symbol
 * values back into filter only when that dialog is saved. Save closes with DialogResult true
 * unless the minimum length exceeds the maximum, and cancel closes with false. The duplicated-data
 * checkbox handlers keep its two sub-options consistent with the checkbox state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ValneNex.Common
{
    /// <summary>
    /// Interaction logic for FilterSettings.xaml
    /// </summary>
    public partial class FilterSettings : Window
    {
        /// <summary>
        /// These become the Max of the number boxes: the 1D pair when is2dModel is false, the 2D
        /// pair otherwise; the 2D pair also caps start position and partial fields at 2048.
        /// </summary>
        private const int MAX_1D_MIN_LENGTH = 36;
        private const int MAX_1D_MAX_LENGTH = 256;
        private const int MAX_2D_MIN_LENGTH = 48;
        private const int MAX_2D_MAX_LENGTH = 2048;

        private bool is2dModel;
        private bool isHanxinSupported;

        public ValneNex.ApplicationProgram.FilterData filter { get; set; }

        #region Constructor|Destructor
        public FilterSettings(bool is2dModel, bool isHanxinSupported)
        {
            InitializeComponent();
            // DataContext is assigned on Loaded rather than here, so bindings resolve filter as it
            // stands when the window loads, after the caller has had a chance to set it.
            Loaded += (sender, e) => DataContext = this;
            this.is2dModel = is2dModel;
            this.isHanxinSupported = isHanxinSupported;

            if (is2dModel)
            {
                _minLengthNumberTextBox.Max = MAX_2D_MIN_LENGTH;
                _maxLengthNumberTextBox.Max = MAX_2D_MAX_LENGTH;
                _dataStartPosNumberTextBox.Max = MAX_2D_MAX_LENGTH;
                _partialStartTextBox.Max = MAX_2D_MAX_LENGTH;
                _partialLengthTextBox.Max = MAX_2D_MAX_LENGTH;
            }
            else
            {
                _minLengthNumberTextBox.Max = MAX_1D_MIN_LENGTH;
                _maxLengthNumberTextBox.Max = MAX_1D_MAX_LENGTH;
                _dataStartPosNumberTextBox.Max = MAX_1D_MAX_LENGTH;
                _partialStartTextBox.Max = MAX_1D_MAX_LENGTH;
                _partialLengthTextBox.Max = MAX_1D_MAX_LENGTH;
            }
        }
        #endregion

        #region Event handler
        private void _Button_Click(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource == _selectSymbolButton)
            {
                // Both current symbol values are handed over; if the dialog is cancelled, filter
                // keeps its old values.
                SymbolSettings dialog = new SymbolSettings(filter.symbol, filter.symbol2, is2dModel, isHanxinSupported);
                if (dialog.ShowDialog() == true)
                {
                    filter.symbol = dialog.symbol.symbol;
                    filter.symbol2 = dialog.symbol.symbol2;
                }
            }
            else if (e.OriginalSource == _saveButton)
            {
                // Equal lengths pass; for example, min 10 and max 8 shows the error and leaves the
                // dialog open so the user can correct it.
                if (Convert.ToInt32(_minLengthNumberTextBox.Text) > Convert.ToInt32(_maxLengthNumberTextBox.Text))
                {
                    MessageBox.Show("Minimum Data Length is larger than Maximum Data  Length", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    this.DialogResult = true;
                    Close();
                }
            }
            else if (e.OriginalSource == _cancelButton)
            {
                this.DialogResult = false;
                Close();
            }
        }

        private void _CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (sender == _duplicatedDataCheckBox)
            {
                // Checking the box picks previous scanned data as the default sub-option only when
                // neither sub-option is set, so an existing choice of all stored data is kept.
                if (!filter.isPreviousScannedData && !filter.isAllStoredData)
                {
                    filter.isPreviousScannedData = true;
                }
            }
        }

        private void _CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (sender == _duplicatedDataCheckBox)
            {
                // Unchecking clears both sub-options, so a later check falls back to the default
                // above.
                filter.isPreviousScannedData = false;
                filter.isAllStoredData = false;
            }
        }
       #endregion
    }
}
