/*
 * Starts the WPF application only when the single-instance check for the shared key succeeds. It
 * also supplies two one-way binding converters that turn a KDCState into the header's status
 * colour and status text. Main gates startup through SingleInstance<App>, runs the message loop,
 * then calls Cleanup once Run returns.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using System.Windows.Data;
using System.Windows.Media;
using Microsoft.Shell;

namespace ValneNex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application, ISingleInstanceApp
    {
        /// <summary>
        /// Key handed to the single-instance check; instances compare against this same value.
        /// </summary>
        private const string Unique = "ELNOTRA_Unique_ValneNex_String";

        /// <summary>
        /// WPF needs an STA thread. When InitializeAsFirstInstance returns false, Main returns at
        /// once and no App is created; Cleanup runs only after Run returns, when the application
        /// shuts down.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // Check this is the first instance of the application
            if (SingleInstance<App>.InitializeAsFirstInstance(Unique))
            {
                // Launch App
                var application = new App();
                application.InitializeComponent();
                application.Run();

                // Cleanup. Allow single instance code to perform cleanup operations
                SingleInstance<App>.Cleanup();
            }
        }
        
        #region ISingleInstanceApp Members
        /// <summary>
        /// Arguments from a later launch are ignored; the method only reports true.
        /// </summary>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            // Handle command line args of second instance
            return true;
        }
        #endregion
    }


    /// <summary>
    /// Color converter for header view images.
    /// </summary>
    public class KDCStatusForegroundConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing assumes value is a KDCState, so null or any other type throws. States not
            // listed here, such as CONNECTING or CONNECTION_LOST, fall through to gray.
            if ((KDCState)value == KDCState.CONNECTED)
                return Brushes.Green;
            if ((KDCState)value == KDCState.SYNCHRONIZING)
                return Brushes.Orange;
            if ((KDCState)value == KDCState.MEMORY_ERASING)
                return Brushes.DarkBlue;

            return Brushes.Gray;
        }

        /// <summary>
        /// Binding is one-way; nothing converts back.
        /// </summary>
        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }


    /// <summary>
    /// Text converter for header view status.
    /// </summary>
    public class KDCStatusContentConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            if (((KDCState)value == KDCState.CONNECTED))
                return "Connected";
            if (((KDCState)value == KDCState.SYNCHRONIZING))
                return "Synchronizing";
            if (((KDCState)value == KDCState.CONNECTING))
                return "Connecting";
            // CONNECTION_LOST and CONNECTION_LOST_AUTO share one label.
            if (((KDCState)value == KDCState.CONNECTION_LOST || (KDCState)value == KDCState.CONNECTION_LOST_AUTO))
                return "Connection Lost";
            if (((KDCState)value == KDCState.MEMORY_ERASING))
                return "Erasing";

            // Any other state, including values not named above, shows as Disconnected.
            return "Disconnected";
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
