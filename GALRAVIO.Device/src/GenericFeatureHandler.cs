/*
 * Reports a fixed set of feature names as available without reading any device value. Exactly
 * "Generic", "FlowOnlyDevice" and "API" return true, using case-sensitive comparison; any other
 * name, including null, returns false.
 */
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    public class GenericFeatureHandler : FeatureBase, IFeature
    {
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }

        public GenericFeatureHandler(string value, ClientNDDADevice device)
            : base(value, device)
        {
        }

        public bool IsFeatureEnabled(string name)
        {
            //all these features are always avilable
            if (name == "Generic" || name == "FlowOnlyDevice" || name == "API")
            {
                return true;
            }

            return false;
        }
    }
}
