/*
 * Sets the water-measurement action controls from device values. InitializeSubscription registers
 * the items. AfterSubscribe runs the base handler first and then passes the subscription results
 * to Customize. Customize publishes either StartAvg or Stop and enables or disables the well
 * number item. Customize works only from the collection it is given and returns nothing.
 */
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Publishes StartAvg or Stop from the NOC state and locks the well number during water
    /// calibration.
    /// </summary>
    public class NOCDDWaterMeasureActionMediator : WidgetMediatorBase
    {
        public const string WellNo = "WellNumberForDensityDetermination";
        readonly bool _isAveragingDone;
        readonly bool _isPressureDone;
        public NOCDDWaterMeasureActionMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            Customize(eventArgs.ItemValueResultCollection);
        }


        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // Each name registered here is a key that Customize looks up in the results; a key
            // that is not in the results leaves its default in Customize.
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("EnableWellTestMode")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier(WellNo)));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("WellCfgIndex")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("DensityOperationComplete")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("EnablePressureCompForDensityCalculations")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("NOCState")));
        }

        /// <summary>
        /// Each local starts at a default and is replaced only when its key is present. A null
        /// collection therefore leaves test mode off and the NOC state at 1. Convert.ToBoolean
        /// returns false for a null value.
        /// </summary>
        private void Customize(ItemValueResultCollection itemValueResultCollection)
        {
            bool wellTestModeEnabled = false;
            bool densityOperComplete = false;
            bool isInDensityMeasurement = false;
            bool pressureCompEnabled = false;
            // 1 is the value kept when NOCState is not in the results.
            var nocState = 1;

            if (itemValueResultCollection != null)
            {
                if (itemValueResultCollection.Contains("EnableWellTestMode"))
                {
                    wellTestModeEnabled = Convert.ToBoolean(itemValueResultCollection["EnableWellTestMode"].Value);
                }
                if (itemValueResultCollection.Contains("WellCfgIndex"))
                {
                    int wellNumber = Convert.ToInt32(itemValueResultCollection["WellCfgIndex"].Value);
                }

                if (itemValueResultCollection.Contains("DensityOperationComplete"))
                {
                    densityOperComplete = Convert.ToBoolean(itemValueResultCollection["DensityOperationComplete"].Value);
                }

                if (itemValueResultCollection.Contains("EnablePressureCompForDensityCalculations"))
                {
                    pressureCompEnabled = Convert.ToBoolean(itemValueResultCollection["EnablePressureCompForDensityCalculations"].Value);
                }

                if (itemValueResultCollection.Contains("NOCState"))
                {
                     nocState = Convert.ToInt32(itemValueResultCollection["NOCState"].Value);
                }

            }

            // The enum member is cast to int so it can be compared with the converted device
            // value. Only this one state sets the measurement flag.
            if (nocState == (int)NOCState.WaterCalibrating)
            {
                isInDensityMeasurement = true;
            }

            if (isInDensityMeasurement)
            {
                // StartAvg is published only in WaterCalibrating; every other state, including a
                // missing one, publishes Stop.
                _DeviceWidget.PublishState("StartAvg");
            }
            else
            {
                _DeviceWidget.PublishState("Stop");
            }


            // Example: test mode on and the state is WaterCalibrating gives true && !true = false,
            // so the item is disabled. With test mode on and any other state, the item is enabled.
            // With test mode off, the item is disabled in every state.
            bool wellNumberEnabled = wellTestModeEnabled && !isInDensityMeasurement;

            _DeviceWidget.EnableOrDisableItems(wellNumberEnabled, new string[] { WellNo });
        }

    }
}
