/*
 * For device type codes 36 and 361, ties the frequency output mode field to the channel B and C
 * assignments, running after each read and after subscription. When both assignments read 1, the
 * field is enabled and its "Single" choice removed. Otherwise the field is disabled and "Single"
 * is restored.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public class FrequencyOutputModeMediator : WidgetMediatorBase
    {
        private readonly string CHBASGMNT = "OutputChannelBTypeAssignment";
        private readonly string CHCASGMNT = "OutputChannelCTypeAssignment";
        private readonly string FREQOPMODE = "FrequencyOutputMode";
        private readonly string SINGLE = "Single";

        public FrequencyOutputModeMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) :
            base(name, dataConfiguration, widgetDefinition)
        { }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            EnableorDisableFreqOutputMode();
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            this.EnableorDisableFreqOutputMode();
        }

        private void EnableorDisableFreqOutputMode()
        {
            // Other device types leave the field untouched.
            if (Device.Identity.DeviceTypeCode == 36 || Device.Identity.DeviceTypeCode == 361)
            {
                var iosettings = Device.ReadValue<int>(CHBASGMNT);
                var iosettingsCValue = Device.ReadValue<int>(CHCASGMNT);
                if (_DeviceWidget.GetItem(FREQOPMODE) is EnumDataItem usrOutputMode)
                {
                    EnumItem enmitem = usrOutputMode.GetEnumItem(SINGLE);
                    if (iosettingsCValue == 1 && iosettings == 1)
                    {
                        _DeviceWidget.EnableItem(FREQOPMODE);
                        // The Contains checks keep repeated runs stable: "Single" is removed only
                        // when present and added back only when absent, so the list never holds it
                        // twice.
                        if (usrOutputMode.Enumeration.Contains(enmitem))
                        {
                            usrOutputMode.RemoveEnumItem(enmitem);
                        }
                    }
                    else
                    {
                        _DeviceWidget.DisableItem(FREQOPMODE);
                        if (!usrOutputMode.Enumeration.Contains(enmitem))
                        {
                            usrOutputMode.AddEnumItem("Single");
                        }
                    }
                }
            }
        }
    }
}
