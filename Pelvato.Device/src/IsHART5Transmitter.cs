using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;

namespace Pelvato.Device
{
    /// <summary>
    /// Based on this item status, possible to differentiate the device type HART 5 or HART 7.
    /// </summary>
    public class IsHART5Transmitter : FeatureBase, IFeature
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IsHART5Transmitter"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="device">The device.</param>
        public IsHART5Transmitter(string value, ClientNDDADevice device)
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
                // Only device type code 58 is treated as HART 5; a missing device returns false.
                if (_Device != null)
                {
                    //For HART 5 tansmitter the value received is 58.
                    if (_Device.Identity.DeviceTypeCode == 58)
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
