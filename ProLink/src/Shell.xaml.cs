using System;
using System.Windows;
using System.Windows.Controls;
using ProLink.Core;
using ProLink.Infrastructure;

namespace ProLink.Shell
{
    /// <summary>
    /// The main window: the connection screens open inline above the "DeviceRegion" tab control, where
    /// connected devices open as tabs.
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

        /// <summary>Each button opens its connection screen; set by the bootstrapper.</summary>
        public Func<UIElement> ConnectView { get; set; }
        public Func<UIElement> SimulationView { get; set; }
        public Func<UIElement> OfflineView { get; set; }
        public Func<Window> GuidedConnectView { get; set; }

        public void ApplyLabels(IResourceProvider resourceProvider)
        {
            btnConnect.Content = resourceProvider.GetString("Connect");
            btnGuidedConnect.Content = resourceProvider.GetString("GuidedConnection");
            btnSimulation.Content = resourceProvider.GetString("SimulateDevice");
            btnOffline.Content = resourceProvider.GetString("ConnectOfflineDevice");
        }

        /// <summary>
        /// Shows an inline popup view above the device tabs; its close button takes it away.
        /// </summary>
        public void ShowInLine(UIElement view)
        {
            var popup = view as IInLinePopupView;
            if (popup != null)
            {
                popup.CloseInLinePopupView += () => ConnectionHost.Content = null;
            }
            ConnectionHost.Content = view;
        }

        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            ShowInLine(ConnectView());
        }

        private void btnSimulation_Click(object sender, RoutedEventArgs e)
        {
            ShowInLine(SimulationView());
        }

        private void btnOffline_Click(object sender, RoutedEventArgs e)
        {
            ShowInLine(OfflineView());
        }

        private void btnGuidedConnect_Click(object sender, RoutedEventArgs e)
        {
            Window wizard = GuidedConnectView();
            wizard.Owner = this;
            wizard.ShowDialog();
        }
    }
}
