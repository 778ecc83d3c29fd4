/*
 * Provides a whole-number entry control with up and down buttons, kept between Min and Max. Each
 * assignment to Text runs DependencyPropertyChanged, which parses it into _value and clamps it,
 * raising MinValueLimited or MaxValueLimited. The text-box handlers filter keystrokes and cancel
 * paste and context-menu commands. The buttons step _value by StepSize and write the result back
 * through Text, so clamping applies to them too.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;

namespace ValneNex
{
    [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "not using disposable fields")]
    public partial class NumberTextBox : UserControl
    {
        public NumberTextBox()
        {
            InitializeComponent();
            // Bindings inside the layout that name no source resolve against this control's own
            // properties.
            LayoutRoot.DataContext = this;
        }

        /// <summary>
        /// Min and Max are registered without metadata, so both start at 0, and any other value is
        /// clamped to 0 until they are set.
        /// </summary>
        public int Min
        {
            get { return (int)GetValue(minProperty); }
            set { SetValue(minProperty, value); }
        }

        public int Max
        {
            get { return (int)GetValue(maxProperty); }
            set { SetValue(maxProperty, value); }
        }

        private static void DependencyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NumberTextBox _this = (NumberTextBox)d;
            // TryParse leaves _value at 0 when parsing fails, so a lone "-" or empty text is
            // checked as 0.
            Int32.TryParse((string)e.NewValue, out _this._value);

            if (_this._value > _this.Max)
            {
                _this.MaxValueLimited?.Invoke(_this, EventArgs.Empty);
                // Assigning Text re-enters this callback with Max, which then passes both checks;
                // the return skips the Min test.
                _this.Text = string.Format("{0}", _this.Max);
                return;
            }
            if (_this._value < _this.Min)
            {
                _this.MinValueLimited?.Invoke(_this, EventArgs.Empty);
                _this.Text = string.Format("{0}", _this.Min);
            }
        }

        /// <summary>
        /// The dependency properties backing Min, Max and Text.
        /// </summary>
        /// <seealso cref="DependencyProperty"/>
        public static readonly DependencyProperty
            minProperty = DependencyProperty.Register("Min", typeof(int), typeof(NumberTextBox)),
            maxProperty = DependencyProperty.Register("Max", typeof(int), typeof(NumberTextBox)),
            textProperty = DependencyProperty.Register("Text", typeof(string),
                typeof(NumberTextBox), new PropertyMetadata(DependencyPropertyChanged));

        /// <summary>
        /// The Text.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(textProperty); }
            set { SetValue(textProperty, value); }
        }

        private void TextBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            //Modify the behavior of a specific command.
            if (e.Command == ApplicationCommands.Paste ||
                e.Command == ApplicationCommands.ContextMenu)
            {
                // Marking these handled cancels the command, so pasted text never bypasses the
                // keystroke filter below.
                e.Handled = true;
            }
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            int n;
            TextBox txtBox = (TextBox)sender;

            // allow characters only of numerals
            if (!int.TryParse(e.Text, out n))
            {
                // allow '-' character for only in front of numerals
                if (e.Text.Equals("-"))
                {
                    // Since && binds tighter than ||, a '-' is accepted at caret 0 when the text
                    // has none yet, or anywhere when the selection it replaces contains a '-'.
                    if (txtBox.CaretIndex == 0 && !txtBox.Text.Contains("-") || txtBox.SelectedText.Contains("-"))
                    {
                        return;
                    }
                }

                e.Handled = true;
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            int n;
            TextBox txtBox = (TextBox)sender;

            // verify if input string is valid
            if (!int.TryParse(txtBox.Text, out n) && !txtBox.Text.StartsWith("-"))
            {
                // An unparseable text not starting with '-', such as an emptied box, is replaced
                // by the last parsed value; a lone '-' is left so a negative number can be typed.
                txtBox.Text = _value.ToString();
                e.Handled = true;
            }
        }

        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            if (sender == this._btn_Up)
            {
                if (_value < Max)
                {
                    // Overshoot is clamped by the Text callback: with Max 10, _value 9 and
                    // StepSize 5, 14 becomes 10 and MaxValueLimited is raised.
                    Text = Convert.ToString(_value + StepSize);
                }
                else
                {
                    // At or above Max the button changes nothing and only raises the event.
                    MaxValueLimited?.Invoke(this, EventArgs.Empty);
                }
            }
            else if (sender == this._btn_Down)
            {
                if (_value > Min)
                {
                    Text = Convert.ToString(_value - StepSize);
                }
                else
                {
                    MinValueLimited?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler MinValueLimited;
        public event EventHandler MaxValueLimited;

        public int StepSize { get; set; } = 1;

        #region private fields

        /// <summary>
        /// Holds the last parsed Text, read by the buttons and used to restore invalid text.
        /// </summary>
        private int _value;

        #endregion
    }
}
