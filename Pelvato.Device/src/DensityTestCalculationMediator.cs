/*
 * Drives the density test calculation screen. It hides two controls at subscription and seeds
 * temperature defaults while the temperature value is still empty. It keeps the "TempUnit" text
 * block in step with the temperature unit item, using each item's hot flag.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace Pelvato.Device
{
    public class DensityTestCalculationMediator : WidgetMediatorBase
    {
        public DensityTestCalculationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // Both controls are hidden once at subscription; nothing in this class shows them
            // again.
            this._DeviceWidget.GetControl("ProcessDensityCalculationUnit").Visible = false;
            this._DeviceWidget.GetControl("DensTest").Visible = false;
        }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            // Runs only while the temperature value item holds null, as before the first entry. It
            // seeds 0.0 and unit 32, then copies the unit item's Text into the "TempUnit" label.
            if (this._DeviceWidget.GetItem("TestCalTemperatureValue_Screen").Value == null)
            {
                this._DeviceWidget.SetValue("TestCalTemperatureValue_Screen", 0.0);
                this._DeviceWidget.SetValue("TestTemperatureUnit_Screen", 32);

                ProLinkStaticTextBlock staticText = this._DeviceWidget.GetControl("TempUnit") as ProLinkStaticTextBlock;
                var textval = _DeviceWidget.GetItem("TestTemperatureUnit_Screen").Text;
                staticText.SetLabelText(textval);
            }
        }


        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // A unit change updates the label only when the unit item is hot. Its hot flag is then
            // cleared once the label shows the current enum text.
            if (eventArgs.Item.Name == "TestTemperatureUnit_Screen")
            {
                if (eventArgs.Item.IsHot)
                {
                    ProLinkStaticTextBlock staticText = this._DeviceWidget.GetControl("TempUnit") as ProLinkStaticTextBlock;
                    EnumDataItem enumDataItem = this._DeviceWidget.GetItem("TestTemperatureUnit_Screen") as EnumDataItem;
                    staticText.SetLabelText(enumDataItem.CurrentEnumDataValue.Text);
                    this._DeviceWidget.ClearHotItem("TestTemperatureUnit_Screen");
                }
            }
            else
            {
                // Edits to the temperature value are marked hot rather than applied to a label.
                if (eventArgs.Item.Name == "TestCalTemperatureValue_Screen")
                {
                    DataItem dataItem = this._DeviceWidget.GetItem("TestCalTemperatureValue_Screen");
                    this._DeviceWidget.SetHotItem("TestCalTemperatureValue_Screen");
                }
            }
        }
    }
}
