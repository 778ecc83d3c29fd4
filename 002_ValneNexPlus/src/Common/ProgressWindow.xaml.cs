using System;
using System.ComponentModel;
using System.Windows;

namespace ValneNex.Common
{
    /// <summary>
    /// Interaction logic for ProgressWindow.xaml: the modal "please wait" window of a job that runs on a worker
    /// thread. The user cannot close it until the job is done.
    /// </summary>
    public partial class ProgressWindow : Window
    {
        private string _text = string.Empty;

        public ProgressWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The message shown; it may be set from the worker thread.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                // The field changes at once, so the getter returns the new text even before the
                // label is updated on the UI thread.
                _text = value;
                if (Dispatcher.CheckAccess())
                {
                    _txtProgress.Text = value;
                }
                else
                {
                    Dispatcher.BeginInvoke(new Action(() => _txtProgress.Text = value));
                }
            }
        }

        /// <summary>
        /// The job is done: the window may close.
        /// </summary>
        public bool Done { get; set; }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Every close, the user's included, is cancelled until Done is set, so set Done before
            // calling Close.
            e.Cancel = !Done;
            base.OnClosing(e);
        }
    }
}
