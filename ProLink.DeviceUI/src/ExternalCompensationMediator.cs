/*
 * Enables or disables the FlowCalibrationPressure input so that it matches the device's
 * EnabledPressureCompensation value. The check runs after subscribing, before each read, and
 * whenever that compensation value changes. It only goes ahead when the device has the licence or
 * feature flag needed for its type code. Otherwise the input's enabled state is left as it is.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class ExternalCompensationMediator : WidgetMediatorBase
    {
        public ExternalCompensationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            CheckCompensationEnabled();
        }

        /// <summary>
        /// Rechecks before every read, so the input's state is already right when the read results
        /// arrive.
        /// </summary>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            CheckCompensationEnabled();
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "EnabledPressureCompensation")  
            {
                CheckCompensationEnabled();
            }
        }
        /// <summary>
        /// Returns early without a device. From there, all the work happens in
        /// GasLinearizationForGen5.
        /// </summary>
        public void CheckCompensationEnabled()
        {
            if (Device == null)
                return;

            GasLinearizationForGen5();

            }
        /// <summary>
        /// The listed type codes need a temporary or permanent gas-linearization licence flag. Any
        /// other type needs the GasLinearization flag or the Gen5 feature-key flag. Without the
        /// required flag, nothing changes.
        /// </summary>
        private void GasLinearizationForGen5()
        {
            if (Device != null && Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 72 || Device.Identity.DeviceTypeCode == 73
                || Device.Identity.DeviceTypeCode == 75 || Device.Identity.DeviceTypeCode == 74 || Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 78 || Device.Identity.DeviceTypeCode == 73 ||
                Device.Identity.DeviceTypeCode == 71|| Device.Identity.DeviceTypeCode == 79 || Device.Identity.DeviceTypeCode == 82)
            {
                if (Device.IsFeatureEnabled("IsGasLinearizationTemporarlyLicensed") || Device.IsFeatureEnabled("IsGasLinearizationPermanentlyLicensed"))
                {
                    PressureEnableForPwl();
                }
            }
            else
            {
                if (Device.IsFeatureEnabled("GasLinearization") || Device.IsFeatureEnabled("IsGen5FeatureKeyBitEnabled"))
                {
                    PressureEnableForPwl();
                }
            }
        }

        private void PressureEnableForPwl()
        {
            // Reads the compensation flag from the device and copies it straight to the input. For
            // example, false greys out FlowCalibrationPressure.
            var pwl = Device.ReadValue<bool>("EnabledPressureCompensation");
            var item = _DeviceWidget.GetItem("FlowCalibrationPressure");
            if (item != null)
            {
                item.Enabled = pwl;
            }
        }
    }
}
