/*
 * Adjusts an informational-parameters widget to the device's state. It locks or unlocks the
 * transmitter date and time entries, and before each read it picks the label shown on the core
 * processor group. DeviceValueChanged reruns the lock decision on every device value change, after
 * the base class has handled it. BeforeReadItems chooses among four label keys using feature
 * flags, the device type code, the attached core's type code and a comm-failure flag. It consults
 * NotApplicableDevices to skip relabelling for some device types.
 */
namespace ProLink.DeviceUI
{
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.Configuration;
    using ProLink.Core.UI;
    using ProLink.Controls;


    public class InformationalParameters_5700Mediator : WidgetMediatorBase, IWidgetMediator
    {
        public InformationalParameters_5700Mediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }


        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // The control may be missing from the layout, so both branches below check it for null
            // before changing it.
            IProLinkControl control = _DeviceWidget.GetControl("SMDateTime");

            // Date and time are locked only when the custody transfer feature is licensed and
            // write protection is on. Any other combination re-enables them, so the lock lifts as
            // soon as either condition clears.
            if (Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed") && _DeviceWidget.Device.WriteProtectionErrorMessage.IsWriteProtectionEnabled)
            {
                _DeviceWidget.DisableItems(new string[] { "TransmitterDate", "TransmitterTime" });

                if (control != null)
                    _DeviceWidget.DisableControl(control);

            }
            else
            {
                _DeviceWidget.EnableItems(new string[] { "TransmitterDate", "TransmitterTime" });

                if (control != null)
                    _DeviceWidget.EnableControl(control);

            }
        }

        /// <summary>
        /// Returns true for exactly ten device type codes. BeforeReadItems uses this only in its
        /// first branch, where a true result leaves the group label unchanged instead of applying
        /// 800ECPLabel.
        /// </summary>
        public bool NotApplicableDevices()
        {
            int Nameplatecode = this.Device.Identity.DeviceTypeCode;
            switch (Nameplatecode)
            {
                case 22:
                case 23:
                case 52:
                case 53:
                case 54:
                case 55:
                case 57:
                case 58:
                case 59:
                case 61:
                    return true;
            }
            return false;
        }
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);

            IProLinkControl control = _DeviceWidget.GetControl("LayoutCoreProcessorWidget");          
           // This read happens before the group null check, so it runs on every read cycle even
           // when the widget has no core processor group.
           uint attachedCoreProcessorType = this.Device.ReadValue<uint>("DeviceTypeCodeForAttachedCore");
            ProLinkGroupControl group = control as ProLinkGroupControl;
            if (group != null)
            {
                // Simulation or offline mode takes precedence over the type checks. A device with
                // type code 76 and attached core 77 gets 800ECPLabel when simulated or offline,
                // and 824ACPLabel only when online.
                if ((this.Device.IsFeatureEnabled("IsEnhancedCoreConnected") && !(this.Device.Identity.DeviceTypeCode == 76 && attachedCoreProcessorType == 77)) || this.Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
                {
                    if (!NotApplicableDevices())
                    {
                        group.SetLabel("800ECPLabel");
                        // The resolved text is stored on the group's definition as well as set on
                        // the control by key, and each branch below repeats the same pair of
                        // steps.
                        group.Definition.Label = _DeviceWidget.ResourceProvider.GetString("800ECPLabel");
                    }
                    return;
                }
                else
                {
                    if (this.Device.Identity.DeviceTypeCode == 76 && attachedCoreProcessorType == 77)
                    {
                        group.SetLabel("824ACPLabel");
                        group.Definition.Label = _DeviceWidget.ResourceProvider.GetString("824ACPLabel");

                        return;
                    }
                    else
                    {
                        // With no enhanced core and no 76/77 pairing, the comm-failure flag picks
                        // NoCoreProcessor when true and 700CPLabel when false.
                        bool isCommFailure = Device.ReadValue<bool>("7_SensorXmtrCommFailure");
                        group.SetLabel(isCommFailure ? "NoCoreProcessor" : "700CPLabel");
                        group.Definition.Label = isCommFailure ?  _DeviceWidget.ResourceProvider.GetString("NoCoreProcessor") : _DeviceWidget.ResourceProvider.GetString("700CPLabel");
                    }
                }
            }
        }
    }
}
