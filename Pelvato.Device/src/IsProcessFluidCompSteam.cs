using ProLink.Core;
using ProLink.Core.Client;

namespace Pelvato.Device
{
    /// <summary>
    /// This feature will monitor 'MV065' Process Fluid value
    /// so that DesiredCompensation item can be visible or not in the widget
    /// </summary>
    public class IsProcessFluidCompSteam : FeatureBase, IFeature
    {
        /// <summary>
        /// Last ProcessFluid value received; 0 until the first update arrives.
        /// </summary>
        private int processFluid;

        /// <summary>
        /// Initializes a new instance of the <see cref="IsProcessFluidCompSteam"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="device">The device.</param>
        public IsProcessFluidCompSteam(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            //Response Code 2 or 3
            AddMonitoredItemforRF("ProcessFluid", "license_state_0", true);
        }

        /// <summary>
        /// A value that fails to parse sets processFluid to 0 rather than keeping the previous
        /// value.
        /// </summary>
        protected override void OnMonitoredRFItemValueChanged(ItemValueCollection itemValueCollection)
        {
            //Response Code 2 or 3
            base.OnMonitoredItemValueChanged(itemValueCollection);
            if (itemValueCollection.Contains("ProcessFluid")
                && itemValueCollection["ProcessFluid"].Value != null)
            {
                int.TryParse(itemValueCollection["ProcessFluid"].Value.ToString(),out processFluid);
            }
        }

        /// <summary>
        /// Determines whether [is feature enabled] [the specified name].
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>
        /// true if process fluid value is Steam
        /// </returns>
        public bool IsFeatureEnabled(string name)
        {
            
            // Either steam compensation mode, mass or volume, enables the feature.
            return (processFluid == (int)ProcessFluidCompensation.MassCompSteam||processFluid == (int)ProcessFluidCompensation.VolumeCompSteam);
        }
        #region IFeature Members

        /// <summary>
        /// Gets or sets the old value DIC.
        /// </summary>
        /// <value>
        /// The old value DIC.
        /// </value>
        public System.Collections.Generic.Dictionary<string, object> OldValueDic
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the current value DIC.
        /// </summary>
        /// <value>
        /// The current value DIC.
        /// </value>
        public System.Collections.Generic.Dictionary<string, object> CurrentValueDic
        {
            get;
            set;
        }

        #endregion
    }
}
