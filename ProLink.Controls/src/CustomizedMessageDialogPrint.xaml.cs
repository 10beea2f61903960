/*
 * Shows a print-layout dialog whose only result is the static flag _menupathDisable, taken from
 * the menu-path checkbox. The flag outlives the window because it is shared by every instance.
 */
using NLog;
using ProLink.Infrastructure;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace ProLink.Controls
{
    public partial class CustomizedMessageDialogPrint : Window
    {
        public static bool _menupathDisable = false;

        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        public CustomizedMessageDialogPrint()
        {
            InitializeComponent();
            Title = "Print Layout";
            this.Loaded += PrintOption_Loaded;
            // Every close, including one started by OK, runs this handler and resets the flag to
            // false.
            Closing += btnCancel_Click;
        }

        void PrintOption_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Icon = Application.Current.FindResource("ApplicationIcon") as ImageSource;
            }
            catch (System.Exception ex)
            {
                log.Error("Exception occured while loading resource", ex);
            }
        }

        void menuPath_Check(object sender, RoutedEventArgs e)
        {
            _menupathDisable = true;
        }

        void menuPath_UnCheck(object sender, RoutedEventArgs e)
        {
            _menupathDisable = false;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
            // The flag is written after Close so that the checkbox state replaces the reset done
            // by the Closing handler; in the opposite order OK would always leave it false.
            if (withMenuPathCheckbox.IsChecked == true)
            {
                _menupathDisable = true;
            }
            else
            {
                _menupathDisable = false;
            }
        }

        private void btnCancel_Click(object sender, CancelEventArgs e)
        {
            _menupathDisable = false;
        }

    }
}
