using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;

namespace Pelvato.Device
{
    /// <summary>
    /// Feature class that is enabled when the PulseScale item definition value is "1",
    /// i.e. the pulse scaling is based on flow rate.
    /// </summary>
    public class IsPulseScaleBasedOnFlowRate : FeatureBase, IFeature
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IsPulseScaleBasedOnFlowRate"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="device">The device.</param>
        public IsPulseScaleBasedOnFlowRate(string value, ClientNDDADevice device)
            : base(value, device)
        {
        }

        /// <summary>
        /// Determines whether [is feature enabled] [the specified name].
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>
        ///   <c>true</c> if [is feature enabled] [the specified name]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsFeatureEnabled(string name)
        {
            {
                // Enabled only when the PulseScale definition value is exactly the string "1"; any
                // other text, including "01", disables it.
                ElementDefinition pulseScaleEleDef = _Device.GetDataItemDefinition("PulseScale");
                if (pulseScaleEleDef.Value == "1")
                {
                    return true;
                }
                return false;
            }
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
