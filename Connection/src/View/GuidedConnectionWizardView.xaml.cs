/*
 * A connection wizard window with two pages, a device selection page and a settings page. When it
 * loads, it reads GuidedConfiguration.xml and builds both pages once. The pages share that
 * configuration, the container, the event aggregator, a GuidedConnectionViewModel and this window
 * as their IGuidedConnection. Back and Next only swap the page and set NextEnabled and BackEnabled
 * on the view model, and the view model also serves as the button panel's data context. A
 * successful connection closes the window.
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

namespace Connection.View
{
    /// <summary>
    /// Interaction logic for GuidedConnnectionWizardMainView.xaml
    /// </summary>
    public partial class GuidedConnnectionWizardMainView : Window, IGuidedConnection
    {
        private IUnityContainer _container;
        private IEventAggregator _eventAggregator;
        private IResourceProvider resourceProvider;
        private DragAndDropPhysicalConnectionView _DeviceSelectionView;
        private CommunicationSettingsAndConnection _CommunicationSettingView;
        private DeviceCommunicationViewModel _DeviceCommunicationViewModel;
        private GuidedConnectionViewModel guidedConnectionWizardViewModel;
        private Configuration configuration;
        private static readonly ILog log = LogManager.GetLogger(typeof(GuidedConnnectionWizardMainView));
       

        public GuidedConnnectionWizardMainView(IUnityContainer container, IEventAggregator eventAggregator)
        {
            InitializeComponent();
            this._container = container;
            this._eventAggregator = eventAggregator;

            // The resource provider is resolved only when a container is given. Otherwise it stays
            // null.
            if (container != null)
            {
                this.resourceProvider = this._container.Resolve<IResourceProvider>();
             }

            try
            {
                Icon = Application.Current.FindResource("ApplicationIcon") as System.Windows.Media.ImageSource;
            }
            catch (Exception ex)
            {
                log.Error("Could not load application icon", ex);
            }

            // Created in the constructor and linked back through MainView, so it exists before
            // Loaded builds the pages that receive it.
            this.guidedConnectionWizardViewModel = new GuidedConnectionViewModel(_container);
            this.guidedConnectionWizardViewModel.MainView = this;

            this.Loaded += new RoutedEventHandler(GuidedConnnectionWizardMainView_Loaded);
        }

        void GuidedConnnectionWizardMainView_Loaded(object sender, RoutedEventArgs e)
        {
            this.configuration = new Configuration();
            // The configuration is loaded before either page is built, because both pages take it
            // as a constructor argument.
            this.configuration.Load(ProLink.Core.Util.ProLinkPath.GetAbsoultePath("Repositories/GuidedConfiguration.xml"));
            
           this._DeviceSelectionView = new DragAndDropPhysicalConnectionView(this.configuration,this._container, this._eventAggregator, this.guidedConnectionWizardViewModel, this);
           this._CommunicationSettingView = new CommunicationSettingsAndConnection(this.configuration, this._container, this._eventAggregator, this.guidedConnectionWizardViewModel, this);
            guidedConnectionContent.Content = this._DeviceSelectionView;
            if (this.guidedConnectionWizardViewModel!=null)
                btnPanel.DataContext = this.guidedConnectionWizardViewModel;
        }
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Both pages are kept alive, so swapping Content keeps what the user entered on each
            // one.
            this.guidedConnectionContent.Content = this._DeviceSelectionView;
            guidedConnectionWizardViewModel.NextEnabled = true;
            guidedConnectionWizardViewModel.BackEnabled = false;
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            this.guidedConnectionContent.Content = this._CommunicationSettingView;
            guidedConnectionWizardViewModel.NextEnabled = false;
            guidedConnectionWizardViewModel.BackEnabled = true;
        }

        public void WindowClose()
        {
            // Dispatcher.Invoke runs Close synchronously on the UI thread, so callers on other
            // threads can use it.
            this.Dispatcher.Invoke(new Action(delegate
            {
                this.Close();
            }));
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.WindowClose();
        }

        public void NotifyConnectionEstablished(bool isSucess)
        {
           

            // Only success closes the window. A failure leaves it open and changes no button
            // state.
            if (isSucess)
                this.WindowClose();
        }
    }
}
