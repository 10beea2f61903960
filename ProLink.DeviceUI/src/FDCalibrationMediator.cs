/*
 * For device type code 21 only, hides one of two density calibration items after each read and
 * also unsubscribes it, depending on HART support and software revision. Non-HART devices and HART
 * devices below revision 30 lose the FD calibration item; HART devices at revision 30 or later
 * lose the K3 item instead. Example: revision 29 hides DensityFDCalibration, and revision 30 hides
 * DensityK3. The subscription overrides only call the base.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    public class FDCalibrationMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public FDCalibrationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();         
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            if (Device.Identity.DeviceTypeCode == 21)
            {
                if (Device.IsFeatureEnabled("IsHart"))
                {
                    if (Device.Identity.SoftwareRevision < 30)
                    {
                        _DeviceWidget.HideItem("DensityFDCalibration");
                        _DeviceWidget.UnsubscribeItem("DensityFDCalibration");
                    }
                    else
                    {
                        _DeviceWidget.HideItem("DensityK3");
                        _DeviceWidget.UnsubscribeItem("DensityK3");
                    }
                }
                else
                {
                    _DeviceWidget.HideItem("DensityFDCalibration");
                    _DeviceWidget.UnsubscribeItem("DensityFDCalibration");
                }
            }
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
        }

    }

} // end namespace
