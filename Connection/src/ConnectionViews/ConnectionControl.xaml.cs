/*
 * A user control that turns its Connect and Cancel clicks into calls on the
 * DeviceConnectionViewModel taken from its DataContext, and fills its labels with localized text.
 * Callers must set Container and then call Initialize, which resolves the resource provider and
 * applies the labels. Until that happens the labels keep their XAML text. The address box accepts
 * digits only.
 */
using System.Windows.Controls;
using ProLink.Core;
using Connection.ConnectionViews.ConnectionModels;
using System.Windows;
using System;
using System.Linq;
using Unity;
using System.Windows.Input;
using Connection.ConnectionViews.ConnectionModels;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace Connection.ConnectionViews
{
    /// <summary>
    /// Interaction logic for ConnectionControl.xaml
    /// </summary>
    public partial class ConnectionControl : UserControl
    {
        /// <summary>
        /// Null until Initialize resolves it from Container, so ApplyLabels must not run before
        /// Initialize.
        /// </summary>
        private IResourceProvider _StringProvider = null;
        /// <summary>
        /// Must be assigned before Initialize is called, because Initialize resolves the resource
        /// provider from it.
        /// </summary>
        public IUnityContainer Container { get; set; }
        private DeviceConnectionViewModel _DeviceConnectionViewModel;

        public ConnectionControl()
        {
            InitializeComponent();
            DataContextChanged += new DependencyPropertyChangedEventHandler(ConnectionControl_DataContextChanged);
        }

        /// <summary>
        /// Caches the new DataContext so that the click handlers can reach the view model without
        /// casting each time.
        /// </summary>
        void ConnectionControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The as-cast sets the field to null when the new DataContext is of any other type, or
            // is cleared.
            _DeviceConnectionViewModel = e.NewValue as DeviceConnectionViewModel;
        }

        public ConnectionControl(IUnityContainer unityContainer, IEventAggregator eventAggregator)
        {
            this.InitializeComponent();
            DataContextChanged += new DependencyPropertyChangedEventHandler(ConnectionControl_DataContextChanged);
        }

        /// <summary>
        /// Each control's text is fetched by a fixed resource key, so a change of key here must
        /// match the resource provider's entries.
        /// </summary>
        private void ApplyLabels()
        {
            this.rbAddress.Content = this._StringProvider.GetString("Address");
            this.rbTag.Content = this._StringProvider.GetString("Tag");
            this.txtTimeRemaining.Text = this._StringProvider.GetString("TimeRemaining");
            this.txtIPAddress.Text = this._StringProvider.GetString("IPAddress");
            this.txtIPPort.Text = this._StringProvider.GetString("IPPort");
            this.txtModbusAddress.Text = this._StringProvider.GetString("ModbusAddress");
            this.btnConnect.Content = this._StringProvider.GetString("Connect");
            this.btnCancel.Content = this._StringProvider.GetString("Cancel");
        }

        /// <summary>
        /// The order matters: the provider is resolved first because ApplyLabels reads it on every
        /// line.
        /// </summary>
        internal void Initialize()
        {
            this._StringProvider = this.Container.Resolve<IResourceProvider>();
            ApplyLabels();
        }

        /// <summary>
        /// Blocks any non-digit keystroke in the address box.
        /// </summary>
        private void tbAddress_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // All checks every character of the composed text, so pasted or multi-character input
            // is rejected as a whole if any character is not a digit. An empty composition passes,
            // because All returns true on an empty sequence.
            if (!e.Text.All(char.IsDigit))
            {
                e.Handled = true;
            }
        }

        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            // Uses the view model cached by the DataContextChanged handler.
            this._DeviceConnectionViewModel.PhysicalConnectDevice();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this._DeviceConnectionViewModel.StopConnection();
        }
    }
}
