using System.Collections.Generic;
using log4net;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Enable condition read from the configuration item definition, not from the device.
    /// </summary>
    public class IsSaveOrLoadButtonClicked : FeatureBase, IFeature
    {
      
        /// <summary>
        /// This represents the old value of the feature
        /// </summary>
        public Dictionary<string, object> OldValueDic { get; set; }

        /// <summary>
        /// This represents the current value of the feature 
        /// </summary>
        public Dictionary<string, object> CurrentValueDic { get; set; }

        /// <summary>
        /// Constructor for IsSaveOrLoadButtonClicked.
        /// </summary>
        /// <param name="value">The enable condition in config xml file.</param>
        public IsSaveOrLoadButtonClicked(string value, ClientNDDADevice device)
            : base(value, device)
        {
           
        }

        private void Initialize()
        {
        }
        /// <summary>
        /// This method returns a boolean value indicating if feature is enabled or disabled, whenever, 
        /// it is call from condition manager.
        /// </summary>
        /// <param name="name">The name of the feature.</param>
        /// <returns>True,If the feature is enabled else false.</returns>
        public bool IsFeatureEnabled(string name)
        {
            // Looked up on every call so a change to the item value is seen at once; a missing
            // definition makes itemDefn null and the next line throws.
            DataItemDefinition itemDefn = _Device.GetDataItemDefinition("IsSaveOrLoadButtonClicked");
            // Only the exact string "1" enables the condition; "true", " 1" or null all give
            // false.
            if (itemDefn.Value == "1")
            {
                return true;              
            }
            return false;
        }
    }
}
