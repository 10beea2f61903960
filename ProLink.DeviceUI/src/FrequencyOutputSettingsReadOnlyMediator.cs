/*
 * Read-only view of the frequency output settings. It computes a derived output variable from
 * three device values and mirrors the fixed-or-variable choice from the frequency output property
 * grid into two radio buttons. The variable is recalculated when the subscription is initialized
 * and again after every subscribe, using direct device reads rather than widget items. After items
 * are read, the fixed flag is taken from the other widget, found through the device context.
 * Cancelling runs the read-only operation after the base cancel.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// FrequencyOutputSettingsReadOnlyMediator
    /// </summary>
    public class FrequencyOutputSettingsReadOnlyMediator : WidgetMediatorBase
    {

        /// <summary>
        ///  FrequencyOutputSettingsReadOnlyMediator
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="dataConfiguration">dataConfiguration</param>
        /// <param name="widgetDefinition">widgetDefinition</param>
        public FrequencyOutputSettingsReadOnlyMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// InitializeSubscription
        /// </summary>
        public override void InitializeSubscription()
        {
            // Runs before base.InitializeSubscription, so the variable item already holds a value
            // when the subscription starts.
            UpdateFrequencyOutputVariable();
            string empty = StringProvider.GetString("FrequencyMaOutputNote");

            base.InitializeSubscription();
        }

        /// <summary>
        /// AfterReadItems
        /// </summary>
        /// <param name="source">source</param>
        /// <param name="eventArgs">eventArgs</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // The fixed flag lives on another widget; when that widget cannot be found, both radio
            // buttons keep their current state.
            IDeviceWidget propertygridWidget = Device.Context.GetWidget(AppConstants.FrequencyOutputPropertyGridWidgetName);
            if (propertygridWidget != null)
            {
                DataItem fOFixed = propertygridWidget.GetItem("FOFixed");
                // Exactly one of the two radio buttons ends up checked; a missing FOFixed item
                // counts as not fixed and checks the variable button.
                if (fOFixed != null && Convert.ToBoolean(fOFixed.Value))
                {
                    (_DeviceWidget.GetControl(AppConstants.FOFixedReadOnlyControlName) as ProLinkRadioButton).SetDataItemChecked(true);
                    (_DeviceWidget.GetControl(AppConstants.FOFixedVariableReadOnlyControlName) as ProLinkRadioButton).SetDataItemChecked(false);
                }
                else
                {
                    (_DeviceWidget.GetControl(AppConstants.FOFixedReadOnlyControlName) as ProLinkRadioButton).SetDataItemChecked(false);
                    (_DeviceWidget.GetControl(AppConstants.FOFixedVariableReadOnlyControlName) as ProLinkRadioButton).SetDataItemChecked(true);
                }
            }
        }

        /// <summary>
        /// OnCancel
        /// </summary>
        public override void OnCancel()
        {
            base.OnCancel();
            // Runs after the base cancel handling has finished.
            _DeviceWidget.ExecuteOperation("FrequencyOutputSettingsReadOnlyOperation");
        }
 
        /// <summary>
        /// AfterSubscribe
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="eventArgs">eventArgs</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            string note = StringProvider.GetString(AppResources.PrimaryMaOutputNote);
            // Recomputed here because the device values may have changed since
            // InitializeSubscription.
            UpdateFrequencyOutputVariable();
            base.AfterSubscribe(sender, eventArgs);
        }

        /// <summary>
        /// UpdateFrequencyOutputVariable
        /// </summary>
        private void UpdateFrequencyOutputVariable()
        {
            StatusCode status;
            // status is overwritten by each read and never checked; a failed read contributes 0.0.
            double frequencyFactor = ReadItemValue(AppConstants.ItemName.FrequencyOutputFrequency, out status);
            double flowRateFactor = ReadItemValue(AppConstants.ItemName.FrequencyOutputFlowrate, out status);
            double fixFrequency = ReadItemValue(AppConstants.ItemName.FixedFrequency, out status);

            // Multiplies the flow rate per unit of frequency by the fixed frequency; for example,
            // 100 / 1000 * 500 = 50. A frequency factor of 0 yields Infinity or NaN under double
            // division rather than an exception.
            double var = flowRateFactor / frequencyFactor * fixFrequency;

            DataItem frequencyOutputVariable = _DeviceWidget.GetItem(AppConstants.ItemName.FrequencyOutputVariable);
            if (frequencyOutputVariable != null)
            {
                frequencyOutputVariable.Value = var;
                // Cleared so the computed value is not counted among the widget's hot items.
                frequencyOutputVariable.IsHot = false;
            }
        }

        /// <summary>
        /// ReadItemValue
        /// </summary>
        /// <param name="itemName">itemName</param>
        /// <param name="status">status</param>
        /// <returns>double</returns>
        private double ReadItemValue(String itemName, out StatusCode status)
        {
            status = StatusCode.Good;
            double itemValue = 0.0;
            object obj = null;
            // Replaces the initial Good status with the device's result.
            status = Device.Read(itemName, out obj);
            if (StatusCode.IsGood(status) && obj != null)
            {
                // The value is parsed from its string form using the current culture; unparsable
                // text leaves 0.0.
                double.TryParse(obj.ToString(), out itemValue);
            }
            return itemValue;
        }
    }
}
