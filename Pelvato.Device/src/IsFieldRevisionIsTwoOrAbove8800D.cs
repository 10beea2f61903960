/*
 * Decides from the device identity's software revision whether that revision is 126 or higher. It
 * reads the revision afresh on every query and registers nothing for monitoring.
 */
using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;

namespace Pelvato.Device
{
    /// <summary>
    /// Class for detecting firmware revision
    /// </summary>
    public class IsFieldRevisionIsTwoOrAbove8800D : FeatureBase, IFeature
    {
        public IsFieldRevisionIsTwoOrAbove8800D(string value, ClientNDDADevice device) : base(value, device) { }

        public bool IsFeatureEnabled(string name)
        {
            if (_Device != null)
            {
                // Example: revision 130 gives true and 125 gives false; with no device the answer
                // is false.
                if (Convert.ToUInt16(_Device.Identity.SoftwareRevision) >= 126)
                {
                    return true;
                }
            }
            return false;
        }

        public Dictionary<string, object> OldValueDic { get; set; }

        public Dictionary<string, object> CurrentValueDic { get; set; }
    }
}
