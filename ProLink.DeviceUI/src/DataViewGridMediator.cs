/*
 * Reacts to each completed subscription by reading the well test mode flag and the test results
 * code from the returned values, then adjusts the widget. When the code equals Completed it
 * subscribes the fixed list of measurement items. Otherwise it unsubscribes them, blanks their
 * displayed values and clears all hot items. It then sets up WellWithinTestArchiveIndex: while
 * well test mode is on the index is enabled and has no zero entry; while it is off the index is
 * disabled, reset to 0 and given a zero entry.
 */
namespace ProLink.DeviceUI
{
    using System.Collections.Generic;
    using Core;
    using Core.Client;

    public class DataViewGridMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Fourteen item names handled as one block: Customize subscribes all of them together, or
        /// unsubscribes and blanks all of them together.
        /// </summary>
        private readonly string[] itemtoSubscription = new string[] { "ActualGasVolumeFlowRate", "ActualUncorrectedGrossFlow", "ActualUncorrectedNetWaterCut", "ActualUncorrectedWaterFlow", "ActualUncorrectedNetOilFlowRate", "ActualMassFlowRate", "ActualBackFlowRate", "ActualTemperature", "ActualDensity", "ActualDriveGain", "ActualNetWaterFlowRate", "ActualGrossFlowRate", "ActualWaterCut", "ActualNetOilFlowRate" };

        public DataViewGridMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) :
            base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // The explicit cast throws InvalidCastException if the event is not a
            // ResultValueItemsEventArgs; the base handling has already run by then.
            this.Customize(((ResultValueItemsEventArgs)(eventArgs)).ItemValueResultCollection);
        }

        public void Customize(ItemValueResultCollection itemValueResultCollection)
        {
            // Defaults kept when the collection is null or lacks an item: mode off, and -1 as the
            // code, which leads to the unsubscribe branch whenever it differs from Completed.
            bool isWellTestModeEnabled = false;
            int testResultCode = -1;
            if (itemValueResultCollection != null)
            {
                if (itemValueResultCollection.Contains("EnableWellTestMode"))
                {
                    // Convert.ToBoolean and Convert.ToInt32 throw, for example FormatException,
                    // when the stored value cannot be converted.
                    isWellTestModeEnabled = System.Convert.ToBoolean(((ItemValue)(itemValueResultCollection["EnableWellTestMode"])).Value);
                }

                if (itemValueResultCollection.Contains("TestResultsCode"))
                {
                    testResultCode = System.Convert.ToInt32(((ItemValue)(itemValueResultCollection["TestResultsCode"])).Value);
                }
            }

            if (testResultCode == (int)TestResultsCode.Completed)
            {
                foreach (string item in this.itemtoSubscription)
                {
                    this._DeviceWidget.SubscribeItem(new Item(new ItemIdentifier(item)));
                }
            }
            else
            {
                foreach (string item in this.itemtoSubscription)
                {
                    this._DeviceWidget.UnsubscribeItem(item);
                    (this._DeviceWidget.GetItem(item)).Value = string.Empty;
                }

                this._DeviceWidget.ClearAllHotItems();
            }

            // The as cast yields null when the item is missing or is not an EnumDataItem; the
            // method then returns early, after the subscription work above has already been done.
            EnumDataItem arIndex = this._DeviceWidget.GetItem("WellWithinTestArchiveIndex") as EnumDataItem;
            var zeroItem = new EnumItem("0", 0) { Text = "0" };

            if (arIndex == null)
            {
                return;
            }

            // The zero entry is added first and removed again in the enabled branch, so after this
            // method it is present exactly when well test mode is off. Contains and Remove rely on
            // EnumItem equality with this freshly built instance.
            if (!arIndex.Enumeration.Contains(zeroItem))
            {
                arIndex.Enumeration.Add(zeroItem);
            }

            if (isWellTestModeEnabled)
            {
                if (arIndex.Enumeration.Contains(zeroItem))
                {
                    arIndex.Enumeration.Remove(zeroItem);
                }

                this._DeviceWidget.EnableItem("WellWithinTestArchiveIndex");
                arIndex.Refresh();
            }
            else
            {
                this._DeviceWidget.DisableItem("WellWithinTestArchiveIndex");
                // When the mode is off, the index is forced to 0, the entry that was just ensured
                // to exist.
                arIndex.SetUserValue(0);
                arIndex.Refresh();
                this._DeviceWidget.ClearAllHotItems();
            }
        }
    }
}
