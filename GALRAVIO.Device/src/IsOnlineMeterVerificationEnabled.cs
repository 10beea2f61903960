using ProLink.Core;
using ProLink.Core.Client;
using System.Collections.Generic;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Dynamic feature that enable a particular feature if online meter verification is supported
    /// </summary>
    public class IsOnlineMeterVerificationEnabled : FeatureBase, IFeature
    {
        /// <summary>
        /// Gets or sets the value for OldValueDic property.
        /// </summary>
        public Dictionary<string, object> OldValueDic { get; set; }
        
        /// <summary>
        /// Gets or sets the value for CurrentValueDic property.
        /// </summary>
        public Dictionary<string, object> CurrentValueDic { get; set; }       

        /// <summary>
        /// Initializes a new instance of the IsOnlineMeterVerificationEnabled class.
        /// </summary>
        /// <param name="value">Argument of the criteria</param>
        /// <param name="device">Reference to the device</param>
        public IsOnlineMeterVerificationEnabled(string value, ClientNDDADevice device)
            : base(value, device)
        {
        }
        
		/// <summary>
        /// Determines whether the specified feature is enabled.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>True if online meter verification is supported by the device</returns>
        public bool IsFeatureEnabled(string name)
        {
             // The device already computes this answer, so this rule only passes it through.
             return _Device.IsOnlineMVSupport;
        }
    }
}
