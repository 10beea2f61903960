namespace ProLink.Core
{
    using System;
    using System.Collections.Generic;

    using ProLink.Core.Client;

    public class DebugFeature : FeatureBase, IFeature, IDisposable
    {
        public DebugFeature(string value, ClientNDDADevice device) : base(value, device)
        {
        }

        /// <summary>
        /// Checks whether this feature is enabled or not
        /// </summary>
        /// <param name="name">Name of the feature</param>
        /// <returns>Success/Failure of feature enabling</returns>
        public bool IsFeatureEnabled(string name)
        {
            // Always reports the feature as disabled, whatever the name.
            return false;
        }

        /// <summary>
        /// Both dictionaries start null until set from outside.
        /// </summary>
        public Dictionary<string, object> OldValueDic { get; set; }

        public Dictionary<string, object> CurrentValueDic { get; set; }
    }
}
