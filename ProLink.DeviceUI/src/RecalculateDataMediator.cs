/*
 * Runs the recalculation settings widget. InitializeSubscription sets DontSubscribe to false.
 * AfterSubscribe, while that item is false, enables the pressure coefficient and reference
 * pressure items from the device's pressure compensation flag. It then runs Customize, which
 * shapes the well number list by well test mode. User selections of well number or data set are
 * written straight to the device, and hot items are cleared on a good status.
 */
namespace ProLink.DeviceUI 
{
    using ProLink.Core.Client;
    using ProLink.Core;
    using System;
    using ProLink.Core.UI;

    public class RecalculateDataMediator : WidgetMediatorBase 
    {
        public RecalculateDataMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {

            base.InitializeSubscription();

     
            _DeviceWidget.SetValue("DontSubscribe", false);

           
        }
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            if (eventArgs.Item.Name == "WellNumberForDataRecalculation")
            {
                var dataItem = _DeviceWidget.GetItem(eventArgs.Item.Name) as EnumDataItem;
                if (dataItem == null) return;

                if (StatusCode.IsGood(Device.Write("WellNumberForDataRecalculation",dataItem.Value)))
                {
                    _DeviceWidget.ClearAllHotItems();
                }
            }
            // The two name checks cannot both match. A missing or non-enum item returns before any
            // write.
            if (eventArgs.Item.Name == "WellDataSetForRecalculation")
            {
                var dataItem = _DeviceWidget.GetItem(eventArgs.Item.Name) as EnumDataItem;
                if (dataItem == null) return;

                if (StatusCode.IsGood(Device.Write("WellDataSetForRecalculation", dataItem.Value)))
                {
                    _DeviceWidget.ClearAllHotItems();
                }
            }

        }
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            DataItem dontSubcribe = _DeviceWidget.GetItem("DontSubscribe");
            if (dontSubcribe != null && !Convert.ToBoolean(dontSubcribe.Value))
            {

                // Read from the device, not from the widget item, so the flag reflects the device
                // value at subscription time.
                bool pressureCompensation = Device.ReadValue<bool>("EnablePressureCompForDensityCalculations");
                _DeviceWidget.EnableOrDisableItems(pressureCompensation,
                    "RecalculationPressureCoeffForOilDensity",
                    "RecalculationReferencePressure");
                Customize(eventArgs.ItemValueResultCollection);
            }
        }
        public void Customize(ItemValueResultCollection itemValueResultCollection)
        {
            // Well test mode comes only from the read results and stays false when the key or
            // collection is absent.
            bool enableWellTest = false;

            if (itemValueResultCollection != null)
            {
                if (itemValueResultCollection.Contains("EnableWellTestMode") == true)
                {
                    enableWellTest = Convert.ToBoolean(itemValueResultCollection["EnableWellTestMode"].Value);
                }
            }
            
            var noOfWells = _DeviceWidget.GetItem("WellNumberForDataRecalculation") as EnumDataItem;
            EnumItem noValue = new EnumItem("0", 0);
            noValue.Text = "0";

            

            // Without an enum WellNumberForDataRecalculation item the list is left untouched.
            if (noOfWells == null)
            { 
                return;
            }
            

                // The "0" entry is added first and removed again when well test mode is on, so the
                // list offers 0 only while the mode is off.
                if (!noOfWells.Enumeration.Contains(noValue))
                {
                    noOfWells.Enumeration.Add(noValue);
                }

                if (enableWellTest == true)
                {
                    if (noOfWells.Enumeration.Contains(noValue))
                    {
                        noOfWells.Enumeration.Remove(noValue);
                    }

                    _DeviceWidget.EnableItem("WellNumberForDataRecalculation");
                    noOfWells.Refresh();
                }
                else
                {
                    // With the mode off, the user value is forced to 0 and the list refreshed
                    // before the item is disabled and hot items are cleared.
                    noOfWells.SetUserValue(0);
                    noOfWells.Refresh();
                    _DeviceWidget.DisableItem("WellNumberForDataRecalculation");
                    _DeviceWidget.ClearAllHotItems();
                }
        }
    }
}
