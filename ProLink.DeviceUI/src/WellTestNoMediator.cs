/*
 * Enables the WellTestIndex selector only when the NOCState read at subscription is neither 2 nor
 * 3. InitializeSubscription sets DontSubscribe to false so the check runs.
 */
namespace ProLink.DeviceUI 
{

    using ProLink.Core.Client;
    using ProLink.Core;
    using System;
    using ProLink.Core.UI;

    public class WellTestNoMediator : WidgetMediatorBase 
    {

        public WellTestNoMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

        }
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            _DeviceWidget.SetValue("DontSubscribe", false);
        }
        /// <summary>
        /// The base AfterSubscribe is called only inside the DontSubscribe check. When that item is
        /// missing or true, neither the base handler nor this logic runs.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            

            DataItem dontSubcribe = _DeviceWidget.GetItem("DontSubscribe");
            if (dontSubcribe != null && !Convert.ToBoolean(dontSubcribe.Value))
            {
                int nocState = -1;

                base.AfterSubscribe(sender, eventArgs);

                if (eventArgs.ItemValueResultCollection != null && eventArgs.ItemValueResultCollection.Contains("NOCState") == true)
                {
                    nocState = Convert.ToInt32(eventArgs.ItemValueResultCollection["NOCState"].Value);
                }

                // Example: NOCState 2 disables the selector. An absent state stays at -1, which
                // enables it.
                if (nocState == 3 || nocState == 2)
                {
                    _DeviceWidget.DisableItem("WellTestIndex");
                }
                else
                {
                    _DeviceWidget.EnableItem("WellTestIndex");
                } 

            }
        }

    }
}
