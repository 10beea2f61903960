/*
 * Decides whether a feature applies by matching name/value pairs parsed from the feature's value
 * string against the connected device's identity entries. The feature name passed in plays no
 * part.
 */
using System;
using System.Collections.Generic;

namespace ProLink.Core.Client
{
    public class ConnectionPartialDictionaryMatchFeature : FeatureBase, IFeature
    {
        public ConnectionPartialDictionaryMatchFeature(String value, ClientNDDADevice device)
            : base(value, device)
        {
        }
        public Dictionary<String, Object> OldValueDic { get; set; }
        public Dictionary<String, Object> CurrentValueDic { get; set; }
        /// <summary>
        /// Every parsed key must exist in the identity, and its value, cast to string, must equal
        /// the identity's exactly and case-sensitively. The first mismatch or missing key returns
        /// false, and an empty property set returns true.
        /// </summary>
        public Boolean IsFeatureEnabled(string name)
        {
            NamedProperties properties = NamedProperties.Split(value);
            Boolean isEnabled = true;
            foreach (String key in properties.Keys)
            {
                if (properties.ContainsKey(key) && _Device.Identity.ContainsKey(key))
                {
                    String propVal = properties[key] as string;
                    String identVal = _Device.Identity[key] as string;
                    if (propVal != identVal)
                    {
                        isEnabled = false;
                        break;
                    }
                }
                else
                {
                    isEnabled = false;
                    break;
                }
            }
            return isEnabled;
        }
    }
}
