/*
 * Decides between gas and liquid flow from the EnableGasStdVolCalcs item. The constructor
 * registers the item and OnMonitoredItemValueChanged caches it as a boolean. IsFeatureEnabled then
 * compares that flag with the requested name.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    #region FlowTypeFeatureHandler

    /// <summary>
    /// FlowTypeFeatureHandler
    /// </summary>
    public class FlowTypeFeatureHandler : FeatureBase, IFeature
    {
        #region Variable Members
        /// <summary>
        /// Cached EnableGasStdVolCalcs. It starts false, which reads as liquid.
        /// </summary>
        bool FeatureEnabled;
        #endregion Variable Members

        #region Properties
        public System.Collections.Generic.Dictionary<string, object> OldValueDic
        {
            get;
            set;
        }

        public System.Collections.Generic.Dictionary<string, object> CurrentValueDic
        {
            get;
            set;
        }
        #endregion
        #region Constructor
        /// <summary>
        /// Constructor of the FlowTypeFeatureHandler Class
        /// </summary>
        /// <param name="value">Current Feature Key</param>
        /// <param name="device">Current NDDA Device</param>
        public FlowTypeFeatureHandler(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // Registers the item in the constructor, so the cached flag can follow device changes
            // from the start.
            Initialize();
        }
        #endregion Constructor

        #region Private Function

        /// <summary>
        /// Initialize
        /// </summary>
        private void Initialize()
        {
            // The only item this handler monitors.
            AddMonitoredItem("EnableGasStdVolCalcs", "FeatureKeyCode", true);

        }
        #endregion

        #region Public Function

        /// <summary>
        /// IsFeatureEnabled
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            // "Gas" is true when the flag is set, and "Liquid" is true when it is clear. The name
            // must match exactly, including case, and any other name answers false. Before any
            // update, "Liquid" answers true.
            if (name == "Gas" && FeatureEnabled)
            {
                return true;
            }
            else if (name == "Liquid" && !FeatureEnabled)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region EventHandling

        /// <summary>
        /// OnMonitoredItemValueChanged
        /// </summary>
        /// <param name="itemValueCollection"></param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("EnableGasStdVolCalcs"))
            {
                // Convert.ToBoolean turns null into false, which switches the answer to liquid.
                FeatureEnabled = Convert.ToBoolean(itemValueCollection["EnableGasStdVolCalcs"].Value);
            }
        }
        #endregion

    }
    #endregion FlowTypeFeatureHandler
}
