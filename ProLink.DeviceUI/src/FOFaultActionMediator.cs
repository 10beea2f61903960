/*
 * Enables the frequency-output fault setting only while the fault code is 0. It checks first
 * against the values returned by each read, then again whenever the user changes the code. This is
 * the reverse of the discrete-output rule: here 0 enables and any other value disables.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    public class FOFaultActionMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
         public FOFaultActionMediator( string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition )
            : base( name, dataConfiguration,widgetDefinition)
        {

        }


        private void EnableDisableControls(int value, string controlName)
        {
            bool isEnabled = (value == 0) ? true : false;
            _DeviceWidget.EnableOrDisableItems(isEnabled, controlName);
        }


        public override void AfterReadItems( object source, ResultValueItemsEventArgs eventArgs )
        {
            base.AfterReadItems( source, eventArgs );

            Customize(eventArgs.ItemValueResultCollection);
        }


        private void Customize(ItemValueResultCollection itemValueResultCollection)
        {
            // A null collection, or one without the fault code, leaves the controls as they are;
            // the value is converted only after that check.
            if (itemValueResultCollection != null && itemValueResultCollection.Contains("FrequencyOutputFaultCode"))
            {                
                EnableDisableControls(Convert.ToInt32(itemValueResultCollection["FrequencyOutputFaultCode"].Value), "FrequencyOutputFault");
            }
        }

        public override void UserValueChanged( object sender, DataItemEventArgs eventArgs )
        {
            base.UserValueChanged( sender, eventArgs );

            if (eventArgs.Item.Name == "FrequencyOutputFaultCode")
            {
                EnableDisableControls(Convert.ToInt32(eventArgs.Item.Value), "FrequencyOutputFault");
            }
        }

    }

} // end namespace
