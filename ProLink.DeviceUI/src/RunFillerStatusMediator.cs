/*
 * Toggles filler status indicators from twelve boolean device items covering fill progress, purge,
 * cleaning, valves, pump and fill conditions. After each subscription result, AfterSubscribe casts
 * the event and passes its collection to EnableDisableStatus. That method matches each result name
 * against the fixed list and calls ShowDisplayStatus or HideDisplayStatus with "RunFiller_"
 * prepended.
 */
using ProLink;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

using System.Collections.Generic;

namespace ProLink.DeviceUI
{
    public class RunFillerStatusMediator : WidgetMediatorBase
    {

        /// <summary>
        /// Matching uses List.Contains, which is an exact, case-sensitive comparison, so these
        /// strings must equal the incoming result names character for character.
        /// </summary>
        private readonly List<string> statusItem = new List<string>();
        public RunFillerStatusMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
            statusItem.Add("0_PrimaryFillInProgress");
            statusItem.Add("1_SecondaryFillInProgress");
            statusItem.Add("2_PurgeDelayInProgress");
            statusItem.Add("3_PurgeInProgress");
            statusItem.Add("4_CleaningInProgress");
            statusItem.Add("5_PrimaryValve");
            statusItem.Add("6_SecondaryValve");
            statusItem.Add("7_PurgeValve");
            statusItem.Add("8_Pump");
            statusItem.Add("1_AOCFlowRateTooHigh");
            statusItem.Add("2_MaximumFillTimeExceed");
            statusItem.Add("0_FillStartNotOkay");
        }

        public override void InitializeSubscription()
        {
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            EnableDisableStatus(((ResultValueItemsEventArgs)eventArgs).ItemValueResultCollection);
        }

        internal void EnableDisableStatus(ItemValueResultCollection itemValueResultCollection)
        {
            foreach (ItemValueResult item in itemValueResultCollection)
            {
                // Null entries and names outside the list are skipped. Non-zero numbers and "true"
                // in any case show the indicator, while zero and "false" hide it. Example: 8_Pump
                // false calls HideDisplayStatus("RunFiller_8_Pump").
                if (item != null && item.Value != null && item.Name != null && statusItem.Contains(item.Name))
                {
                    if (System.Convert.ToBoolean(item.Value))
                    {
                        ShowDisplayStatus("RunFiller_" + item.Name);
                    }
                    else
                    {
                        HideDisplayStatus("RunFiller_" + item.Name);
                    }
                }
            }
        }

        internal void ShowDisplayStatus(string itemName)
        {
        }

        internal void HideDisplayStatus(string itemName)
        {
        }
    }
}
