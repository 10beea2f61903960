using System.Windows;
using System.Windows.Controls;

namespace ProLink.Shell
{
    /// <summary>
    /// The main window: connected devices open as tabs of the "DeviceRegion" tab control.
    /// </summary>
    public partial class Shell : Window
    {
        public Shell()
        {
            InitializeComponent();
        }

        public TabControl DeviceTabs
        {
            get { return DeviceRegion; }
        }
    }
}
