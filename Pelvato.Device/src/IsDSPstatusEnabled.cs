/*
 * Reports the feature as enabled when the DSPStatusEnabled data item definition's Value is the
 * string "1". The name passed in is ignored.
 */
using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;

namespace Pelvato.Device
{
    public class IsDSPstatusEnabled : FeatureBase, IFeature, IDisposable
    {
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }

        public IsDSPstatusEnabled(string value, ClientNDDADevice device)
            : base(value, device)
        {
        }

        public new bool IsFeatureEnabled(string name)
        {
            var result = false;
            // The definition is looked up on every call, with no caching.
            if (_Device.GetDataItemDefinition("DSPStatusEnabled").Value == "1")
            {
                result = true;
            }
            return result;
        }
    }
}
