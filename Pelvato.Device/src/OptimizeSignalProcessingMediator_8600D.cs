/*
 * Keeps a density filter choice and a density caption in step with the fixed process density
 * units. The filter's choice list is attached when subscriptions start and again on every device
 * change. The caption is rebuilt after each read and after each device change. Because every
 * device change runs AtttachEnumeration, the filter screen value is reset to the default for the
 * current units each time.
 */
using System;
using System.Text;
using ProLink.Controls;
using ProLink.DeviceUI;
using ProLink.Core;
using ProLink.Core.Client;
using System.Windows.Threading;
namespace Pelvato.Device
{
    class OptimizeSignalProcessingMediator_8600D : WidgetMediatorBase
    {
        public OptimizeSignalProcessingMediator_8600D(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }      

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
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
            AtttachEnumeration();
            SetProcessDensityLabel();
        }

        public void SetProcessDensityLabel()
        {
            DataItem Density = _DeviceWidget.GetItem("FixedProcessDensity");
            EnumDataItem Units = _DeviceWidget.GetItem("FixedProcessDensityUnits") as EnumDataItem;
            // The label is skipped while the density or its value is null. Otherwise the resource
            // string "FixedProcessDensityValue" is formatted with the density value as {0} and the
            // units item's current enum value as {1}. Units and the text control come from
            // as-casts and are not null-checked.
            if (Density != null && Density.Value != null)
            {
                string label = string.Format(_DeviceWidget.Context.ResourceProvider.GetString("FixedProcessDensityValue"), Density.Value, Units.CurrentEnumDataValue);
                (_DeviceWidget.GetControl("FixedProcessDensityValue") as ProLinkStaticTextBlock).SetLabelText(label);
            }
        }

        public void AtttachEnumeration()
        {
            EnumDataItem eselect = _DeviceWidget.GetItem("FilterAdjustDensity_Screen") as EnumDataItem;
            EnumerationDefinition eItem = Device.NDDADeviceConfiguration.GetEnumeration("FilterAdjustDensityEnumeration");
            EnumerationDefinition eItemSG = Device.NDDADeviceConfiguration.GetEnumeration("FilterAdjustDensitySIEnumeration");

            var units = _DeviceWidget.GetItem("FixedProcessDensityUnits");
            if (units != null)
            {
                // The units value is converted to a short and compared with unit codes.
                // Gram-per-cubic-centimetre, kilogram-per-cubic-metre and gram-per-litre attach
                // the "SI" enumeration and set the screen to 40. The two pound-based codes attach
                // the other enumeration and set it to 20. Any other code leaves the list and the
                // value unchanged.
                switch (Convert.ToInt16(units.Value))
                {
                    case ((int)NDDA_Engg_UNITS_CODE.GRAM_PER_CUBIC_CENTIMETER):
                    case ((int)NDDA_Engg_UNITS_CODE.KG_PER_M3):
                    case ((int)NDDA_Engg_UNITS_CODE.GRAM_PER_LITER):
                        eselect.AttachEnumeration(eItemSG);
                        _DeviceWidget.SetValue("FilterAdjustDensity_Screen", 40);
                        break;
                    case ((int)NDDA_Engg_UNITS_CODE.POUND_PER_CUBIC_FT):
                    case ((int)NDDA_Engg_UNITS_CODE.POUND_PER_CUBIC_INCH):
                        eselect.AttachEnumeration(eItem);
                        _DeviceWidget.SetValue("FilterAdjustDensity_Screen", 20);
                        break;
                }
            }
        }
    }
}
