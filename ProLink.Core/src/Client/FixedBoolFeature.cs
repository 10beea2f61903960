/*
 * Reports a boolean feature held as its configuration string, with one override for simulated or
 * offline devices.
 */
using System;
using System.Collections.Generic;

using ProLink.Core.Client;

namespace ProLink.Core.Client
{
    /// <summary>
    /// A service feature that always has the same value for the life of the application.
    /// </summary>
    public class FixedBoolFeature : FeatureBase, IFeature
    {
        public FixedBoolFeature(String value, ClientNDDADevice device)
            : base(value, device)
        {
        }

        /// <summary>
        /// Only the exact lowercase strings "true" and "false" convert, and anything else,
        /// including "True", gives false. The override stores "false" in value, so this instance
        /// then returns false for every name.
        /// </summary>
        public Boolean IsFeatureEnabled(string name)
        {
            if (name == "IsBasicMeterVerification" && _Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
            {
                value = "false";
            }
            return (value == "true" || value == "false") ? Convert.ToBoolean(value) : false;
        }
        public Dictionary<String, Object> OldValueDic { get; set; }
        public Dictionary<String, Object> CurrentValueDic { get; set; }
    }
}
