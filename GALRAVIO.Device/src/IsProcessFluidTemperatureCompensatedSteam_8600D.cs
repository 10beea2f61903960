using System;
using ProLink.Core;
using ProLink.Core.Client;
using System.Collections.Generic;

namespace GALRAVIO.Device
{ /// <summary>
/// Dynamic Feature that is enabled when the process fluid is temperature compensated steam
/// </summary>
    public class IsProcessFluidTemperatureCompensatedSteam_8600D : FeatureBase, IFeature
    {
        #region IFeature properties
        /// <summary>
        /// Gets or sets the value for OldValueDic property.
        /// </summary>

        public Dictionary<string, object> OldValueDic { get; set; }

        /// <summary>
        /// Gets or sets the value for CurrentValueDic property.
        /// </summary>
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion IFeature properties  

        /// <summary>
        /// Store Process Fluid mode
        /// </summary>
        private bool isProcFluid;

        /// <summary>
        /// Initializes a new instance of the IsProcessFluidTemperatureCompensatedSteam_8600D class.
        /// </summary>
        /// <param name="value">Argument of the criteria</param>
        /// <param name="device">Reference to the device</param>
        public IsProcessFluidTemperatureCompensatedSteam_8600D(string value, ClientNDDADevice device)
                : base(value, device)
        {
            // Without a ProcessFluid tag in the device configuration, nothing is read or
            // subscribed, and the feature stays false.
            if (_Device.NDDADeviceConfiguration.GetDataItemTag("ProcessFluid") != null)
            {
                Initialize();
                // Subscribing after the initial read keeps the flag in step with later changes.
                IValueContainer processFluidContainer = _Device.GetOrCreateValueContainer("ProcessFluid");
                if (processFluidContainer != null)
                {
                    processFluidContainer.ValueChanged += ProcessFluidContainer_ValueChanged;
                }
            }
        }

        /// <summary>
        /// Handles the ValueChanged event of the ProcessFluidContainer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">The <see cref="ValueChangedEventArgs"/> instance containing the event data.</param>
        private void ProcessFluidContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            // A null change is ignored, so the last known state is kept.
            if (args.Value != null)
            {
                // Value 2 is taken to be temperature-compensated steam. Any other value clears the
                // flag.
                if (Convert.ToUInt16(args.Value) == 2)
                {
                    isProcFluid = true;
                }
                else
                {
                    isProcFluid = false;
                }
            }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            object processFluid = null;
            ProLink.Core.StatusCode status = StatusCode.Good;
            // Uses the cached load-time value when it is present, and otherwise reads from the
            // device.
            if ((_Device.DataSource.ReadonLoadValueResultCollection != null) &&
                        (_Device.DataSource.ReadonLoadValueResultCollection.Contains("ProcessFluid")) &&
                        (_Device.DataSource.ReadonLoadValueResultCollection["ProcessFluid"].Value != null))
            {
                processFluid = _Device.DataSource.ReadonLoadValueResultCollection["ProcessFluid"].Value;
            }
            else
            {
                status = _Device.Read("ProcessFluid", out processFluid);
            }
            // If the read fails or returns null, isProcFluid stays false.
            if (StatusCode.IsGood(status) && processFluid !=null)
            {
                if (Convert.ToUInt16(processFluid) == 2)
                {
                    isProcFluid = true;
                }
                else
                {
                    isProcFluid = false;
                }
            }
        }

        /// <summary>
        /// Determines whether the specified name is feature enabled.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>True if the process fluid is temperature compensated steam</returns>
        public bool IsFeatureEnabled(string name)
        {
            return isProcFluid;
        }
    }
}
