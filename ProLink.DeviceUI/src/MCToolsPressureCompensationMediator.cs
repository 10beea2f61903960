using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Enables the pressure compensation tool button only when the feature is on, and shows
    /// PressureMsg in its place otherwise.
    /// </summary>
    public class MCToolsPressureCompensationMediator : WidgetMediatorBase, IWidgetMediator
    {
        private readonly Logger _Log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="device">device</param>
        /// <param name="widgetDefinition">WidgetDefinition</param>
        /// <seealso cref="WidgetDefinition"/>
        public MCToolsPressureCompensationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        { }

        /// <summary>
        /// Override for AfterReadItems
        /// </summary>
        /// <param name="source">source</param>
        /// <param name="eventArgs">ResultValueItemsEventArgs</param>
        /// <seealso cref="ResultValueItemsEventArgs"/>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            //Enable/Disable based on the Enable Coriolis Pressure Compensation Items.
            EnableDisableControls();
        }

        /// <summary>
        /// Override for DeviceValueChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        /// <seealso cref="DataItemEventArgs"/>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            //Enable/Disable based on the Enable Coriolis Pressure Compensation Items.
            base.DeviceValueChanged(sender, eventArgs);
            EnableDisableControls();
        }

        /// <summary>
        /// Override for AfterSubscribe
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        /// <seealso cref="SubscriptionEvent"/>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            //Enable/Disable based on the Enable Coriolis Pressure Compensation Items.
            base.AfterSubscribe(sender, eventArgs);
            // Refreshed after subscribe, read and device change, so the button state follows the
            // feature flag without a user action.
            EnableDisableControls();
        }

        private void EnableDisableControls()
        {
            //Read the Pressure Effect Factor and check whether pressure compensation is enabled
            ProLink.Core.UI.IProLinkControl proLinkPressureControl = _DeviceWidget.GetControl("MCPressure");
            // Both controls are required; if either is missing the method logs and leaves every
            // control, including ToolsScheduler, unchanged.
            if (proLinkPressureControl == null)
            {
                _Log.Error("MCToolsPressureCompensationMediator :: EnableDisableControls() : Failed to get the control the MCPressure control");
                return;
            }

            ProLink.Core.UI.IProLinkControl proLinkMessageControl = _DeviceWidget.GetControl("PressureMsg");
            if (proLinkMessageControl == null)
            {
                _Log.Error("MCToolsPressureCompensationMediator :: EnableDisableControls() : Failed to get the control the PressureMsg control");
                return;
            }

            // This value is read but not used in the decision below.
            float pressureEffectFactor = Device.ReadValue<float>("SNS_MF_Press_Effect");
                ProLink.Controls.ProLinkButton proLink = proLinkPressureControl as ProLink.Controls.ProLinkButton;
                // The enabled state of the button and the visibility of the message are always
                // opposite.
                if (Device.IsFeatureEnabled("IsPressureCompensationEnabled"))
                {
                    if (proLink != null)
                    {
                        proLink.Enabled = true;
                    }
                    ProLink.Controls.ProLinkStaticTextBlock proLinkPressureMsgControl = proLinkMessageControl as ProLink.Controls.ProLinkStaticTextBlock ;
                    if (proLinkPressureMsgControl != null)
                    {
                        proLinkPressureMsgControl.Visible = false;
                    }
                    
                }
                else
                {
                    if (proLink != null)
                    {
                        proLink.Enabled = false;
                    }

                    ProLink.Controls.ProLinkStaticTextBlock proLinkPressureMsgControl = proLinkMessageControl as ProLink.Controls.ProLinkStaticTextBlock;
                    if (proLinkPressureMsgControl != null)
                    {
                        proLinkPressureMsgControl.Visible = true;
                    }

                }
                /*[FRP] when the device has FRP support then enable the FRP button in tools (or) disable it*/
                if ((_DeviceWidget.Device.IsFRPDevice == true) && (_DeviceWidget.Device.Identity.DeviceTypeCode != 75))
                {
                    IProLinkControl proLinkFRP = _DeviceWidget.GetControl("ToolsScheduler");
                    if (proLinkFRP != null)
                    {
                        if (proLinkFRP as ProLinkButton != null)
                        {
                             (proLinkFRP as ProLinkButton).Enabled = _DeviceWidget.Device.IsFeatureEnabled("IsFRPSuccess");
                        }
                    }
                }
        }
    }
}
