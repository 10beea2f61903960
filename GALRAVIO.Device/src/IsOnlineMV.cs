using System.Collections.Generic;
using log4net;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Enable condition that reports the device as online regardless of its actual state, and
    /// nothing in this class changes that.
    /// </summary>
    public class IsOnlineMV : FeatureBase, IFeature
    {
      
        private bool onlineMV;

        /// <summary>
        /// This represents the old value of the feature
        /// </summary>
        public Dictionary<string, object> OldValueDic { get; set; }

        /// <summary>
        /// This represents the current value of the feature 
        /// </summary>
        public Dictionary<string, object> CurrentValueDic { get; set; }

        /// <summary>
        /// Constructor for IsOnlineMV.
        /// </summary>
        /// <param name="value">The enable condition in config xml file.</param>
        public IsOnlineMV(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        
        /// <summary>
        /// This method will initialize the current object.
        /// </summary>
        private void Initialize()
        {
            // Always true: this condition never reads the device and never disables anything.
            onlineMV = true;
        }
        /// <summary>
        /// This method returns a boolean value indicating if feature is enabled or disabled, whenever, 
        /// it is call from condition manager.
        /// </summary>
        /// <param name="name">The name of the feature.</param>
        /// <returns>True,If the feature is enabled else false.</returns>
        public bool IsFeatureEnabled(string name)
        {
            return this.onlineMV;
        }
    }
}
