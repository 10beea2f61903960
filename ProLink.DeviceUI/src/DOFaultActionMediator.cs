/*
 * Configures the discrete-output fault-action page. After every read it re-reads the channel B and
 * C type assignments from the device and shows each discrete output group only when its assignment
 * equals 4. When the user changes the LMV fault action, the timeout field is enabled for any
 * non-zero choice and disabled for zero.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    public class DOFaultActionMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
         public DOFaultActionMediator( string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition )
            : base( name, dataConfiguration,widgetDefinition)
        {
        }

        private void EnableDisableControls(int value, string controlName)
        {
            // Non-zero enables; for example, 0 disables the named items and 2 enables them.
            bool isEnabled = (value != 0) ? true : false;
            _DeviceWidget.EnableOrDisableItems(isEnabled, controlName);
        }

        public override void AfterReadItems( object source, ResultValueItemsEventArgs eventArgs )
        {
            base.AfterReadItems( source, eventArgs );

            Customize();
        }

        private void Customize()
        {
            int deviceType = Device.Identity.DeviceTypeCode;
            bool show = (Device.ReadValue<int>("OutputChannelBTypeAssignment") == 4) ? true : false;
            
            _DeviceWidget.ShowOrHideGroups(show, "DiscreteOutput1");

            show = (Device.ReadValue<int>("OutputChannelCTypeAssignment") == 4) ? true : false;
            _DeviceWidget.ShowOrHideGroups(show, "DiscreteOutput2");
        }

        public override void UserValueChanged( object sender, DataItemEventArgs eventArgs )
        {
            base.UserValueChanged( sender, eventArgs );

            if (eventArgs.Item.Name == "LMVFaultAction")
            {
                EnableDisableControls(Convert.ToInt32(eventArgs.Item.Value), "LastMeasuredValueFaultTimeout");
            }
        }
    }

} // end namespace
