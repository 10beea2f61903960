/*
 * Builds the density label on the optimize signal processing screen and picks the choice list for
 * FilterAdjustDensity_Screen from the fixed process density unit. The label is rebuilt after each
 * read and after each device value change. The choice list is attached at subscription start and
 * again on each device value change, and for the units it handles, the item's value is reset to
 * match the chosen list.
 */
using System;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    internal class OptimizeSignalProcessingMediator : WidgetMediatorBase
    {
        public OptimizeSignalProcessingMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object @source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            SetProcessDensityLabel();
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            AtttachEnumeration();
        }
        
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // This runs on every device value change. For the unit codes that attach a list, it
            // therefore reattaches that list and resets the value, replacing any selection made on
            // screen.
            AtttachEnumeration();
            SetProcessDensityLabel();
        }

        public void SetProcessDensityLabel()
        {
            DataItem baseDensity = _DeviceWidget.GetItem("FixedProcessDensity");
            EnumDataItem enumDataItem = _DeviceWidget.GetItem("FixedProcessDensityUnits") as EnumDataItem;

            // The label is built only when the density item exists and has a value. The unit item
            // is read as an enumeration, so its current enum text goes into the label rather than
            // its raw code.
            if (baseDensity != null && baseDensity.Value != null)
            {
                // The resource string is used as a format string, with the density value as
                // argument 0 and the unit text as argument 1.
                string labelText =
                    String.Format(
                        _DeviceWidget.Context.ResourceProvider.GetString("FixedProcessDensityValue"),
                        baseDensity.Value, enumDataItem.CurrentEnumDataValue);
                ProLinkStaticTextBlock staticTextBlock =
                    _DeviceWidget.GetControl("FixedProcessDensityValue") as ProLinkStaticTextBlock;
                staticTextBlock.SetLabelText(labelText);
            }
        }

        public void AtttachEnumeration()
        {
            EnumDataItem densityItem = _DeviceWidget.GetItem("FilterAdjustDensity_Screen") as EnumDataItem;
            // Both enumerations are looked up before the unit item is checked, so they are fetched
            // even when that item is absent.
            EnumerationDefinition densityEnum = ((ProLink.Core.Device)(Device)).NDDADeviceConfiguration.GetEnumeration("FilterAdjustDensityEnumeration");
            EnumerationDefinition densitySIEnum = ((ProLink.Core.Device)(Device)).NDDADeviceConfiguration.GetEnumeration("FilterAdjustDensitySIEnumeration");
            DataItem density = _DeviceWidget.GetItem("FixedProcessDensityUnits");
            if (density != null)
            {
                // Convert.ToInt16 turns a null value into 0. It throws for non-numeric text or for
                // values outside the short range.
                switch (Convert.ToInt16(density.Value))
                {
                    // These three metric units (g/cm3, kg/m3 and g/L) select the SI list and set
                    // the value to 40.
                    case ((int)NDDA_Engg_UNITS_CODE.GRAM_PER_CUBIC_CENTIMETER):
                    case ((int)NDDA_Engg_UNITS_CODE.KG_PER_M3):
                    case ((int)NDDA_Engg_UNITS_CODE.GRAM_PER_LITER):
                        densityItem.AttachEnumeration(densitySIEnum);
                        _DeviceWidget.SetValue("FilterAdjustDensity_Screen", 40);
                        break;
                    // below are the cases to  handle Embedded RMS models in which the enum value should be 20 text//"0.105 to 10.381 g/cm3"
                    case ((int)NDDA_Engg_UNITS_CODE.POUND_PER_CUBIC_FT):
                    case ((int)NDDA_Engg_UNITS_CODE.POUND_PER_CUBIC_INCH):
                        densityItem.AttachEnumeration(densityEnum);
                        _DeviceWidget.SetValue("FilterAdjustDensity_Screen", 20);
                        break;
                    // These units, and any code not listed, leave both the list and the value
                    // unchanged.
                    case ((int)NDDA_Engg_UNITS_CODE.POUND_PER_GALLON_US):
                    case ((int)NDDA_Engg_UNITS_CODE.GRAM_PER_MILLILITER):
                    case ((int)NDDA_Engg_UNITS_CODE.KG_PER_LITER):
                        break;
                }
            }

        }
    }
}
