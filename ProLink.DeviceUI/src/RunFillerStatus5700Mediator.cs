/*
 * Shows or hides filler status indicators from boolean device items. The constructor fixes a list
 * of six item names. After each subscription result, AfterSubscribe casts the event and hands its
 * collection to EnableDisableStatus. That method checks every result against the list and,
 * depending on the value's boolean form, calls ShowDisplayStatus or HideDisplayStatus with the
 * name prefixed by "RunFiller_".
 */
using System.Collections.Generic;
using ProLink.Core.Client;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class RunFillerStatus5700Mediator : WidgetMediatorBase
    {
        private readonly List<string> statusItem = new List<string>();
        public RunFillerStatus5700Mediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
            statusItem.Add("0_PrimaryFillInProgress");
            statusItem.Add("5_PrimaryValve");
            statusItem.Add("1_AOCFlowRateTooHigh");
            statusItem.Add("2_MaximumBatchTimeExceeded");
            statusItem.Add("0_StartNotOkay");
            statusItem.Add("DiscreteBatchReadyToStart");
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
                // Entries with a null item, value or name, or with a name outside the list, are
                // skipped. Convert.ToBoolean throws FormatException for a string that is not true
                // or false, ignoring case. Example: 5_PrimaryValve true calls
                // ShowDisplayStatus("RunFiller_5_PrimaryValve").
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
