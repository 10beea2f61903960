/*
 * Publishes StartWelltestState when the NOCState read at subscription is 2 or 3, and
 * StopWellTestState otherwise. It also disables the Start control when the multiwell license is on
 * and FluidType is 1 or 3. InitializeSubscription caches the license and sets DontSubscribe to
 * false, which lets AfterSubscribe run Customize.
 */
namespace ProLink.DeviceUI 
{

    using ProLink.Core.Client;
    using ProLink.Core;
    using System;
    using ProLink.Core.UI;



    public class WellTestMediator : WidgetMediatorBase 
    {
        private bool _IsNOCMultiWellLicensed;
        public WellTestMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            DataItem dontSubcribe = _DeviceWidget.GetItem("DontSubscribe");
            if (dontSubcribe != null && !Convert.ToBoolean(dontSubcribe.Value))
            {
                Customize(eventArgs.ItemValueResultCollection);
            }

            // This only disables Start; nothing here re-enables it for other fluid types.
            if (_IsNOCMultiWellLicensed == true)
            {
                EnumDataItem fluidType = _DeviceWidget.GetItem("FluidType") as EnumDataItem;
                
                if(fluidType != null && fluidType.Value != null && (fluidType.Value.ToString() == "1" || fluidType.Value.ToString() == "3"))
                {
                    _DeviceWidget.SetControlState("Start", false);
                }
            }

        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            _DeviceWidget.SetValue("DontSubscribe", false);
            _IsNOCMultiWellLicensed = Device.IsFeatureEnabled("IsNOCMultiWellLicensed");
        }
        public void Customize(ItemValueResultCollection itemValueResultCollection)
        {
            int nocState = -1;

            if (itemValueResultCollection != null && itemValueResultCollection.Contains("NOCState") == true)
            {
                nocState = Convert.ToInt32(itemValueResultCollection["NOCState"].Value);
            }

            // A missing NOCState keeps -1, which publishes the stop state. Example: 2 gives
            // StartWelltestState.
            string statusToPublish = (nocState == 3 || nocState == 2) ? "StartWelltestState" : "StopWellTestState";
            _DeviceWidget.PublishState(statusToPublish);

        }
    }
}
