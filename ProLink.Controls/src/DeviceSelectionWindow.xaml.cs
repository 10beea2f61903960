/*
 * Wraps the deviceToSelect control in a window. The container constructor resolves the resource
 * provider for the title, hands the container to the child and subscribes to its close and cancel
 * events. Callers set AlreadySelectedDeviceList and then call Initialize, which passes that list
 * down before the child initializes. On CloseWindow the child's selected list is copied into
 * Devices before closing; CancelWindow closes without touching Devices, so Devices tells the
 * caller which choice was made.
 */
using System;
using System.Windows;
using ProLink.Core;
using Unity;
using ProLink.Core.UI;
using NLog;
using ProLink.Core.Configuration;


namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for DeviceSelectionWindow.xaml
    /// </summary>
    public partial class DeviceSelectionWindow : Window
    {
        /// <summary>
        /// Only builds the XAML content: no container, title, icon or child event handlers are set
        /// here.
        /// </summary>
        public DeviceSelectionWindow() {
            InitializeComponent();
        }

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public DeviceSelectionWindow(IUnityContainer container) {
            InitializeComponent();
            Container = container;
            if (Container != null) {
                ResourceProvider = Container.Resolve<IResourceProvider>();
            }
            Title = ResourceProvider.GetString("SelectionDevices");
            deviceToSelect.Container = container;
           
            deviceToSelect.CloseWindow += deviceToSelect_CloseWindow;
            deviceToSelect.CancelWindow += deviceToSelect_CancelWindow;
            try {
                // FindResource throws when the key is missing; the exception is logged and the
                // window keeps its default icon.
                Icon = Application.Current.FindResource("ApplicationIcon") as System.Windows.Media.ImageSource;
            }
            catch (Exception ex) {
                log.Error("Exception Caputured", ex);
            }
        }

        /// <summary>
        /// AlreadySelectedDeviceList must be assigned first, because it is handed to the child
        /// before the child's own Initialize runs.
        /// </summary>
        public void Initialize() {
            deviceToSelect.AlreadySelectedDeviceList = AlreadySelectedDeviceList;
            deviceToSelect.Initialize();
        }

        // *********************************************************************
        /// <summary>
        /// Get/set device collection
        /// </summary>
        // *********************************************************************
        public DeviceCollection Devices { get; set; }
        private IResourceProvider ResourceProvider;
        public DeviceCollection AlreadySelectedDeviceList;
     

        public IUnityContainer Container { get; set; }

        // *********************************************************************
        // Handler for 'CloseWindow' event from child controls
        // *********************************************************************
        private void deviceToSelect_CloseWindow(object sender, EventArgs args) {
            // Devices is set only on this path, so after a cancel it keeps whatever value it had
            // before.
            Devices = deviceToSelect.SelectedDeviceList;
            Close();
        }

        private void deviceToSelect_CancelWindow(object sender, EventArgs args) {
            Close();
        }
    }
}
