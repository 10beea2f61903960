/*
 * Builds the connection popup: it creates one DeviceConnectionViewModel and shares it, through
 * DataContext, with the parameter selection, connect and polling child controls, after filling the
 * serial port list in name order. Labels come from the IResourceProvider resolved from the Unity
 * container. The close button raises CloseInLinePopupView so the host can dismiss the popup.
 */
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Connection.ConnectionViews.ConnectionModels;
using Microsoft.Practices.Composite.Events;
using Unity;
using ProLink.Core;
using ProLink.Infrastructure;
using ProLink.Controls;


namespace Connection.ConnectionViews
{
    /// <summary>
    /// Interaction logic for MainConnectionView.xaml
    /// </summary>
    public partial class MainConnectionView : UserControl, IInLinePopupView
    {
        #region Variables
        /// <summary>
        /// Created once in the constructor; the same instance is the DataContext of this view and
        /// of all three child controls, so they all read and write one set of connection settings.
        /// </summary>
        public DeviceConnectionViewModel _DeviceConnectionViewModel { get; set; }

        private IUnityContainer _container;

        private IResourceProvider _StringProvider;

        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Registered with only a change callback and no default value, so ConnectionType starts as
        /// null.
        /// </summary>
        public static readonly DependencyProperty ConnectionTypeProperty = DependencyProperty.Register(
            "ConnectionType", typeof(SelectionModel), typeof(MainConnectionView), new UIPropertyMetadata(ConnectionTypePropertyChangedCallback));
        #endregion

        #region Construtors
        public MainConnectionView(IUnityContainer unityContainer, IEventAggregator eventAggregator)
        {
            _container = unityContainer;
            _eventAggregator = eventAggregator;
            InitializeComponent();
            // ApplyLabels needs both this provider and the named text blocks built by
            // InitializeComponent, so it has to run after both.
            _StringProvider = (IResourceProvider)_container.Resolve(typeof(IResourceProvider));
            ApplyLabels();
            _DeviceConnectionViewModel = new DeviceConnectionViewModel(_container);
            parameterSelectionControl.Container = _container;

            SelectionModelCollection Collection = new SelectionModelCollection();
            // OrderBy uses the default string comparison on Text, so COM10 sorts before COM2
            // because '1' comes before '2'; ports with equal Text keep their original order.
            var result = _DeviceConnectionViewModel.PortCollection.OrderBy(a => a.Text).ToList();
            result.ForEach(c=>Collection.Add(c));

            this.parameterSelectionControl.cmbSerialPort.ItemsSource = Collection;
            // After the ports are listed, so that the bound Port is among them when it is selected.
            this.parameterSelectionControl.DataContext = _DeviceConnectionViewModel;
            this.parameterSelectionControl.Initialize();

            // Each child gets its container and data context before its Initialize is called.
            connectionControl.Container = _container;
            connectionControl.DataContext = _DeviceConnectionViewModel;
            connectionControl.Initialize();

            pollingConnectionControl.Container = _container;
            // The polling control also gets the view model directly through Model, as well as
            // through DataContext.
            pollingConnectionControl.Model = _DeviceConnectionViewModel;
            pollingConnectionControl.DataContext = _DeviceConnectionViewModel;
            pollingConnectionControl.Initialize();

            this.DataContext = _DeviceConnectionViewModel;
            this.Loaded += new RoutedEventHandler(MainConnectionView_Loaded);
        }

        void MainConnectionView_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region Functions
        /// <summary>
        /// Fills the five heading text blocks from the string provider by resource key; it runs
        /// once, from the constructor.
        /// </summary>
        private void ApplyLabels()
        {
            txtPhysicalDevice.Text = _StringProvider.GetString("PhysicalDevice");
            txtConnectionParameter.Text = _StringProvider.GetString("Connectionparameters");
            txtConnect.Text = _StringProvider.GetString("Connect");
            txtPollingConnection.Text = _StringProvider.GetString("ConnectViapolling");
            txtProtocol.Text = _StringProvider.GetString("Protocol");
        }
        #endregion

        #region DependencyProperties

        public SelectionModel ConnectionType
        {
            get { return (SelectionModel)GetValue(ConnectionTypeProperty); }
            set { SetValue(ConnectionTypeProperty, value); }
        }

        private static void ConnectionTypePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }
        #endregion

        #region IInLinePopupView Members

        public event CloseInLinePopupViewDelegate CloseInLinePopupView;

        #endregion

        /// <summary>
        /// Raises CloseInLinePopupView for the host; if no handler is attached, the click does
        /// nothing.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (CloseInLinePopupView != null)
                CloseInLinePopupView();
        }
    }
}
