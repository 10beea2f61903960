/*
 * A dialog for the chart's y-axis limits, centred on the primary screen when it is built. Each
 * range box stores its text when it gets focus, turns yellow while its text differs from that
 * snapshot, and turns white again when it matches. The apply button raises DataChanged for
 * subscribers. The dialog closes on Cancel or when the owning chart widget raises WidgetClosed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ProLink.Controls.VortexVisualFilter
{
    /// <summary>
    /// Interaction logic for VortexAmplitudeAxis.xaml
    /// </summary>
    public partial class VortexAmplitudeAxis : Window
    {
        public VortexVisualFilterChartWidget VortexWindow { get; set; }

        public delegate void DataChangedEventHandler(object sender, EventArgs e);
        public bool changesApplied;
        public event DataChangedEventHandler DataChanged;
        private string yAxisMinRangeTxt,yAxisMaxRangeTxt;

        public VortexAmplitudeAxis(VortexVisualFilterChartWidget vortex)
        {
            this.InitializeComponent();

            var screenHeight = SystemParameters.FullPrimaryScreenHeight;
            var screenWidth = SystemParameters.FullPrimaryScreenWidth;
            // Centring uses the size set in XAML. For example, a window 300 high on a screen 1000
            // high gets Top 350.
            this.Top = (screenHeight - this.Height) / 2;
            this.Left = (screenWidth - this.Width) / 2;

            VortexWindow = vortex;
            // This subscription closes the dialog when the chart widget closes.
            VortexWindow.WidgetClosed += VortexWindow_WidgetClosed;
        }

        void VortexWindow_WidgetClosed(object source, EventArgs ev)
        {
            Close();
        }

        private void YaxisRange_Click(object sender, RoutedEventArgs e)
        {
            // DataChanged only notifies subscribers; the dialog stays open and reads or applies no
            // values itself.
            if (DataChanged != null)
            {
                DataChanged(this, new EventArgs());
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();            
        }

        private void yAxisMaxRange_GotFocus(object sender, RoutedEventArgs e)
        {
            // The text at focus time is the baseline that TextChanged compares against, so typing
            // the original text back returns the box to white.
            yAxisMaxRangeTxt = yAxisMaxRange.Text;
            yAxisMaxRange.TextChanged += new TextChangedEventHandler(yAxisMaxRange_TextChanged);
        }

        private void yAxisMaxRange_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (yAxisMaxRangeTxt != yAxisMaxRange.Text)
            {
                yAxisMaxRange.Background = new SolidColorBrush(Colors.Yellow);
            }
            else
            {
                yAxisMaxRange.Background = new SolidColorBrush(Colors.White);
            }
        }
        private void yAxisMinRange_GotFocus(object sender, RoutedEventArgs e)
        {
            yAxisMinRangeTxt = yAxisMinRange.Text;
            yAxisMinRange.TextChanged += new TextChangedEventHandler(yAxisMinRange_TextChanged);
        }

        private void yAxisMinRange_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (yAxisMinRangeTxt != yAxisMinRange.Text)
            {
                yAxisMinRange.Background = new SolidColorBrush(Colors.Yellow);
            }
            else
            {
                yAxisMinRange.Background = new SolidColorBrush(Colors.White);
            }
        }      
    }
}
