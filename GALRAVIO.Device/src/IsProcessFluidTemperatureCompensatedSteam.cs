/*
 * Keeps a flag that is true while the device's process fluid code is 2 or 3. On devices whose
 * configuration defines "ProcessFluid", the constructor wires three sources to this flag: a
 * data-change subscription registered with the device, an initial read in Initialize, and a value
 * container's ValueChanged event. Whichever source reports last sets the flag. Without the tag
 * nothing is wired, and the flag stays false.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GALRAVIO.Device
{
    public class IsProcessFluidTemperatureCompensatedSteam : FeatureBase, IFeature
    {
        #region Variables / Properties

        private Boolean isprocfluid;
        /// <summary>
        /// Created only when the configuration defines "ProcessFluid"; it stays null otherwise.
        /// </summary>
        private readonly DeviceDataChangeSubscription _Subscription;

        #region Dictionary Properties
        public Dictionary<string, object> OldValueDic { get; set; }

        public Dictionary<string, object> CurrentValueDic { get; set; }

        #endregion

        #endregion

        /// <summary>
        /// Records conversion failures raised in the subscription handler.
        /// </summary>
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public IsProcessFluidTemperatureCompensatedSteam(string value, ClientNDDADevice device)
            : base(value, device)
        {
            if (device.NDDADeviceConfiguration.GetDataItemTag("ProcessFluid") != null)
            {
                // The subscription watches only "ProcessFluid". The handler is attached before
                // Subscribe, and the subscription is then handed to the device with
                // AddSubscription.
                _Subscription = new DeviceDataChangeSubscription(device);
                _Subscription.AddItem(new Item("ProcessFluid"));
                _Subscription.DeviceSubscriptionEvent += Subscription_DeviceSubscriptionEvent;
                _Subscription.Subscribe();

                device.AddSubscription(_Subscription);

                Initialize();

                // A second path: the device's value container for the same item raises
                // ValueChanged, which updates the flag as well.
                IValueContainer processFluid = _Device.GetOrCreateValueContainer("ProcessFluid");
                if (processFluid != null)
                    processFluid.ValueChanged += ProcessFluidContainer_ValueChanged;
            }
        }

        void ProcessFluidContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            // A null value leaves the flag unchanged. Here, a conversion failure is not caught,
            // unlike in the subscription handler.
            if (args.Value != null)
            {
                // Convert.ToInt16 throws on non-numeric text or values outside -32768 to 32767.
                // For example, 3 gives true and 1 gives false.
                int ProcFluid = Convert.ToInt16(args.Value);
                if ((ProcFluid == 2) || (ProcFluid == 3))
                {
                    this.isprocfluid = true;
                }
                else
                {
                    this.isprocfluid = false;
                }
            }
        }

        void Subscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            // Events without a result collection, or without a "ProcessFluid" entry, are ignored.
            if (eventArgs != null && eventArgs.ItemValueResultCollection != null && eventArgs.ItemValueResultCollection.Contains("ProcessFluid"))
            {
                    var itemValueResult = eventArgs.ItemValueResultCollection["ProcessFluid"];
                    // A value that fails to convert is logged, and the flag keeps its previous
                    // state.
                    try
                    {
                        int ProcFluid = Convert.ToInt16(itemValueResult.Value);
                        if ((ProcFluid == 2) || (ProcFluid == 3))
                        {
                            this.isprocfluid = true;
                        }
                        else
                        {
                            this.isprocfluid = false;
                        }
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
            StatusCode statusCode = StatusCode.Good;

            // Prefers a value already read on load, if one is present and not null. Otherwise it
            // falls back to a direct device read, whose status decides whether the value is used.
            if (_Device.DataSource.ReadonLoadValueResultCollection != null && _Device.DataSource.ReadonLoadValueResultCollection.Contains("ProcessFluid") && _Device.DataSource.ReadonLoadValueResultCollection["ProcessFluid"].Value != null)
            {
                parameterValue = _Device.DataSource.ReadonLoadValueResultCollection["ProcessFluid"].Value;
            }
            else
            {
                statusCode = _Device.Read("ProcessFluid", out parameterValue);
            }

            // A bad status or a null value leaves the flag at its current state, which is false on
            // first construction.
            if (StatusCode.IsGood(statusCode))
            {
                if (parameterValue != null)
                {
                    int ProcFluid = Convert.ToInt16(parameterValue);
                    if ((ProcFluid == 2) || (ProcFluid == 3))
                    {
                        this.isprocfluid = true;
                    }
                    else
                    {
                        this.isprocfluid = false;
                    }
                }
            }
        }

        public Boolean IsFeatureEnabled(string name)
        {
            return isprocfluid;
        }
    }
}
