using System;
using System.Collections.Generic;

using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// True for order number 45361 with transmitter software version 195 or later. Both values are
    /// read live on every call, and the name is ignored.
    /// </summary>
    public class IsETO45361_4200 : FeatureBase, IFeature, IDisposable
    {
        #region Properties

        /// <summary>
        /// Old Dictionary Value
        /// </summary>
        public Dictionary<string, object> OldValueDic { get; set; }

        /// <summary>
        /// Current Dictionary Value
        /// </summary>
        public Dictionary<string, object> CurrentValueDic { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="IsETO45361_4200"/>
        /// </summary>
        /// <param name="value">Value of the feature.</param>
        public IsETO45361_4200(string value, ClientNDDADevice device) : base(value, device)
        {
        }

        #endregion

        #region IFeature Members

        public bool IsFeatureEnabled(string name)
        {
            // For example, version 195 or 200 passes but 194 does not. The number is read as
            // UInt16 here, although the other switches read it as UInt32.
            if (_Device.ReadValue<UInt16>("CEQNumber") == 45361 && _Device.ReadValue<int>("TransmitterSoftwareVersionNumber") >= 195)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
