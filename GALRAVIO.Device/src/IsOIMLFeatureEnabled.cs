/*
 * Tracks one flag from the WorldAreaCode item. The constructor registers the item directly, each
 * update that contains it is passed to ProcessOIMLEnabled, and IsFeatureEnabled returns the flag
 * for any name.
 */
using System;
using System.Collections.Generic;
using ProLink.Core.Client;
using ProLink.Core;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Enabled only while the last WorldAreaCode received equals 1.
    /// </summary>
    public class IsOIMLFeatureEnabled : FeatureBase, IFeature
    {
        #region Variable Members
        bool IsOIMLEnabled;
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
        #endregion Properties

        #region Constructor
        /// <summary>
        /// Constructor of the IsOIMLFeatureEnabled Class
        /// </summary>
        /// <param name="value">Current Feature Key</param>
        /// <param name="device">Current NDDA Device</param>
        public IsOIMLFeatureEnabled(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // Registers the item without a separate Initialize step.
            AddMonitoredItem("WorldAreaCode", "FeatureKeyCode", true);

        }
        #endregion Constructor

        #region Private Function
        private void ProcessOIMLEnabled(ItemValue itemValue)
        {
            // Only a value of exactly 1 sets the flag. A value of 0 or 2, or null (which converts
            // to 0), clears it. Each update overwrites the previous result.
            if (Convert.ToInt32(itemValue.Value) == 1)
            {
                IsOIMLEnabled = true;
            }
            else
            {
                IsOIMLEnabled = false;
            }
        }
        #endregion Private Function

        #region Public Function
        public bool IsFeatureEnabled(string name)
        {
            return IsOIMLEnabled;
        }
        #endregion Public Function

        #region EventHandling
      /// <summary>
      /// To add filters on the ItemValueCollection
      /// </summary>
      /// <param name="itemValueCollection"></param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            // Updates that do not contain WorldAreaCode leave the flag unchanged.
            if (itemValueCollection.Contains("WorldAreaCode"))
            {
                ProcessOIMLEnabled(itemValueCollection["WorldAreaCode"]);
            }
        }

        #endregion EventHandling
    }
}
