/*
 * Keeps the Pause, Resume and Reset controls of a device widget in step with device values.
 * InitializeSubscription reads the multiwell license flag once and caches it. AfterSubscribe uses
 * that cached flag to set Pause and Reset by FluidType. Every device value change re-reads
 * NOCInPauseMode and enables exactly one of Pause or Resume. If AfterSubscribe ran before
 * InitializeSubscription, the flag would still be false and the fluid-type branch would be
 * skipped.
 */
namespace ProLink.DeviceUI 
{
    using ProLink.Core.Client;
    using ProLink.Core;
    using System;
    using ProLink.Core.UI;

    public class ContinousMeasurementMediator : WidgetMediatorBase 
    {
        /// <summary>
        /// Cached license flag; it stays false until InitializeSubscription sets it.
        /// </summary>
        private bool _IsNOCMultiWellLicensed;
        public ContinousMeasurementMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            _IsNOCMultiWellLicensed = Device.IsFeatureEnabled("IsNOCMultiWellLicensed");
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Runs on every device value change, whichever item changed, so the pause controls
            // follow the device after each update.
            Customize();
        }
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            if (_IsNOCMultiWellLicensed == true)
            {
                EnumDataItem fluidType = _DeviceWidget.GetItem("FluidType") as EnumDataItem;

                // Compares the string form of the enum value. A null item or null value falls to
                // the else branch, which enables Reset without touching Pause.
                if (fluidType != null && fluidType.Value != null && (fluidType.Value.ToString() == "1" || fluidType.Value.ToString() == "3"))
                {
                    _DeviceWidget.SetControlState("Pause", false);
                    _DeviceWidget.SetControlState("Reset", false);
                }
                else
                {
                    _DeviceWidget.SetControlState("Reset", true);
                }

            } 
        }
        public void Customize()
        {
            bool noPause = Convert.ToBoolean(Device.ReadValue<int>("NOCInPauseMode"));
            // A nonzero integer converts to true. For example, 0 disables Resume and enables
            // Pause, while 1 or 2 does the reverse.
            if (Convert.ToBoolean(Device.ReadValue<int>("NOCInPauseMode")) == true)
            {
                _DeviceWidget.SetControlState("Pause", false);
                _DeviceWidget.SetControlState("Resume", true);
            }
            else
            {
                _DeviceWidget.SetControlState("Resume", false);
                _DeviceWidget.SetControlState("Pause", true);
            }
        }
    }
}
