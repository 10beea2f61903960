/*
 * Keeps the read-only secondary mA output view in step with the device. When subscription starts
 * and again after it is set up, the process value for the fixed mA output is computed from the
 * device's 4 mA and 20 mA range values and stored in MA2OutputVariable without marking it hot.
 * After each read, the fixed/variable radio buttons follow a flag held by a separate property grid
 * widget. Items marked hot from the Screen source are then cleared.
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
    public class SecondaryMAOutputSettingsReadOnlyMediator : WidgetMediatorBase
    {
        public SecondaryMAOutputSettingsReadOnlyMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) 
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            // Runs before the base subscription starts, so the derived value is already in the
            // widget; false leaves it out of the widget's hot items.
            UpdatePrimaryMaOutputFixed(false);
            
            base.InitializeSubscription();
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // The fixed flag is on the property grid widget, not this one; if that widget is not
            // found, the radio buttons are left as they are.
            IDeviceWidget propertyGridWidget = Device.Context.GetWidget("SecondaryMAOutputPropertyGridWidget");
            if (propertyGridWidget != null)
            {
                DataItem secondaryMapOFixed = propertyGridWidget.GetItem("SecondaryMaOFixed");
                // Exactly one radio button ends up checked. Fixed is checked when the flag
                // converts to true. Variable is checked when the flag is false or the item is
                // missing.
                if (secondaryMapOFixed != null && System.Convert.ToBoolean(secondaryMapOFixed.Value))
                {
                    (_DeviceWidget.GetControl("SecondaryMaOFixedReadOnly") as ProLinkRadioButton).SetProLinkRadioButtonChecked(true);
                    (_DeviceWidget.GetControl("MA2OVariableReadOnly") as ProLinkRadioButton).SetProLinkRadioButtonChecked(false);
                }
                else
                {
                    (_DeviceWidget.GetControl("SecondaryMaOFixedReadOnly") as ProLinkRadioButton).SetProLinkRadioButtonChecked(false);
                    (_DeviceWidget.GetControl("MA2OVariableReadOnly") as ProLinkRadioButton).SetProLinkRadioButtonChecked(true);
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
            double lowerRange = ReadItemValue("SecondaryVariableAt4mA", out status);
            double upperRange = ReadItemValue("SecondaryVariableAt20mA", out status);
            double currentOut = ReadItemValue("SecondaryMaOutputFixed", out status);
            
            // Linear map from the 4–20 mA span (width 16) onto the lower..upper range: with 0 at 4
            // mA, 100 at 20 mA and 12 mA fixed, 100 × (12 − 4) / 16 + 0 = 50.
            double writeVariable = ((upperRange - lowerRange) * (currentOut - 4) / 16) + lowerRange;

            UpdateDataItem("MA2OutputVariable", writeVariable, isHot);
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

        /// <summary>
        /// Reads the item from the device, not the widget, and parses its string form. The result
        /// stays 0 when the status is not good, the data is null or the text does not parse.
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

        public override void OnCancel()
        {

            base.OnCancel();
            _DeviceWidget.ExecuteOperation("SecondaryOutputSettingsReadOnlyOperation"); 
        }
    }
}
