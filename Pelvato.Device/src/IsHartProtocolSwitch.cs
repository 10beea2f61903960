using ProLink.Core;
using ProLink.Core.Client;
using System.Collections.Generic;

namespace Pelvato.Device
{
    /// <summary>
    /// Feature to check for slave capable of Hart protocol switch.
    /// </summary>
    public class IsHartProtocolSwitch : FeatureBase, IFeature
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IsHartProtocolSwitch"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="device">The device.</param>
        public IsHartProtocolSwitch(string value, ClientNDDADevice device)
            : base(value, device)
        {
        }

        /// <summary>
        /// Determines whether [is feature enabled] [the specified name].
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>
        /// true if HART5 firmware revision is greater than or equal to 126
        /// </returns>
        public bool IsFeatureEnabled(string name)
        {
            {
                // Enabled when the reported software revision is 126 or higher; a missing device
                // disables it.
                if (_Device != null) 
                {
                    if (_Device.Identity.SoftwareRevision >= 126)
                    {
                        return true;
                    }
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
