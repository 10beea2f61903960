using ProLink.Core;
using ProLink.Core.Client;

namespace Pelvato.Device
{
    /// <summary>
    /// Reports whether the liquid is user defined, from the monitored mv_liquid value, so liquid
    /// items can be shown or hidden.
    /// </summary>
    public class IsUserDefinedLiquid : FeatureBase, IFeature
    {
        private int mv_liquid;

        /// <summary>
        /// Initializes a new instance of the <see cref="IsUserDefinedLiquid"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="device">The device.</param>
        public IsUserDefinedLiquid(string value, ClientNDDADevice device)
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
            AddMonitoredItemforRF("mv_liquid", "license_state_0", true);
        }

        protected override void OnMonitoredRFItemValueChanged(ItemValueCollection itemValueCollection)
        {
            //Response Code 2 or 3
            base.OnMonitoredItemValueChanged(itemValueCollection);
            if (itemValueCollection.Contains("mv_liquid")
                && itemValueCollection["mv_liquid"].Value != null)
            {
                // A failed parse resets mv_liquid to 0.
                int.TryParse(itemValueCollection["mv_liquid"].Value.ToString(), out mv_liquid);
            }
        }

        /// <summary>
        /// Determines whether [is feature enabled] [the specified name].
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>
        /// true if mv_liquid is 0
        /// </returns>
        public bool IsFeatureEnabled(string name)
        {

            return mv_liquid == (int)UserDefinedLiquid.True;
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
