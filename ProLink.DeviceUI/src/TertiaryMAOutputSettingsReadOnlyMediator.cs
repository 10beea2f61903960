/*
 * Keeps the read-only tertiary mA output view in step with the device. When subscription starts
 * and after it completes, the process variable for the fixed mA value is computed from
 * TertiaryMAOLRV and TertiaryMAOURV and written, not hot, to MAOutput3Variable. After each read,
 * the fixed/variable radio buttons follow the TertiaryMaOFixed flag on the tertiary property grid
 * widget, and hot items from the Screen source are cleared. Unlike the editable mediator,
 * cancelling always runs the read-only settings operation.
 */
using System;
using System.Data;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    public class TertiaryMAOutputSettingsReadOnlyMediator : WidgetMediatorBase
    {
        public TertiaryMAOutputSettingsReadOnlyMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) 
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            UpdatePrimaryMaOutputFixed(false);
            
            base.InitializeSubscription();
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            IDeviceWidget propertyGridWidget = Device.Context.GetWidget("TertiaryMAOutputPropertyGridWidget");
            if (propertyGridWidget != null)
            {
                DataItem mao3Fixed = propertyGridWidget.GetItem("TertiaryMaOFixed");
                // Fixed is checked when the flag converts to true, and variable otherwise. Nothing
                // changes if the property grid widget is absent.
                if (mao3Fixed != null && System.Convert.ToBoolean(mao3Fixed.Value))
                {
                    (_DeviceWidget.GetControl("TertiaryMaOFixedReadOnly") as ProLinkRadioButton).SetProLinkRadioButtonChecked(true);
                    (_DeviceWidget.GetControl("MAO3VariableReadOnly") as ProLinkRadioButton).SetProLinkRadioButtonChecked(false);
                }
                else
                {
                    (_DeviceWidget.GetControl("TertiaryMaOFixedReadOnly") as ProLinkRadioButton).SetProLinkRadioButtonChecked(false);
                    (_DeviceWidget.GetControl("MAO3VariableReadOnly") as ProLinkRadioButton).SetProLinkRadioButtonChecked(true);
                }
            }

            _DeviceWidget.ClearHotItemsBySource("Screen");
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            string secondaryOutputNote = StringProvider.GetString("SecondaryOutputNote");

            UpdatePrimaryMaOutputFixed(false);
            base.AfterSubscribe(sender, eventArgs);
        }

        private void UpdatePrimaryMaOutputFixed(bool isHot)
        {
            StatusCode status;
            double lowerRange = ReadItemValue("TertiaryMAOLRV", out status);
            double upperRange = ReadItemValue("TertiaryMAOURV", out status);
            double currentOut = ReadItemValue("TertiaryMAOFixedValue", out status);
            
            // A fixed value of 4 mA gives the LRV and 20 mA gives the URV. Halfway, 12 mA, gives
            // their midpoint.
            double writeVariable = ((upperRange - lowerRange) * (currentOut - 4)/ 16) + lowerRange;

            UpdateDataItem("MAOutput3Variable", writeVariable, isHot);
        }
        
        private void UpdateDataItem(string itemName, object value, bool isHot)
        {
            DataItem dataItem = _DeviceWidget.GetItem(itemName);
            if (dataItem != null)
            {
                dataItem.Value = value;
                dataItem.IsHot = isHot;
            }
        }

        public override void OnCancel()
        {
            base.OnCancel();
            _DeviceWidget.ExecuteOperation("TertiaryOutputSettingsReadOnlyOperation"); 
        }

        /// <summary>
        /// Returns 0 when the device read is not good, returns null or cannot be parsed; the status
        /// out parameter carries the read result.
        /// </summary>
        private double ReadItemValue(string itemName, out StatusCode status)
        {
            status = StatusCode.Good;

            double result = 0;

            object data = null;
            status = Device.Read(itemName, out data);
            if (StatusCode.IsGood(status) && data != null)
            {
                double.TryParse(data.ToString(), out result);
            }

            return result;
        }

    }
}
