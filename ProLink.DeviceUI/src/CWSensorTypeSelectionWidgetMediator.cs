/*
 * Mediator for a sensor-type selection widget that disables the "StraightTube" radio button on
 * devices whose type code is 23 or 24. The check runs when the subscription is initialized and
 * again after every read. After each read, the widget's hot items from the source "Screen" are
 * cleared.
 */
using ProLink.Core.Client;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    class CWSensorTypeSelectionWidgetMediator : WidgetMediatorBase, IWidgetMediator
    {
        public CWSensorTypeSelectionWidgetMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            DisableRadioButton();
            _DeviceWidget.ClearHotItemsBySource("Screen");
        }

        private void DisableRadioButton()
        {
            // Any other device type, a missing control, or a control that is not a
            // ProLinkRadioButton leaves the screen unchanged.
            if (Device.Identity.DeviceTypeCode == 23 || Device.Identity.DeviceTypeCode == 24)
            {
                var control = _DeviceWidget.GetControl("StraightTube");
                if (control != null)
                {
                    var radio = control as ProLink.Controls.ProLinkRadioButton;
                    if(radio != null)
                        _DeviceWidget.DisableControl(radio);
                }
            }
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            DisableRadioButton();
        }
    }
}
