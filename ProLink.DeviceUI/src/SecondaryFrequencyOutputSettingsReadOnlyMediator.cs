/*
 * Read-only view of the secondary frequency output settings. It computes the output variable from
 * three device values and mirrors the fixed state from the secondary property grid widget into two
 * radio buttons. InitializeSubscription computes the variable and creates the
 * SecondaryFixFrequencyOutput helper that OnCancel later uses, so the subscription must be
 * initialized before a cancel. Cancelling either unfixes the frequency through that helper or runs
 * the read-only operation, depending on the device type code.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// SecondaryFrequencyOutputSettingsReadOnlyMediator
    /// </summary>
    public class SecondaryFrequencyOutputSettingsReadOnlyMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Created in InitializeSubscription and used only by OnCancel; it stays null until then.
        /// </summary>
        private SecondaryFixFrequencyOutput _fixFrequencyOutput;

        /// <summary>
        ///  SecondaryFrequencyOutputSettingsReadOnlyMediator
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="dataConfiguration">dataConfiguration</param>
        /// <param name="widgetDefinition">widgetDefinition</param>
        public SecondaryFrequencyOutputSettingsReadOnlyMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        } 

        /// <summary>
        /// InitializeSubscription
        /// </summary>
        public override void InitializeSubscription()
        {
            UpdateFrequencyOutputVariable();
            string empty = StringProvider.GetString("FrequencyMaOutputNote");
            // Created after the variable is computed and before the base subscription starts.
            _fixFrequencyOutput = new SecondaryFixFrequencyOutput(Device);
            base.InitializeSubscription();
        }

        /// <summary>
        /// OnCancel
        /// </summary>
        public override void OnCancel()
        {
            base.OnCancel();
            string errorMessage = string.Empty;
            // For the three listed DeviceTypeCode values, the frequency is unfixed through the
            // helper; any other type runs the read-only operation instead.
            if (Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 71 || Device.Identity.DeviceTypeCode == 76)
            {
                _fixFrequencyOutput.UnFixFreq(out errorMessage);
            }
            else
            {
                // Uses the same operation name as the primary frequency output read-only mediator.
                _DeviceWidget.ExecuteOperation("FrequencyOutputSettingsReadOnlyOperation");
            }
        }


        /// <summary>
        /// AfterReadItems
        /// </summary>
        /// <param name="source">source</param>
        /// <param name="eventArgs">eventArgs</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // The fixed state comes from another widget; if that widget cannot be found, both
            // radio buttons keep their current state.
            IDeviceWidget propertygridWidget = Device.Context.GetWidget(AppConstants.SecondaryFrequencyOutputPropertyGridWidgetName);
            if (propertygridWidget != null)
            {
                DataItem fOFixed = propertygridWidget.GetItem("FO2FixedValue");
                // The flag is FO2FixedValue passed through Convert.ToBoolean. For a numeric value,
                // any nonzero number checks the fixed button; zero, a null value or a missing item
                // checks the variable button.
                if (fOFixed != null && Convert.ToBoolean(fOFixed.Value))
                {
                    (_DeviceWidget.GetControl(AppConstants.FO2FixedReadOnlyControlName) as ProLinkRadioButton).SetDataItemChecked(true);
                    (_DeviceWidget.GetControl(AppConstants.FO2FixedVariableReadOnlyControlName) as ProLinkRadioButton).SetDataItemChecked(false);
                }
                else
                {
                    (_DeviceWidget.GetControl(AppConstants.FO2FixedReadOnlyControlName) as ProLinkRadioButton).SetDataItemChecked(false);
                    (_DeviceWidget.GetControl(AppConstants.FO2FixedVariableReadOnlyControlName) as ProLinkRadioButton).SetDataItemChecked(true);
                }
            }
        }

        /// <summary>
        /// AfterSubscribe
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="eventArgs">eventArgs</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // Recomputed after every subscribe so the variable follows the device's current
            // values.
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
            double frequencyFactor = ReadItemValue("FO2FrequencyFactor", out status);
            double flowRateFactor = ReadItemValue("FO2FlowRateFactor", out status);
            double fixFrequency = ReadItemValue("FO2FixedValue", out status);

            // For example, a flow rate factor of 100, a frequency factor of 1000 and a fixed value
            // of 500 give 100 / 1000 * 500 = 50. A frequency factor of 0, including one from a
            // failed read, gives Infinity or NaN.
            double var = flowRateFactor / frequencyFactor * fixFrequency;

            DataItem frequencyOutputVariable = _DeviceWidget.GetItem(AppConstants.ItemName.SecondaryFrequencyOutputVariable);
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
            status = Device.Read(itemName, out obj);
            if (StatusCode.IsGood(status) && obj != null)
            {
                // A status other than good, a null value or unparsable text each give 0.0.
                double.TryParse(obj.ToString(), out itemValue);
            }
            return itemValue;
        }
    }
}
