/*
 * A two-page connection wizard window. When it loads, it creates one DeviceCommunicationViewModel
 * and a device-selection page that share it. Next builds a new communication-settings page on each
 * visit, while Back returns to the kept device page. Next becomes enabled only through
 * NotifyConnectionEstablished. The window passes itself to the view model and to both pages as
 * their IGuidedConnection.
 */
using System;
using System.Windows;
using log4net;
using Microsoft.Practices.Composite.Events;
using Unity;
using ProLink.Core;
using Microsoft.Practices.Composite.Presentation.Commands;
using Connection;
using ProLink.Core.Configuration;
using System.Collections.Generic;

namespace Connection.View
{
    /// <summary>
    /// Interaction logic for GuidedConnectionView.xaml
    /// </summary>
    public partial class GuidedConnectionView : Window, IGuidedConnection
    {
        private PhysicalConnectionView _DeviceSelectionView;
        private CommunicationSettings _CommunicationSettingView;
        private DeviceCommunicationViewModel _DeviceCommunicationViewModel;

        private IUnityContainer _container;
        private IEventAggregator _eventAggregator;
        private IResourceProvider resourceProvider;
        public Dictionary<PhysicalConnectionInfo, string> phyConInfo;

        public GuidedConnectionView(IUnityContainer container, IEventAggregator eventAggregator)
        {
            this.InitializeComponent();
            try
            {
                // A missing icon resource is ignored, so the window still opens, just without the
                // icon.
                Icon = Application.Current.FindResource("ApplicationIcon") as System.Windows.Media.ImageSource;
            }
            catch (Exception)
            { }

            this._container = container;
            this._eventAggregator = eventAggregator;

            this.resourceProvider = this._container.Resolve<IResourceProvider>();
            this.resourceProvider.LanguageChanged += new LanguageChangedDelegate(OnCultureChanged);

            this.Loaded += new RoutedEventHandler(GuidedConnectionView_Loaded);

            // Both buttons start disabled. Next waits for NotifyConnectionEstablished, and Back
            // waits for the move to the second page.
            btnBack.IsEnabled = false;
            btnNext.IsEnabled = false;
        }

        void GuidedConnectionView_Loaded(object sender, RoutedEventArgs e)
        {
            // The view model is created here and handed to both pages, so the state of the device
            // step carries into the settings step.
            this._DeviceCommunicationViewModel = new DeviceCommunicationViewModel(this._container, this._eventAggregator, this);
            this._DeviceSelectionView = new PhysicalConnectionView(this._container, this._eventAggregator, this._DeviceCommunicationViewModel, this);
            guidedConnectionContent.Content = this._DeviceSelectionView;
        }

        public void OnCultureChanged(string culture)
        {
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            btnBack.IsEnabled = true;
            btnNext.IsEnabled = false;
            // A new settings page is built on every Next click, so nothing entered there survives
            // a Back and Next round trip. The device page, by contrast, is reused.
            this._CommunicationSettingView = new CommunicationSettings(_container, _eventAggregator, this._DeviceCommunicationViewModel, this);
            guidedConnectionContent.Content = this._CommunicationSettingView;
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            btnBack.IsEnabled = false;
            btnNext.IsEnabled = true;
            // Next is re-enabled here without asking again about the connection, because a
            // successful connection was needed to leave this page.
            guidedConnectionContent.Content = this._DeviceSelectionView;
        }

        /// <summary>
        /// Also disables Next when isSucess is false.
        /// </summary>
        public void NotifyConnectionEstablished(bool isSucess)
        {
            this.btnNext.IsEnabled = isSucess;
        }


        public void WindowClose()
        {
            // Dispatcher.Invoke runs Close synchronously on the window's UI thread, so the method
            // can be called from other threads.
            this.Dispatcher.Invoke(new Action(delegate
            {
                this.Close();
            }));
        }

        private void btnCancelOp_Click(object sender, RoutedEventArgs e)
        {
            this.WindowClose();
        }
    }
}
