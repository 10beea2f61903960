/*
 * Answers whether the analog output loop is selected by reading the "IsAnalogOutputLoopSelected"
 * data item definition on every call, without monitoring or caching.
 */
using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;
using System.Windows.Forms;
using ProLink.Core.Configuration;


namespace GALRAVIO.Device
{
    public class IsAnalogOutputLoopSelected : FeatureBase, IFeature
    {
         public Dictionary<string, object> OldValueDic { get; set; }
         public Dictionary<string, object> CurrentValueDic { get; set; }

        public IsAnalogOutputLoopSelected(string value, ClientNDDADevice device)
            : base(value, device)
        {

        }

        public Boolean IsFeatureEnabled(string name)
        {
            // The name argument is ignored, and only the exact text "1" counts as selected; "0", "
            // 1" or any other text gives false.
            if ((_Device.GetDataItemDefinition("IsAnalogOutputLoopSelected").Value) == "1")
                return true;
            else
                return false;
        }
    }
}
