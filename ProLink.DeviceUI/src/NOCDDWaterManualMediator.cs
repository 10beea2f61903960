/*
 * Keeps the well number for density determination consistent with well test mode once subscription
 * results arrive. After the base subscription, Customize reads the three subscribed values from
 * the results and enables the well number item only in test mode. A zero well number is then
 * reconciled: in test mode it is forced to 1, otherwise it stays 0 and a 0 option is offered. When
 * test mode is on and the resulting well number differs from WellCfgIndex, the well number is
 * written to the device as WellCfgIndex.
 */
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class NOCDDWaterManualMediator : WidgetMediatorBase
    {
        /// <summary>
        /// One item name is reused for the subscription, the result lookup, enabling, the
        /// enumeration edits and clearing the hot item.
        /// </summary>
        public const string WellNo = "WellNumberForDensityDetermination";
        public NOCDDWaterManualMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

       
        public override void InitializeSubscription()
        { 
            base.InitializeSubscription();
            // These three subscriptions supply the values Customize reads from the AfterSubscribe
            // results; an item missing from the results leaves its default in place.
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("EnableWellTestMode")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier(WellNo)));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("WellCfgIndex")));
        }

        public override void DataItemAdded(object sender, DataItemEventArgs eventArgs)
        {
            base.DataItemAdded(sender, eventArgs);
            
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            Customize(eventArgs.ItemValueResultCollection);
        }

        private void Customize(ItemValueResultCollection itemValueResultCollection)
        {
            // Defaults for missing items are test mode off and -1 for both numbers, so a missing
            // well number skips the zero handling and, with test mode off, nothing is written.
            bool wellTestModeEnabled = false;
            int wellNumber = -1;
            int wcIndex = -1;

            if(itemValueResultCollection != null)
            {
                if(itemValueResultCollection.Contains("EnableWellTestMode"))
                {
                    wellTestModeEnabled = Convert.ToBoolean(itemValueResultCollection["EnableWellTestMode"].Value);
                }
                if(itemValueResultCollection.Contains(WellNo))
                {
                    wellNumber = Convert.ToInt32(itemValueResultCollection[WellNo].Value);
                }
                if(itemValueResultCollection.Contains("WellCfgIndex"))
                {
                    wcIndex = Convert.ToInt32(itemValueResultCollection["WellCfgIndex"].Value);
                }
            }

            _DeviceWidget.EnableOrDisableItems(wellTestModeEnabled, new string[] { WellNo });
            
            var WellNoItem = _DeviceWidget.GetItem(WellNo) as EnumDataItem;
            var zeroEnumItem = new EnumItem("0", 0);
            zeroEnumItem.Text = "0";

            // Only a zero well number is reconciled, and a missing item returns here without
            // reaching the WellCfgIndex write. Example: test mode on, well number 0 and
            // WellCfgIndex 3 give user value 1 and wellNumber 1, and then 1 is written as
            // WellCfgIndex.
            if(wellNumber == 0)
            {
                if(WellNoItem == null)
                {
                    return;
                }

                if (!WellNoItem.Enumeration.Contains(zeroEnumItem))
                {
                    WellNoItem.Enumeration.Add(zeroEnumItem);
                }

                if (wellTestModeEnabled)
                {
                    WellNoItem.Enumeration.Remove(zeroEnumItem);
                    WellNoItem.SetUserValue(1);
                    // Updating the local copy lets the final check compare 1, not 0, with
                    // WellCfgIndex.
                    wellNumber = 1;
                    _DeviceWidget.ClearHotItem(WellNo);
                }
                else
                {
                    WellNoItem.SetUserValue(0);
                    WellNoItem.Refresh();
                    _DeviceWidget.ClearHotItem(WellNo);
                }
            }

            // A missing WellCfgIndex leaves wcIndex at -1, so in test mode any well number that
            // was read differs from it and is written; when both are missing they are both -1, so
            // nothing is written.
            if (wellTestModeEnabled && wellNumber != wcIndex)
            {
                Device.Write("WellCfgIndex", wellNumber);
            }
        }
 
    }
}
