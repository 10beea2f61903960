/*
 * Edits and shows one IP-style address value for a device data item, along with its localized
 * label, status icon and enabled state. Initialize applies the IPAddressControlDefinition: label,
 * enabled state, width and margin. It then sets the control as its own DataContext. Typed text is
 * pushed to the DataItem as a user value on every text change and key release. The public setters
 * can be called from any thread. Each checks Dispatcher.CheckAccess and, when called off the UI
 * thread, re-invokes itself synchronously on the dispatcher through a matching delegate. The value
 * comes either from a single device string item or, in the simulator path, from four octet items
 * joined with dots.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace ProLink.Controls
{
    public partial class IPAddressControl : IDisposable
    {
        public ClientNDDADevice device { get; set; }

        public ClientNDDADevice retDevice()
        {
            return Context.Device;
        }
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// These delegates exist only to pass the setters below to Dispatcher.Invoke with their
        /// argument.
        /// </summary>
        private delegate void SetStatusVisibilityDelegate(Visibility visibility);
        public delegate void DisableIpAddressDelegate(bool state);
        public delegate void SetIPAddressControlValueDelegate(string ItemName);
        public delegate void SetNetworkIPAddressControlValueDelegate(string ItemName);

        public IPAddressControl()
            : base()
        {
            this.InitializeComponent();
            this.MouseEnter += new MouseEventHandler(this.ProLinkIPAddress_MouseEnter);
        }

        /// <summary>
        /// Help and label are shown only when both Description and Label are non-empty. Events
        /// raised for child elements are ignored.
        /// </summary>
        private void ProLinkIPAddress_MouseEnter(object sender, MouseEventArgs e)
        {
            if (this.Definition == null) return;

            if (sender == this)
            {
                if (!string.IsNullOrEmpty(this.Definition.Description) &&
                         !string.IsNullOrEmpty(this.Definition.Label))
                {
                    this.DeviceWidget.ShowControlHelp(this.DeviceWidget.ResourceProvider.GetString(this.Definition.Description));
                    this.DeviceWidget.ShowControlLabel(this.DeviceWidget.ResourceProvider.GetString(this.Definition.Label));
                }
            }
        }

        /// <summary>
        /// The user value is set only after the data item has a device value, so text typed before
        /// the first read is not recorded.
        /// </summary>
        private void OnTextChanged(object sender, EventArgs e)
        {
            if (this.DataItem != null && this.DataItem.DeviceValue != null)
            {
                this.DataItem.SetUserValue(this.IPAddress.Text);
            }
        }

        public void SetStatusVisibility(Visibility visibility)
        {
            if (Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
            {
                this.StatusIcon.Visibility = visibility;
                // The field turns yellow while DataItem.IsHot is true and is white otherwise. This
                // assumes DataItem is not null.
                this.IPAddress.Background = this.DataItem.IsHot ? Brushes.Yellow : Brushes.White;
            }
            else
            {
                // Invoke blocks the calling thread until the UI thread has run the update.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new SetStatusVisibilityDelegate(SetStatusVisibility), visibility);
            }
        }

        private void IPAddress_KeyUp(object sender, KeyEventArgs e)
        {
            if (this.DataItem != null && this.DataItem.DeviceValue != null)
            {
                this.DataItem.SetUserValue(this.IPAddress.Text);
            }
        }

        public override void Initialize()
        {
            base.Initialize();

            IPAddressControlDefinition definition = this.Definition as IPAddressControlDefinition;
            if (definition != null)
            {
                Label.Text = this.DeviceWidget.ResourceProvider.GetString(definition.Label);
                DisableIpAddress(definition.Enabled);

                if (!string.IsNullOrEmpty(definition.Background))
                {
                    var converter = new BrushConverter();
                    converter.ConvertFrom(definition.Background);
                }

                // A width of -1 leaves the width from the markup unchanged.
                if (definition.Width != -1)
                {
                    IPAddress.Width = definition.Width;
                }
                if (!string.IsNullOrEmpty(definition.Margin))
                {
                    // Uses the same four-part comma format as the margin in the hyperlink control.
                    // Here it is applied only when Margin is non-empty.
                    string[] labelMargin = definition.Margin.Split(',');
                    this.Margin = new Thickness(Convert.ToDouble(labelMargin[0]), Convert.ToDouble(labelMargin[1]), Convert.ToDouble(labelMargin[2]), Convert.ToDouble(labelMargin[3]));
                }
            }
            this.DataContext = this;
        }


        public void DisableIpAddress(bool value)
        {
            try
            {
                if (Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
                {
                    this.IPAddress.IsEnabled = value;
                    // A disabled field gets a light grey background and an enabled one gets white,
                    // so the state is visible even where the style shows no difference.
                    if (!value)
                    {
                        this.IPAddress.Background = new BrushConverter().ConvertFromString("#D3D3D3") as SolidColorBrush;
                    }
                    else
                    {
                        this.IPAddress.Background = new BrushConverter().ConvertFromString("#FFFFFF") as SolidColorBrush;
                    }
                }
                else
                {
                    // ContextIdle means the call waits until the dispatcher has handled
                    // higher-priority work, such as rendering and input. Exceptions from either
                    // path are logged, not rethrown.
                    this.Dispatcher.Invoke(DispatcherPriority.ContextIdle, new DisableIpAddressDelegate(DisableIpAddress), value);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message + "occurred in" + this.Name + " while enabling/disabling the control");
            }
        }

        public void SetIPAddressControlValue(string ItemName)
        {
            try
            {
                if (Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
                {
                    // The device value is read as a string and shown unchanged. A failed read is
                    // caught below and logged, and the text is left as it was.
                    IPAddress.Text = Context.Device.ReadValue<string>(ItemName).ToString();
                }
                else
                {
                    this.Dispatcher.Invoke(DispatcherPriority.ContextIdle, new SetIPAddressControlValueDelegate(SetIPAddressControlValue), ItemName);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message + "occurred in" + this.Name + " while setting value to the IPAddress control");
            }
        }
        /// <summary>
        /// Fills the field by combining four octet items read directly from the device widget's
        /// device. Failures are logged in the same way as in SetIPAddressControlValue.
        /// </summary>
        public void SetNetworkIPAddressControlValueSimulator(string ItemName)
        {
            try
            {
                if (Dispatcher.CheckAccess()) // CheckAccess returns true if you're on the dispatcher thread
                {
                    IPAddress.Text = SetIPAddress(ItemName);
                }
                else
                {
                    this.Dispatcher.Invoke(DispatcherPriority.ContextIdle, new SetNetworkIPAddressControlValueDelegate(SetNetworkIPAddressControlValueSimulator), ItemName);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message + "occurred in" + this.Name + " while setting value to the IPAddress control");
            }
        }

        private string SetIPAddress(string itemName) {

            ItemCollection items = new ItemCollection();
            ItemValueResultCollection itemValues = null;
            DiagnosticInfoCollection diagnosticInfo = null;
            string setValue = string.Empty;
            switch (itemName)
            {
                case "IPAddress":
                    items.Add(new Item("IPAddressOctet1"));
                    items.Add(new Item("IPAddressOctet2"));
                    items.Add(new Item("IPAddressOctet3"));
                    items.Add(new Item("IPAddressOctet4"));
                    break;
                case "SubnetMask":
                    items.Add(new Item("SubnetMaskOctet1"));
                    items.Add(new Item("SubnetMaskOctet2"));
                    items.Add(new Item("SubnetMaskOctet3"));
                    items.Add(new Item("SubnetMaskOctet4"));
                    break;
                case "DefaultGateWay":
                    items.Add(new Item("DefaultGateWayOctet1"));
                    items.Add(new Item("DefaultGateWayOctet2"));
                    items.Add(new Item("DefaultGateWayOctet3"));
                    items.Add(new Item("DefaultGateWayOctet4"));
                    break;
                case "IPAddressPortB":
                    items.Add(new Item("IPAddressPortBOctet1"));
                    items.Add(new Item("IPAddressPortBOctet2"));
                    items.Add(new Item("IPAddressPortBOctet3"));
                    items.Add(new Item("IPAddressPortBOctet4"));
                    break;
                case "SubnetMaskPortB":
                    items.Add(new Item("SubnetMaskPortBOctet1"));
                    items.Add(new Item("SubnetMaskPortBOctet2"));
                    items.Add(new Item("SubnetMaskPortBOctet3"));
                    items.Add(new Item("SubnetMaskPortBOctet4"));
                    break;
                case "DefaultGateWayPortB":
                    items.Add(new Item("DefaultGateWayPortBOctet1"));
                    items.Add(new Item("DefaultGateWayPortBOctet2"));
                    items.Add(new Item("DefaultGateWayPortBOctet3"));
                    items.Add(new Item("DefaultGateWayPortBOctet4"));
                    break;
            }


            // The diagnostic info is returned by the call but not examined here.
            this.DeviceWidget.Device.Read(new OperationContext(), items, out itemValues, out diagnosticInfo);
            setValue = itemValues[0].Value?.ToString()+"."+ itemValues[1].Value?.ToString() + "."+ itemValues[2].Value?.ToString() + "."+ itemValues[3].Value?.ToString() + "";
            return setValue;
        }
        public override void SetStatus(IOStatus status)
        {
            base.SetStatus(status);

            // The status is applied to both the base control and the status icon. The background
            // colour is refreshed in the same yellow or white way as in SetStatusVisibility.
            this.IPAddress.Background = this.DataItem.IsHot ? Brushes.Yellow : Brushes.White;

            this.StatusIcon.SetStatus(status);
        }
    }
}
