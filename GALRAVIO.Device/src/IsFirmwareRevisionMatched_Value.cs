using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;
using NLog;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Dynamic feature that enable/disable a particular feature based on specific device's firmware revision.
    /// </summary>
    /// <remarks>
    /// This criteria doesn't verify hardware's revision
    /// </remarks>
    public class IsFirmwareRevisionMatched_Value : FeatureBase, IFeature 
    {
        /// <summary>
        /// Gets or sets the value for OldValueDic property.
        /// </summary>
        public Dictionary<string, object> OldValueDic { get; set; }
        
        /// <summary>
        /// Gets or sets the value for CurrentValueDic property.
        /// </summary>
        public Dictionary<string, object> CurrentValueDic { get; set; }
        
        /// <summary>
        /// Initializes a new instance of the IsFirmwareRevisionMatched_Value class.
        /// </summary>
        /// <param name="value">Argument of the criteria</param>
        /// <param name="device">Reference to the device</param>
        public IsFirmwareRevisionMatched_Value(string value, ClientNDDADevice device)
            : base(value, device)
        {

        }

        /// <summary>
        /// The log is used only when the configured revision text cannot be parsed.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// Determines whether the specified feature is enabled.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>True if the feature is enabled</returns>
        public bool IsFeatureEnabled(string name)
        {
            try
            {
            
                // With no configured revision, the feature is disabled.
                if(this.value == null)
                {
                    return false;
                }
                // Compares against the revision set elsewhere. For example, a value of "120"
                // enables revision 120 and above. Text outside the Int16 range throws
                // OverflowException, which this catch does not handle.
                if((_Device.Identity.SoftwareRevision >= Convert.ToInt16(this.value))) 
                {
                    return true;
                }
            }
            catch (FormatException ex)
            {
                // A non-numeric value is logged and treated as disabled.
                this.log.Error("Version passed is not valid for IsFirmwareRevisionMatched_Value class", ex);
            }
            return false;
        }
    }
}
