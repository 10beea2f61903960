/*
 * Keeps the well number item of the water density measurement widget consistent with device
 * values, and keeps the pressure items consistent with the pressure compensation setting. After
 * the base subscription handler runs, Customize reads the subscribed values, enables or disables
 * the well number, adjusts the 0 entry of its enumeration, and may write WellCfgIndex to the
 * device. Before each read, BeforeReadItems reads the pressure compensation flag from the device
 * and shows or hides the pressure group and item. The two paths share no fields; each works only
 * from its own inputs.
 */
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;
using ProLink.Core;
namespace ProLink.DeviceUI
{
    /// <summary>
    /// Like the manual mediator, but it also locks the well number during water calibration and
    /// shows pressure items when pressure compensation is on.
    /// </summary>
    public class NOCDDWaterMeasureMediator : WidgetMediatorBase
    {
        public const string WellNo = "WellNumberForDensityDetermination";
        public NOCDDWaterMeasureMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }


        /// <summary>
        /// Each registered name is a key Customize looks up in the subscription results; a key that
        /// is not present leaves Customize's default in place.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("EnableWellTestMode")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier(WellNo)));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("WellCfgIndex")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("DensityOperationComplete")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("EnablePressureCompForDensityCalculations")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("NOCState")));
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            Customize(eventArgs.ItemValueResultCollection);
        }
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
        }

        /// <summary>
        /// Each local is replaced only when its key is in the results. A null collection therefore
        /// leaves test mode off and both well values at -1. That means the 0 handling is skipped
        /// and nothing is written to the device.
        /// </summary>
        private void Customize(ItemValueResultCollection itemValueResultCollection)
        {
            bool wellTestModeEnabled = false;
            bool densityOperComplete = false;
            int wellNumber = -1;
            int wcIndex = -1;
            // Defaults to 1 when NOCState is not reported; the two checks below compare against
            // the named states.
            var nocState = 1;
            var pressureCompEnabled = false;

            var isMeasurementComplete = false;

            if (itemValueResultCollection != null)
            {
                if (itemValueResultCollection.Contains("EnableWellTestMode"))
                {
                    wellTestModeEnabled = Convert.ToBoolean(itemValueResultCollection["EnableWellTestMode"].Value);
                }
                if (itemValueResultCollection.Contains(WellNo))
                {
                    wellNumber = Convert.ToInt32(itemValueResultCollection[WellNo].Value);
                }
                if (itemValueResultCollection.Contains("WellCfgIndex"))
                {
                    wcIndex = Convert.ToInt32(itemValueResultCollection["WellCfgIndex"].Value);
                }

                if (itemValueResultCollection.Contains("DensityOperationComplete"))
                {
                    densityOperComplete = Convert.ToBoolean(itemValueResultCollection["DensityOperationComplete"].Value);
                }
                if(itemValueResultCollection.Contains("EnablePressureCompForDensityCalculations"))
                {
                    pressureCompEnabled = Convert.ToBoolean(itemValueResultCollection["EnablePressureCompForDensityCalculations"].Value);
                }
                if (itemValueResultCollection.Contains("NOCState"))
                {
                    nocState = Convert.ToInt32(itemValueResultCollection["NOCState"].Value);
                }
            }

            // Well number editing is locked while the state is WaterCalibrating.
            if (nocState == (int)NOCState.WaterCalibrating)
            {
                isMeasurementComplete = true;
            }
            // Idle sets the flag back to false. Any NOC state other than WaterCalibrating leaves
            // the flag false.
            if(nocState == (int) NOCState.Idle)
            {
                isMeasurementComplete = false;
            }

            // Editable only in test mode and outside calibration.
            bool wellNumberEnabled = wellTestModeEnabled && !isMeasurementComplete;

            _DeviceWidget.EnableOrDisableItems(wellNumberEnabled, new string[] { WellNo });


            var WellNoItem = _DeviceWidget.GetItem(WellNo) as EnumDataItem;
            // A new EnumItem is built on every call, so the Contains and Remove checks below
            // compare by EnumItem equality and not by the stored instance.
            var zeroEnumItem = new EnumItem("0", 0);
            zeroEnumItem.Text = "0";

            // Returns before the WellCfgIndex sync, so nothing is written when the item is
            // missing.
            if (WellNoItem == null)
            {
                return;
            }

            // Example: test mode on, well number 0, WellCfgIndex 3. The 0 entry is added if absent
            // and then removed, and the user value becomes 1 and is no longer marked hot. Because
            // 1 differs from 3, 1 is then written to WellCfgIndex.
            if (wellNumber == 0)
            {

                if (!WellNoItem.Enumeration.Contains(zeroEnumItem))
                {
                    WellNoItem.Enumeration.Add(zeroEnumItem);
                }

                if (wellTestModeEnabled)
                {
                    WellNoItem.Enumeration.Remove(zeroEnumItem);
                    WellNoItem.SetUserValue(1);
                    wellNumber = 1;
                    _DeviceWidget.ClearHotItem(WellNo);
                }
                else
                {
                    // With test mode off, the 0 entry stays in the list and the value is shown as
                    // 0. The sync below is skipped because it requires test mode.
                    WellNoItem.SetUserValue(0);
                    WellNoItem.Refresh();
                    _DeviceWidget.ClearHotItem(WellNo);
                }
            }
            
            // Example: with test mode on and well number 2, no write happens if WellCfgIndex is 2.
            // If WellCfgIndex is 5, the value 2 is written.
            if (wellTestModeEnabled && wellNumber != wcIndex)
            {
                Device.Write("WellCfgIndex", wellNumber);
            }
        }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            // Read directly from the device before each read, so the pressure items match the
            // current setting.
            bool pressureCompEnabled = Device.ReadValue<bool>("EnablePressureCompForDensityCalculations");
            // The SaveMeasuredPressure control uses the same flag as the group and item shown or
            // hidden below.
            _DeviceWidget.SetControlState("SaveMeasuredPressure", pressureCompEnabled);

            if (pressureCompEnabled)
            {
                _DeviceWidget.ShowGroup("MeasuredPressure");
                _DeviceWidget.ShowItem("DensityDetMeasuredReferencePressure");
            }
            else
            {
                _DeviceWidget.HideGroup("MeasuredPressure");
                _DeviceWidget.HideItem("DensityDetMeasuredReferencePressure");
            }
        }


    }
}
