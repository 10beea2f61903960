/*
 * Adjusts the update-rate page after reads and device changes. When the licence is not valid, a
 * licence check disables the service and mode6 controls. A change to DSPMode checks the radio
 * button whose control name matches the current enumeration entry.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public class UpdateRateMediator : WidgetMediatorBase
    {


        public UpdateRateMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) :base(name, dataConfiguration,widgetDefinition) { }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // This runs on every read and only ever disables, so nothing here enables the controls
            // again once the licence becomes valid.
            ShowHideCntrl();
        }

        private void ShowHideCntrl()
        {
            //without the service license option, disable the service and mode6 controls.
            IProLinkControl item = null;
            // Without a valid VelledexService license, the service and mode6 choices stay visible
            // but cannot be selected.
            if (!Device.Context.LicenseService.IsValid("VelledexService"))
            {
                string[] controlsName = new string[] { "service", "mode6" };
                foreach (var controlName in controlsName)
                {
                    item = _DeviceWidget.GetControl(controlName);
                    if (item != null)
                        _DeviceWidget.DisableControl(item);
                }
            }
        }
        
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // The radio button's control name must equal the Name of the enumeration entry. A mode
            // with no such control leaves the buttons as they are.
            if (eventArgs.Item.Name == "DSPMode")
            {
                EnumDataItem dspMode = eventArgs.Item as EnumDataItem;
                ProLinkRadioButton widget = _DeviceWidget.GetControl(dspMode.CurrentEnumDataValue.Name) as ProLinkRadioButton;
                widget?.RadioButtonChecked(true);
            }
        }


    }
}
