/*
 * Builds the text for four viscosity range labels. Each range spans a consecutive pair of switch
 * points DEN_ViscRangeSwitch_0 to _4 and is shown with the dynamic viscosity unit. Each label is a
 * resource format string filled with the rounded lower and upper bounds and the unit text, then
 * written into a static text control. After reads and subscriptions all four labels are rebuilt.
 * On device changes, only the labels that use the changed switch point are rebuilt.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Infrastructure;
using System;
using System.Text;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    public class ViscosityRangeApplyingMediator : WidgetMediatorBase
    {
        public ViscosityRangeApplyingMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }


        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // Ranges share their boundaries: range n runs from switch n to switch n+1, so switch 1
            // is the upper bound of range 0 and the lower bound of range 1. The same resource key
            // is passed both as the format key and as the control name.
            SetRangeValues("DEN_ViscRangeSwitch_0", "DEN_ViscRangeSwitch_1", StringResources.VicosityRangescale0, StringResources.VicosityRangescale0, "DEN_DynamicViscosityUnits");
            SetRangeValues("DEN_ViscRangeSwitch_1", "DEN_ViscRangeSwitch_2", StringResources.VicosityRangescale1, StringResources.VicosityRangescale1, "DEN_DynamicViscosityUnits");
            SetRangeValues("DEN_ViscRangeSwitch_2", "DEN_ViscRangeSwitch_3", StringResources.VicosityRangescale2, StringResources.VicosityRangescale2, "DEN_DynamicViscosityUnits");
            SetRangeValues("DEN_ViscRangeSwitch_3", "DEN_ViscRangeSwitch_4", StringResources.VicosityRangescale3, StringResources.VicosityRangescale3, "DEN_DynamicViscosityUnits");
        }
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            SetRangeValues("DEN_ViscRangeSwitch_0", "DEN_ViscRangeSwitch_1", StringResources.VicosityRangescale0, StringResources.VicosityRangescale0, "DEN_DynamicViscosityUnits");
            SetRangeValues("DEN_ViscRangeSwitch_1", "DEN_ViscRangeSwitch_2", StringResources.VicosityRangescale1, StringResources.VicosityRangescale1, "DEN_DynamicViscosityUnits");
            SetRangeValues("DEN_ViscRangeSwitch_2", "DEN_ViscRangeSwitch_3", StringResources.VicosityRangescale2, StringResources.VicosityRangescale2, "DEN_DynamicViscosityUnits");
            SetRangeValues("DEN_ViscRangeSwitch_3", "DEN_ViscRangeSwitch_4", StringResources.VicosityRangescale3, StringResources.VicosityRangescale3, "DEN_DynamicViscosityUnits");
        }


        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // A change to an inner switch point (1 to 3) rebuilds two labels; for example,
            // DEN_ViscRangeSwitch_2 matches the second and third checks and updates ranges 1 and
            // 2. Switch 0 or 4 rebuilds one label. Changes to the unit items do not rebuild
            // anything here.
            if (eventArgs.Item.Name == "DEN_ViscRangeSwitch_0" || eventArgs.Item.Name == "DEN_ViscRangeSwitch_1")
            {
                SetRangeValues("DEN_ViscRangeSwitch_0", "DEN_ViscRangeSwitch_1", StringResources.VicosityRangescale0, StringResources.VicosityRangescale0, "DEN_DynamicViscosityUnits");
            }
            if (eventArgs.Item.Name == "DEN_ViscRangeSwitch_1" || eventArgs.Item.Name == "DEN_ViscRangeSwitch_2")
            {
                SetRangeValues("DEN_ViscRangeSwitch_1", "DEN_ViscRangeSwitch_2", StringResources.VicosityRangescale1, StringResources.VicosityRangescale1, "DEN_DynamicViscosityUnits");
            }
            if (eventArgs.Item.Name == "DEN_ViscRangeSwitch_2" || eventArgs.Item.Name == "DEN_ViscRangeSwitch_3")
            {
                SetRangeValues("DEN_ViscRangeSwitch_2", "DEN_ViscRangeSwitch_3", StringResources.VicosityRangescale2, StringResources.VicosityRangescale2, "DEN_DynamicViscosityUnits");
            }
            if (eventArgs.Item.Name == "DEN_ViscRangeSwitch_3" || eventArgs.Item.Name == "DEN_ViscRangeSwitch_4")
            {
                SetRangeValues("DEN_ViscRangeSwitch_3", "DEN_ViscRangeSwitch_4", StringResources.VicosityRangescale3, StringResources.VicosityRangescale3, "DEN_DynamicViscosityUnits");
            }
        }
        /// <summary>
        /// Range1 and Range2 name the device items for the lower and upper bounds, and label is the
        /// resource key of the format string. ControlName names the control to update, and unit
        /// names the enum item that supplies the unit.
        /// </summary>
        private void SetRangeValues(string Range1, string Range2, string label, string ControlName, string unit)
        {
            string vicosityRangeScalelabel = string.Empty;
            // Bounds come from the device rather than the widget and are rounded to three
            // decimals, so 12.34567 becomes 12.346. Formatting with "R" then prints that as
            // "12.346", with no padding to three places.
            double firstRangeValue = this.Device.ReadValue<double>(Range1);
            firstRangeValue = Math.Round(firstRangeValue, 3);

            double secondRangeValue = this.Device.ReadValue<double>(Range2);
            secondRangeValue = Math.Round(secondRangeValue, 3);


            EnumDataItem dataItem = this._DeviceWidget.GetItem(unit) as EnumDataItem;

            // If the unit item is missing, is not an EnumDataItem, or has no current enum value or
            // value, nothing is written and the control keeps its previous text.
            if (dataItem != null && dataItem.CurrentEnumDataValue != null && dataItem.Value != null)
            {
                // Unit code 253 takes its text from DEN_DynViscSpecialUnitLabel, trimmed. If that
                // item or its value is missing, the label stays an empty string, and the control
                // is still set to empty.
                if (dataItem.Value.ToString() == "253")
                {

                    DataItem modifiedStringdataitem = this._DeviceWidget.GetItem("DEN_DynViscSpecialUnitLabel");
                    if (modifiedStringdataitem != null && modifiedStringdataitem.Value != null)
                    {
                        // The resource format receives the lower bound, the upper bound and the
                        // unit text as arguments 0, 1 and 2.
                        vicosityRangeScalelabel = string.Format(this._DeviceWidget.Context.ResourceProvider.GetString(label), firstRangeValue.ToString("R"), secondRangeValue.ToString("R"), modifiedStringdataitem.Value.ToString().Trim());
                    }
                }
                else
                {

                    vicosityRangeScalelabel = string.Format(this._DeviceWidget.Context.ResourceProvider.GetString(label), firstRangeValue.ToString("R"), secondRangeValue.ToString("R"), dataItem.CurrentEnumDataValue.ToString());
                }
                IProLinkControl iControl = this._DeviceWidget.GetControl(ControlName);
                // Only a ProLinkStaticTextBlock is updated; a missing control or one of another
                // type is skipped.
                ProLinkStaticTextBlock readiControl = iControl as ProLinkStaticTextBlock;
                if (readiControl != null)
                {
                    readiControl.SetLabelText(vicosityRangeScalelabel);
                }
            }
        }
    }
}
