/*
 * A dialog centred on the primary screen with one action button and a Cancel button. The action
 * button raises DataChanged for subscribers. The dialog closes on Cancel or when the owning chart
 * widget raises WidgetClosed.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ProLink.Controls.VortexVisualFilter
{
    /// <summary>
    /// Interaction logic for VortexOptimizeSignalProcessing.xaml
    /// </summary>
    public partial class VortexOptimizeSignalProcessing : Window
    {
        public VortexVisualFilterChartWidget VortexWindow { get; set; }

        public delegate void DataChangedEventHandler(object sender, EventArgs e);
        public bool changesApplied;
        public event DataChangedEventHandler DataChanged;
      
        public VortexOptimizeSignalProcessing(VortexVisualFilterChartWidget vortex)
        {
            this.InitializeComponent();

            var screenHeight = SystemParameters.FullPrimaryScreenHeight;
            var screenWidth = SystemParameters.FullPrimaryScreenWidth;
            this.Top = (screenHeight - this.Height) / 2;
            // Uses the size set in XAML. For example, width 400 on a screen 1920 wide gives Left
            // 760.
            this.Left = (screenWidth - this.Width) / 2;

            VortexWindow = vortex;
            VortexWindow.WidgetClosed += VortexWindow_WidgetClosed;
        }

        void VortexWindow_WidgetClosed(object source, EventArgs ev)
        {
            Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // With no subscribers the click does nothing, and the window stays open either way.
            if (DataChanged != null)
            {
                DataChanged(this, new EventArgs());
            }          
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();            
        }            
    }
}
