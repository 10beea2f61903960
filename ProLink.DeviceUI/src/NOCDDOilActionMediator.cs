using System;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Methods available for this class:
    /// - (IDeviceWidget) _DeviceWidget to access the device proxy object.
    /// - (DataItemList) _DeviceWidget.ItemList to access all the data items shown in the widget.
    /// - (Device) Device proxy which abstracts all the properties and methods available for this device and
    /// - (DeviceManager) DeviceManager proxy which abstracts all the properties and methods used to manage the device.
    ///   IMPORTANT NOTE: Any method available for this class will take into effect immediately i.e. no more commitment is necessary.
    /// </summary>
    [WidgetMediator("A7631CAF263A44CC97FE2D8C6039F0E98")]
    public class NOCDDOilActionMediator : WidgetMediatorBase
    {
        #region Constructors And Destructors

        public NOCDDOilActionMediator(string name, ProLink.Core.Client.IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #endregion

        #region IWidgetMediator Members

        /// <summary>
        /// Occurs after reading all subscribed items from the device.
        /// Widget can use this method to display actual device/process 
        /// values read from the device, to provide notification or alert, 
        /// to log events, etc.
        /// </summary>        
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="ProLink.Core.Client.ResultValueItemsEventArgs"/> instance containing the event data.</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            Customize(((ResultValueItemsEventArgs)eventArgs).ItemValueResultCollection);
        }



        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("EnableWellTestMode")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier(WellNo)));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("WellCfgIndex")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("DensityOperationComplete")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("EnablePressureCompForDensityCalculations")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("NOCState")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("EnableExtWaterCutForOilOrWaterCalc")));
        }

        #endregion
        #region Private Members

        /// <summary>
        /// Sets the enabled state of the action buttons from the subscription snapshot. Each save
        /// button needs the measurement to be complete plus the step flags, which become true only
        /// after averaging has completed.
        /// </summary>
        private void Customize(ItemValueResultCollection itemValueResultCollection)
        {
            bool isWellTestModeEnabled = false;

            bool isMeasurementComplete = false;
            bool isAveragingComplete = false;
            bool isWaterCutEnabled = false;
            bool enablePressureComp = false;

            int deviceState = 1;
            // read values from the widget item value collection (originDeviceDataSet).
            if (itemValueResultCollection != null)
            {
                if (itemValueResultCollection.Contains("EnableWellTestMode"))
                {
                    isWellTestModeEnabled = Convert.ToBoolean(itemValueResultCollection["EnableWellTestMode"].Value);
                }

                if (itemValueResultCollection.Contains("WellCfgIndex"))
                {
                    Convert.ToInt32(itemValueResultCollection["WellCfgIndex"].Value);
                }

                if (itemValueResultCollection.Contains("DensityOperationComplete"))
                {
                    isMeasurementComplete = Convert.ToBoolean(itemValueResultCollection["DensityOperationComplete"].Value);
                }

                if (itemValueResultCollection.Contains("EnablePressureCompForDensityCalculations"))
                {
                    enablePressureComp = Convert.ToBoolean(itemValueResultCollection["EnablePressureCompForDensityCalculations"].Value);
                }

                if (itemValueResultCollection.Contains("NOCState"))
                {
                    deviceState = Convert.ToInt32(itemValueResultCollection["NOCState"].Value);
                }

                if (itemValueResultCollection.Contains("EnableExtWaterCutForOilOrWaterCalc"))
                {
                    isWaterCutEnabled = Convert.ToBoolean(itemValueResultCollection["EnableExtWaterCutForOilOrWaterCalc"].Value);
                }
            }

            if (deviceState == (int)NOCState.AveragingComplete)
            {
                isAveragingComplete = true;
            }
            // The well number is editable only while well test mode is on and averaging is not complete.
            var isEnableItem = isWellTestModeEnabled && !isAveragingComplete;
            _DeviceWidget.EnableOrDisableItems(isEnableItem, WellNo);
            // SaveAvgDensAndTemp
            isEnableItem = isMeasurementComplete && _isAveragingDone;
            EnableDisableButton("SaveAvgDensAndTemp", isEnableItem);

            // CalculateAvgWaterCutAtRef
            isEnableItem = (isWaterCutEnabled && _isCalcRefDone) && isMeasurementComplete && _isSaveAvgDensity;

            EnableDisableButton("CalculateAvgWaterCutAtRef", isEnableItem);

            // SaveMeasuredDensityAtRef
            isEnableItem = (_isDensityDone && isWaterCutEnabled) && isMeasurementComplete && _isCalRef;


            EnableDisableButton("SaveMeasuredDensityAtRef", isEnableItem);

            // SaveMeasuredPressure.
            isEnableItem = isMeasurementComplete && enablePressureComp && _isPressureDone;
            EnableDisableButton("SaveMeasuredPressure", isEnableItem);

            // The step flags are set only after the buttons above have been evaluated, so their
            // effect appears on the next call, not this one.
            // While averaging is complete, Start and Reset are disabled and Stop is enabled;
            // otherwise the reverse. This keeps exactly one of Start and Stop active.
            if (isAveragingComplete)
            {
                _isAveragingDone = true;
                _isPressureDone = true;
                _isDensityDone = true;
                _isCalcRefDone = true;
                _isSaveAvgDensity = true;
                _isCalRef = true;
                EnableDisableButton("StartOilAveraging", false);
                EnableDisableButton("ResetVolumeTotal", false);
                EnableDisableButton("StopOilAveraging", true);
            }
            else
            {
                EnableDisableButton("StartOilAveraging", true);
                EnableDisableButton("ResetVolumeTotal", true);
                EnableDisableButton("StopOilAveraging", false);
            }
        }


        private void EnableDisableButton(string dataItem, bool enable)
        {
            _DeviceWidget.SetControlState(dataItem, enable);
        }

        #endregion

        #region Private Fields

        public const string WellNo = "WellNumberForDensityDetermination";
        private bool _isAveragingDone;
        private bool _isPressureDone;
        private bool _isDensityDone;
        private bool _isCalcRefDone;
        private bool _isSaveAvgDensity;
        private bool _isCalRef;
        # endregion
    }
}
