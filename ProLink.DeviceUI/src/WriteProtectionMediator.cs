/*
 * Chooses which write-protection control the page shows. Simulated or offline devices just show
 * EnableWriteProtection. Live devices run ShowHideCntrl both when the subscription is set up and
 * after each subscribe. ShowHideCntrl first probes the device through DisplayExist. It then shows
 * either the no-display switch alone, or a disabled regular switch (the HART switch on HART
 * devices) together with the reject message.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public class WriteProtectionMediator : WidgetMediatorBase
    {
        public WriteProtectionMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) :base(name, dataConfiguration,widgetDefinition) { }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                // show EnableWriteProtection.
                var item = _DeviceWidget.GetControl("EnableWriteProtection");
                if (item != null)
                    _DeviceWidget.ShowControl(item);
            }
            else 
            {
               ShowHideCntrl();
            }
        }

        private bool DisplayExist()//Qualify whether EnableWriteProtection_NoDisplay is originally.
        {
            object val;
            // The probe writes the value it read back to the device unchanged. A Good status
            // returns false, any other status returns true, and a missing value returns false, so
            // a device that accepts the write counts as having no display.
            _DeviceWidget.Device.Read("EnableWriteProtection_NoDisplay", out val);
            if (val != null)
            {
                if (_DeviceWidget.Device.Write("EnableWriteProtection_NoDisplay", val.ToString()) == StatusCode.Good)
                    return false;
                return true;
            }
            return false;
        }
        private void ShowHideCntrl()
        {
            var item1 = _DeviceWidget.GetControl("EnableWriteProtection_NoDisplay");
            var item2 = _DeviceWidget.GetControl("EnableWriteProtection");
            var item3 = _DeviceWidget.GetControl("WriteProtectRejectMessage");
            var item4 = _DeviceWidget.GetControl("HART_EnableWriteProtection");
           

            // The HART branch is used only when its control exists; otherwise the generic branch
            // needs both the no-display control and the regular control.
            if (Device.IsFeatureEnabled("IsHart") && item4 != null)
            {
                if (!DisplayExist())
                {
                    // When DisplayExist returns false, the no-display switch is the only visible
                    // choice and the reject message is hidden.
                    _DeviceWidget.HideControl(item3);   
                    _DeviceWidget.ShowControl(item1);
                    _DeviceWidget.HideControl(item2);
                    _DeviceWidget.HideControl(item4);
                }
                else
                {
                    // Otherwise, the HART switch is shown but disabled, with the reject message
                    // visible beside it.
                    _DeviceWidget.DisableControl(item4);
                    _DeviceWidget.HideControl(item2);
                    _DeviceWidget.ShowControl(item4);
                    _DeviceWidget.HideControl(item1);
                    _DeviceWidget.ShowControl(item3);
                }
            }
            else if (item1 != null && item2 != null)
            {
                if (!DisplayExist())
                {
                    _DeviceWidget.ShowControl(item1);
                    _DeviceWidget.HideControl(item2);
                    _DeviceWidget.HideControl(item3);
                    _DeviceWidget.HideControl(item4);

                }
                else
                {
                    _DeviceWidget.DisableControl(item2);
                    _DeviceWidget.HideControl(item4);
                    _DeviceWidget.ShowControl(item2);
                    _DeviceWidget.HideControl(item1);
                    _DeviceWidget.ShowControl(item3);
                }
            }
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // On live devices the probe, and with it the write-back, is repeated on every
            // subscribe event.
            if (!(Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline")))
                ShowHideCntrl();
        }


    }
}
