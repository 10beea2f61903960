/*
 * Keeps three flags that tell whether the device's gross total unit code is in the volume, mass or
 * velocity family, and answers feature queries from them. When the device configuration has a
 * gross_total_units tag, the constructor subscribes to that item and reads its current value once
 * to set the flags. After that, two paths can update them: the subscription event, which reads the
 * value again from the device, and the value container's ValueChanged event, which uses the value
 * in its arguments. IsFeatureEnabled only reads the flags.
 */
using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using NLog;

namespace Pelvato.Device
{
    /// <summary>
    /// Feature reporting whether the selected gross total unit is a volume, mass or velocity unit
    /// </summary>
    public class IsGrossTotalUnit : FeatureBase, IFeature, IDisposable
    {
        /// <summary>
        /// When the unit changes, the flag of the new family is set and the other flags are cleared.
        /// </summary>
        private bool VolumeUnits;
        /// <summary>
        /// At most one of the three flags is true at any time. Initialize starts from all false and
        /// sets one, and each later update sets one and clears the other two. All three stay false
        /// until a listed code is seen.
        /// </summary>
        private bool MassFlowunit;
        private bool velocityUnit;
        private readonly object result;
        private readonly DeviceDataChangeSubscription _Subscription;
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }

        private readonly StatusCode statusCode = StatusCode.Bad;
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public IsGrossTotalUnit(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // The subscription is only made when the device configuration defines
            // gross_total_units; the value container is hooked up either way.
            if (device.NDDADeviceConfiguration.GetDataItemTag("gross_total_units") != null)
            {
                // The handler is attached before Subscribe is called, so any event raised from
                // then on reaches it.
                _Subscription = new DeviceDataChangeSubscription(device);
                _Subscription.AddItem(new Item("gross_total_units"));
                _Subscription.DeviceSubscriptionEvent += Subscription_DeviceSubscriptionEvent;
                _Subscription.Subscribe();
                device.AddSubscription(_Subscription);
                // Initialize runs once here, while every flag is still false, which is why it only
                // sets the matching flag and never clears the others. Without this call the flags
                // would stay false until the first change event.
                Initialize();
            }
            // The ValueChanged hookup is outside the tag check, so it is made even when no
            // subscription was created, as long as a container is returned.
            var gross_total_unitValue = _Device.GetOrCreateValueContainer("gross_total_units");
            if (gross_total_unitValue != null)
                gross_total_unitValue.ValueChanged += Gross_total_unitsContainer_ValueChanged;
        }

        private void Gross_total_unitsContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args.Value != null)
            {
                // Unit codes are sorted into families: 46, 41 and 247 are volume; 40, 42, 61, 62,
                // 63 and 64 are mass; 43, 44 and 112 are velocity. Any other code leaves every
                // flag as it is.
                switch (Convert.ToInt16(args.Value))
                {
                    case 46:
                    case 41:
                    case 247:
                        VolumeUnits = true;
                        MassFlowunit = false;
                        velocityUnit = false;
                        break;
                    case 40:
                    case 42:
                    case 63:
                    case 64:
                    case 62:
                    case 61:
                        MassFlowunit = true;
                        VolumeUnits = false;
                        velocityUnit = false;
                        break;
                    case 43:
                    case 44:
                    case 112:
                        velocityUnit = true;
                        VolumeUnits = false;
                        MassFlowunit = false;
                        break;
                }
            }
        }

        private void Initialize()
        {
            // The unit is read from the device during construction, so the flags have a starting
            // state before any change event arrives.
            var result = _Device.ReadValue<int>("gross_total_units");
            // This checks the local read before the switch below applies it.
            if (result != null)
            {
                switch (result)
                {
                    case 46:
                    case 41:
                    case 247:
                        VolumeUnits = true;
                        break;
                    case 40:
                    case 42:
                    case 63:
                    case 64:
                    case 62:
                    case 61:
                        MassFlowunit = true;
                        break;
                    case 43:
                    case 44:
                    case 112:
                        velocityUnit = true;
                        break;
                }
            }
        }

        private void Subscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // Only events whose result collection names gross_total_units are acted on. Other
            // events, null arguments and null collections are ignored.
            if (eventArgs != null && eventArgs.ItemValueResultCollection != null && eventArgs.ItemValueResultCollection.Contains("gross_total_units"))
            {
                // The new code is read back from the device rather than taken from the event's
                // result collection.
                var result = _Device.ReadValue<int>("gross_total_units");

                try
                {
                    // The same unit code table appears in three places; a change to one must be
                    // made in all of them.
                    switch (result)
                    {
                        case 46:
                        case 41:
                        case 247:
                            VolumeUnits = true;
                            MassFlowunit = false;
                            velocityUnit = false;
                            break;
                        case 40:
                        case 42:
                        case 63:
                        case 64:
                        case 62:
                        case 61:
                            MassFlowunit = true;
                            VolumeUnits = false;
                            velocityUnit = false;
                            break;
                        case 43:
                        case 44:
                        case 112:
                            velocityUnit = true;
                            VolumeUnits = false;
                            MassFlowunit = false;
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception inside the try is logged and not rethrown to the event source.
                    log.Error("Exception Captured", ex);
                }
            }
        }

        /// <summary>
        /// Maps a feature name to one flag. Any other name, including null, falls through the
        /// switch and yields false. For example, after unit code 112, "IsVelocityFlowUnits" returns
        /// true and "IsMassFlowUnits" returns false.
        /// </summary>
        public bool IsFeatureEnabled(string name)
        {
            bool result = false;
            switch (name)
            {
                case "IsVolumeFlowUnits":
                    result = VolumeUnits;
                    break;
                case "IsMassFlowUnits":
                    result = MassFlowunit;
                    break;
                case "IsVelocityFlowUnits":
                    result = velocityUnit;
                    break;
            }
            return result;
        }
    }
}
