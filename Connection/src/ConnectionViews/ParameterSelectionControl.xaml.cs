/*
 * Backs a control for choosing serial connection parameters: five SelectionModel dependency
 * properties (serial port, baud rate, parity, stop bits, master type) that XAML can bind to, and
 * localized captions for the matching text elements and the RTS toggle. The captions are written
 * only when Initialize is called. Initialize resolves an IResourceProvider from the Container
 * property, stores it, and then runs ApplyLabels. Container must therefore be assigned before
 * Initialize.
 */
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ProLink.Core;
using Unity;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;

namespace Connection.ConnectionViews
{
    /// <summary>
    /// Interaction logic for ParameterSelectionControl.xaml
    /// </summary>
    public partial class ParameterSelectionControl : UserControl 
    {

        #region Properties

        /// <summary>
        /// Assigned from outside after construction; Initialize resolves the string provider from
        /// it, so a null Container makes Initialize throw.
        /// </summary>
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// Registered without a default value, so SerialPort reads null until a value is set or
        /// bound; the other four properties follow the same pattern.
        /// </summary>
        public static readonly DependencyProperty SerialPortProperty =
       DependencyProperty.Register("SerialPort", typeof(Connection.ConnectionViews.ConnectionModels.SelectionModel), typeof(ParameterSelectionControl), new UIPropertyMetadata());

        public Connection.ConnectionViews.ConnectionModels.SelectionModel SerialPort
        {
            set
            {
                SetValue(SerialPortProperty, value);
            }
            get
            {
                // GetValue returns object, so the stored value is cast back to SelectionModel;
                // only SelectionModel values can be stored, because that type was given at
                // registration.
                return (Connection.ConnectionViews.ConnectionModels.SelectionModel)GetValue(SerialPortProperty);
            }
        }

        public static readonly DependencyProperty BaudRateProperty =
      DependencyProperty.Register("BaudRate", typeof(Connection.ConnectionViews.ConnectionModels.SelectionModel), typeof(ParameterSelectionControl), new UIPropertyMetadata());

        public Connection.ConnectionViews.ConnectionModels.SelectionModel BaudRate
        {
            set
            {
                SetValue(BaudRateProperty, value);
            }
            get
            {
                return (Connection.ConnectionViews.ConnectionModels.SelectionModel)GetValue(BaudRateProperty);
            }
        }

        public static readonly DependencyProperty ParityProperty =
      DependencyProperty.Register("Parity", typeof(Connection.ConnectionViews.ConnectionModels.SelectionModel), typeof(ParameterSelectionControl), new UIPropertyMetadata());

        public Connection.ConnectionViews.ConnectionModels.SelectionModel Parity
        {
            set
            {
                SetValue(ParityProperty, value);
            }
            get
            {
                return (Connection.ConnectionViews.ConnectionModels.SelectionModel)GetValue(ParityProperty);
            }
        }

        public static readonly DependencyProperty StopBitsProperty =
      DependencyProperty.Register("StopBits", typeof(Connection.ConnectionViews.ConnectionModels.SelectionModel), typeof(ParameterSelectionControl), new UIPropertyMetadata());

        public Connection.ConnectionViews.ConnectionModels.SelectionModel StopBits
        {
            set
            {
                SetValue(StopBitsProperty, value);
            }
            get
            {
                return (Connection.ConnectionViews.ConnectionModels.SelectionModel)GetValue(StopBitsProperty);
            }
        }

        public static readonly DependencyProperty MasterTypeProperty =
      DependencyProperty.Register("MasterType", typeof(Connection.ConnectionViews.ConnectionModels.SelectionModel), typeof(ParameterSelectionControl), new UIPropertyMetadata());

        public Connection.ConnectionViews.ConnectionModels.SelectionModel MasterType
        {
            set
            {
                SetValue(MasterTypeProperty, value);
            }
            get
            {
                return (Connection.ConnectionViews.ConnectionModels.SelectionModel)GetValue(MasterTypeProperty);
            }
        }

        /// <summary>
        /// Null until Initialize runs; ApplyLabels reads it without a check.
        /// </summary>
        private IResourceProvider _StringProvider;

        #endregion

        #region Constructors

        public ParameterSelectionControl()
        {
            InitializeComponent();
        }

        public ParameterSelectionControl(IUnityContainer unityContainer, IEventAggregator eventAggregator)
        {
            InitializeComponent();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Apply labels from resource dictionary
        /// </summary>
        private void ApplyLabels()
        {
            // Each caption is looked up by a fixed resource key, so the keys must exist in the
            // provider's resources for the captions to show text.
            chkTogglerRTS.Content = _StringProvider.GetString("ToggleRTS");
            txtSerialPort.Text = _StringProvider.GetString("SerialPort");
            txtBaudRate.Text = _StringProvider.GetString("BaudRate");
            txtParity.Text = _StringProvider.GetString("Parity");
            txtStopBits.Text = _StringProvider.GetString("StopBits");
            txtMasterType.Text = _StringProvider.GetString("MasterType");
        }
        /// <summary>
        /// UI elements initialized when viewmodel calls this
        /// </summary>
        internal void Initialize()
        {
            // The provider has to be resolved first, because ApplyLabels on the next line reads
            // it.
            _StringProvider = this.Container.Resolve<IResourceProvider>();
            this.ApplyLabels();
        }

        #endregion
    }
}
