/*
 * Keeps four viscosity range labels in step with device data. Each label shows a pair of adjacent
 * range switch values, rounded to three decimals, together with the dynamic viscosity unit text.
 * All four labels are rebuilt after items are read and after subscribing. A device value change
 * rebuilds only the labels whose switch pair contains the changed item. SetRangeValues reads the
 * two switches, builds the text from a resource format and writes it to the label control.
 */
using System;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace ProLink.Density
{
    public class ViscosityRangeApplyingMediator : WidgetMediatorBase
    {
        public ViscosityRangeApplyingMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {            
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // The pairs overlap: switch 1 ends range 0 and starts range 1, so label i uses
            // switches i and i+1.
            SetRangeValues("DEN_ViscRangeSwitch_0", "DEN_ViscRangeSwitch_1", "VicosityRangescale0", "VicosityRangescale0", "DEN_DynamicViscosityUnits");
            SetRangeValues("DEN_ViscRangeSwitch_1", "DEN_ViscRangeSwitch_2", "VicosityRangescale1", "VicosityRangescale1", "DEN_DynamicViscosityUnits");
            SetRangeValues("DEN_ViscRangeSwitch_2", "DEN_ViscRangeSwitch_3", "VicosityRangescale2", "VicosityRangescale2", "DEN_DynamicViscosityUnits");
            SetRangeValues("DEN_ViscRangeSwitch_3", "DEN_ViscRangeSwitch_4", "VicosityRangescale3", "VicosityRangescale3", "DEN_DynamicViscosityUnits");
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            SetRangeValues("DEN_ViscRangeSwitch_0", "DEN_ViscRangeSwitch_1", "VicosityRangescale0", "VicosityRangescale0", "DEN_DynamicViscosityUnits");
            SetRangeValues("DEN_ViscRangeSwitch_1", "DEN_ViscRangeSwitch_2", "VicosityRangescale1", "VicosityRangescale1", "DEN_DynamicViscosityUnits");
            SetRangeValues("DEN_ViscRangeSwitch_2", "DEN_ViscRangeSwitch_3", "VicosityRangescale2", "VicosityRangescale2", "DEN_DynamicViscosityUnits");
            SetRangeValues("DEN_ViscRangeSwitch_3", "DEN_ViscRangeSwitch_4", "VicosityRangescale3", "VicosityRangescale3", "DEN_DynamicViscosityUnits");
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // A changed switch can belong to two pairs, which is why these are separate ifs and
            // not else-if. For example, DEN_ViscRangeSwitch_2 matches the second and third
            // conditions, so labels 1 and 2 are both rebuilt.
            if(eventArgs.Item.Name == "DEN_ViscRangeSwitch_0" || eventArgs.Item.Name == "DEN_ViscRangeSwitch_1")
            {
                SetRangeValues("DEN_ViscRangeSwitch_0", "DEN_ViscRangeSwitch_1", "VicosityRangescale0", "VicosityRangescale0", "DEN_DynamicViscosityUnits");
            }
            if (eventArgs.Item.Name == "DEN_ViscRangeSwitch_1" || eventArgs.Item.Name == "DEN_ViscRangeSwitch_2")
            {
                SetRangeValues("DEN_ViscRangeSwitch_1", "DEN_ViscRangeSwitch_2", "VicosityRangescale1", "VicosityRangescale1", "DEN_DynamicViscosityUnits");
            }
            if (eventArgs.Item.Name == "DEN_ViscRangeSwitch_2" || eventArgs.Item.Name == "DEN_ViscRangeSwitch_3")
            {
                SetRangeValues("DEN_ViscRangeSwitch_2", "DEN_ViscRangeSwitch_3", "VicosityRangescale2", "VicosityRangescale2", "DEN_DynamicViscosityUnits");
            }
            if (eventArgs.Item.Name == "DEN_ViscRangeSwitch_3" || eventArgs.Item.Name == "DEN_ViscRangeSwitch_4")
            {
                SetRangeValues("DEN_ViscRangeSwitch_3", "DEN_ViscRangeSwitch_4", "VicosityRangescale3", "VicosityRangescale3", "DEN_DynamicViscosityUnits");
            }
        }

        private void SetRangeValues(string Range1, string Range2, string label,
            string ControlName, string unit)
        {
            // The resource string fetched by label gets three arguments: the lower bound, the
            // upper bound and the unit text.
            string text = string.Empty;
            double range1 = Device.ReadValue<double>(Range1);
            // Rounding to three places and then formatting with "R" gives, for example, 1.23456 ->
            // "1.235" and 2.0 -> "2", with no trailing zeros.
            range1 = Math.Round(range1, 3);
            double range2 = Device.ReadValue<double>(Range2);
            range2 = Math.Round(range2, 3);

            EnumDataItem unitItem = _DeviceWidget.GetItem(unit) as EnumDataItem;
            // Nothing is written unless the unit item exists and has both a current enum value and
            // a value; otherwise the old label text stays.
            if (unitItem != null && unitItem.CurrentEnumDataValue != null && unitItem.Value != null)
            {
                // When the unit value is 253, the unit text comes from
                // DEN_DynViscSpecialUnitLabel, trimmed. If that item or its value is missing, text
                // stays empty and the label is set to an empty string.
                if (unitItem.Value.ToString() == "253")
                {
                    var labelItem = (DataItem)_DeviceWidget.GetItem("DEN_DynViscSpecialUnitLabel");
                    if (labelItem != null && labelItem.Value != null)
                    {
                        text = String.Format(_DeviceWidget.Context.ResourceProvider.GetString(label), range1.ToString("R"), range2.ToString("R"), labelItem.Value.ToString().Trim());
                    }
                }
                else
                {
                    text = String.Format(_DeviceWidget.Context.ResourceProvider.GetString(label), range1.ToString("R"), range2.ToString("R"), unitItem.CurrentEnumDataValue.ToString());
                }

                // In every call here ControlName receives the same string as label. A control that
                // is not a ProLinkStaticTextBlock is skipped.
                ProLinkStaticTextBlock controlLabel = _DeviceWidget.GetControl(ControlName) as ProLinkStaticTextBlock;
                if(controlLabel != null)
                    controlLabel.SetLabelText(text);
            }
        }
    }
}
