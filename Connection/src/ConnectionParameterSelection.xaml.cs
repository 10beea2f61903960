/*
 * Lets the user pick serial connection settings (serial port, baud rate, parity, stop bits and
 * master type) and fills its captions with text from a resource provider. Each setting is a
 * SelectionModel dependency property, so bindings read and write it through GetValue and SetValue.
 * Callers must set Container and then call Initialize, which resolves IResourceProvider and, if it
 * is non-null, calls ApplyLabels to write text into one check box and four text blocks.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ProLink.Controls;
using Unity;
using ProLink.Core;
using Connection.ConnectionViews.ConnectionModels;
using Microsoft.Practices.Composite.Events;

namespace Connection
{
    public partial class ConnectionParameterSelection : UserControl
    {
        /// <summary>
        /// Null until Initialize assigns it; ApplyLabels reads it without its own null check.
        /// </summary>
        private ProLink.Core.IResourceProvider _StringProvider;

        /// <summary>
        /// Each selection is held as a dependency property so it can be bound to the view model.
        /// </summary>
        public static readonly DependencyProperty SerialPortProperty = DependencyProperty.Register("SerialPort", typeof(SelectionModel), typeof(ConnectionParameterSelection), new UIPropertyMetadata());

        /// <summary>
        /// Registered like SerialPortProperty, with no default value or change callback, so the
        /// getter returns null until a value is set or bound.
        /// </summary>
        public static readonly DependencyProperty BaudRateProperty = DependencyProperty.Register("BaudRate", typeof(SelectionModel), typeof(ConnectionParameterSelection), new UIPropertyMetadata());

        public static readonly DependencyProperty ParityProperty = DependencyProperty.Register("Parity", typeof(SelectionModel), typeof(ConnectionParameterSelection), new UIPropertyMetadata());

        public static readonly DependencyProperty StopBitsProperty = DependencyProperty.Register("StopBits", typeof(SelectionModel), typeof(ConnectionParameterSelection), new UIPropertyMetadata());

        public static readonly DependencyProperty MasterTypeProperty = DependencyProperty.Register("MasterType", typeof(SelectionModel), typeof(ConnectionParameterSelection), new UIPropertyMetadata());

        public ConnectionParameterSelection()
        {
            // Container stays null here and must be assigned before Initialize runs.
            InitializeComponent();
        }

        /// <summary>
        /// Must be set before Initialize, which resolves the string provider from it.
        /// </summary>
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// Both arguments are ignored; Container still has to be set separately.
        /// </summary>
        public ConnectionParameterSelection(IUnityContainer unityContainer, IEventAggregator eventAggregator)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Needs _StringProvider to be non-null, so it runs only after Initialize has resolved it.
        /// </summary>
        private void ApplyLabels()
        {
            // The RTS check box takes its caption through Content, while the four settings below
            // use text blocks; the serial port gets no caption in this method.
            chkTogglerRTS.Content = _StringProvider.GetString("ToggleRTS");
            txtBaudRate.Text = _StringProvider.GetString("BaudRate");
            txtParity.Text = _StringProvider.GetString("Parity");
            txtStopBits.Text = _StringProvider.GetString("StopBits");
            txtMasterType.Text = _StringProvider.GetString("MasterType");
        }

        public SelectionModel SerialPort
        {
            // The cast yields null when nothing has been set or bound.
            get { return (SelectionModel)GetValue(SerialPortProperty); }
            set { SetValue(SerialPortProperty, value); }
        }

        public SelectionModel BaudRate
        {
            get { return (SelectionModel)GetValue(BaudRateProperty); }
            set { SetValue(BaudRateProperty, value); }
        }

        public SelectionModel Parity
        {
            get { return (SelectionModel)GetValue(ParityProperty); }
            set { SetValue(ParityProperty, value); }
        }

        public SelectionModel StopBits
        {
            get { return (SelectionModel)GetValue(StopBitsProperty); }
            set { SetValue(StopBitsProperty, value); }
        }

        public SelectionModel MasterType
        {
            get { return (SelectionModel)GetValue(MasterTypeProperty); }
            set { SetValue(MasterTypeProperty, value); }
        }

        /// <summary>
        /// Labels stay empty when no IResourceProvider resolves to non-null.
        /// </summary>
        internal void Initialize()
        {
            // Resolved again on every call, so calling Initialize again reapplies labels from
            // whatever the container now returns.
            _StringProvider = Container.Resolve<IResourceProvider>();

            if (_StringProvider != null)
            {

                ApplyLabels();
            }
        }

        /// <summary>
        /// Does nothing on load, so labels are applied only through Initialize.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {        
      
        }
    }
}
