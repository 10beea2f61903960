/*
 * Tracks the device's TotalizerConfiguration item as a 16-bit code and answers feature-name
 * queries against it. The constructor registers a change subscription with the device, reads an
 * initial value through Initialize, and then listens to the item's value container. After setup,
 * the subscription handler and the container handler can both overwrite the code, and the last
 * value written wins. IsFeatureEnabled only compares the requested name with the current code, so
 * its answer follows whichever source wrote most recently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using System.Windows.Forms;

namespace GALRAVIO.Device
{
    public class TotalizerControlFlow : FeatureBase, IFeature
    {
        #region Variables / Properties

        /// <summary>
        /// Defaults to 0, which matches no totalizer name, until one of the three sources writes a
        /// value.
        /// </summary>
        private Int16 TotalizerControlCode;
        private readonly DeviceDataChangeSubscription _Subscription;
         #region Dictionary Properties
         public Dictionary<string, object> OldValueDic { get; set; }
         public Dictionary<string, object> CurrentValueDic { get; set; }

        #endregion

        #endregion

        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public TotalizerControlFlow(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // If the configuration lacks TotalizerConfiguration, the code stays 0 and every
            // totalizer name reports false.
            if (device.NDDADeviceConfiguration.GetDataItemTag("TotalizerConfiguration") != null)
            {
                // The code is kept current from the subscription, the initial read and the value
                // container.
                _Subscription = new DeviceDataChangeSubscription(device);
                _Subscription.AddItem(new Item("TotalizerConfiguration"));
                // The handler is attached before Subscribe is called, so it is in place before the
                // subscription starts.
                _Subscription.DeviceSubscriptionEvent += Subscription_DeviceSubscriptionEvent;
                _Subscription.Subscribe();

                device.AddSubscription(_Subscription);

                // Initialize runs after the subscription is set up and covers the value that
                // exists before any change event arrives.
                Initialize();

                IValueContainer totalizerConfigurationContainer = _Device.GetOrCreateValueContainer("TotalizerConfiguration");
                if (totalizerConfigurationContainer != null)
                    totalizerConfigurationContainer.ValueChanged += TotalizerConfigurationContainer_ValueChanged;
            }
        }

        /// <summary>
        /// Convert.ToInt16 takes any convertible value, so the string "3" becomes 3. A value above
        /// 32767 raises OverflowException, and this handler does not catch it.
        /// </summary>
        void TotalizerConfigurationContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args.Value != null)
            {
                // Null values are ignored, keeping the previous code.
                this.TotalizerControlCode = Convert.ToInt16(args.Value);
            }
        }

        void Subscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // A null argument, a null collection or a missing item leaves the code unchanged.
            if (eventArgs != null && eventArgs.ItemValueResultCollection != null && eventArgs.ItemValueResultCollection.Contains("TotalizerConfiguration"))
            {
                    var itemValueResult = eventArgs.ItemValueResultCollection["TotalizerConfiguration"];
                    // An unconvertible value is logged and the previous code is kept.
                    try
                    {
                        // Convert.ToInt16 rounds fractional values to the nearest even number, so
                        // 3.6 becomes 4 and 2.5 becomes 2.
                        TotalizerControlCode = Convert.ToInt16(itemValueResult.Value);
                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception Captured", ex);
                }
            }
        }

        private void Initialize()
        {
            Object parameterValue = null;
            // Starting at Good lets a load-time value pass the status check below without a device
            // read.
            StatusCode statusCode = StatusCode.Good;

            // Uses the load-time value when available, otherwise reads the device; a bad status or
            // null leaves the code unchanged.
            if (_Device.DataSource.ReadonLoadValueResultCollection != null && _Device.DataSource.ReadonLoadValueResultCollection.Contains("TotalizerConfiguration") && _Device.DataSource.ReadonLoadValueResultCollection["TotalizerConfiguration"].Value != null)
            {
                parameterValue = _Device.DataSource.ReadonLoadValueResultCollection["TotalizerConfiguration"].Value;
            }
            else
            {
                statusCode = _Device.Read("TotalizerConfiguration", out parameterValue);
            }

            // When the device read returns a bad status, the value it returned is discarded.
            if (StatusCode.IsGood(statusCode))
            {
                if (parameterValue != null)
                {
                    TotalizerControlCode = Convert.ToInt16(parameterValue);
                }
            } 
        }

        /// <summary>
        /// Name matching is exact and case-sensitive, so with code 3 "IsMassFlowTotalizer" returns
        /// true and "ismassflowtotalizer" returns false. A single code matches at most one name.
        /// </summary>
        public Boolean IsFeatureEnabled(string name)
        {
            // Maps the code to a totalizer name: 1 volume, 2 velocity, 3 mass, 4 corrected volume.
            // Unknown names or codes, including 0, give false.
            if (name == "IsMassFlowTotalizer" && TotalizerControlCode == 3)
                return true;
            else if (name == "IsVolumeFlowTotalizer" && TotalizerControlCode == 1)
                return true;
            else if (name == "IsVelocityFlowTotalizer" && TotalizerControlCode == 2)
                return true;
            else if (name == "IsCorrectedVolumeFlowTotalizer" && TotalizerControlCode == 4)
                return true;
            else
                return false;
        }
    }
}
