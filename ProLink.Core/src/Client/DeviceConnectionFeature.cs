/*
 * Enables a feature when the device's connection type contains this feature's value string as a
 * substring.
 */
using System;
using System.Collections.Generic;

namespace ProLink.Core.Client
{
    public class DeviceConnectionFeature : FeatureBase, IFeature
    {
        public DeviceConnectionFeature(String value, ClientNDDADevice device)
            : base(value, device)
        {
        }
        public Dictionary<String, Object> OldValueDic { get; set; }
        public Dictionary<String, Object> CurrentValueDic { get; set; }
        /// <summary>
        /// The test is ordinal and case-sensitive, and name is ignored, so a value of "tcp" matches
        /// any connection type containing "tcp".
        /// </summary>
        public Boolean IsFeatureEnabled(string name)
        {
            return _Device.Identity.ConnectionType.Contains(value);//Return true if connection type contains value else false
        }
    }
}
