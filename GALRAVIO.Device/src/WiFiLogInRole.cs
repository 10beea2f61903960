using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;
using System.Linq;


namespace GALRAVIO.Device
{
    /// <summary>
    /// This class takes care if the Session Status
    /// </summary>
    public class WiFiLogInRole : FeatureBase, IFeature
    {
        #region Private Variables
        private int SelectedRole;
        #endregion
        #region Public Properties
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value"></param>
        /// <param name="device"></param>
        public WiFiLogInRole(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        /// <summary>
        /// Description: Monitors Session Status  
        /// </summary>
        private void Initialize()
        {
            AddMonitoredItem("SessionStatus", "FeatureKeyCode", true);
        }
        /// <summary>
        /// Description:-OnMonitoredItemValueChanged method monitors Session Status 
        /// device under IsWifi feature set and  session status can be changed 
        /// to Admin Login or Operator Login or both states accordingly on touching ProLink Wi-Fi GALRAVIO buttons 
        /// </summary>
        /// <param name="itemValueCollection"></param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("SessionStatus"))
            {
                // Convert.ToInt32(null) returns 0, which this class reads as "connection open".
                SelectedRole = Convert.ToInt32(itemValueCollection["SessionStatus"].Value);
            }
        }

        #region IFeature Members

        public bool IsFeatureEnabled(string name)
        {
            // Outside the IsWiFi feature set, every role query returns false, whatever
            // SessionStatus holds.
            if (_Device.IsFeatureSetMatch("IsWiFi"))
            {

                switch (name)
                {
                    case "IsAdminLoggedIn":
                        {
                            // SessionStatus 1 means admin and 2 means operator. Any other value
                            // matches none of the three names.
                            return SelectedRole == 1;
                        }
                    case "IsOperatorLoggedIn":
                        {
                            return SelectedRole == 2;
                        }
                    case "IsWiFiConnectionOpen":
                        {
                            return SelectedRole == 0;
                        }
                    default:
                        {
                            return false;
                        }
                }
            }
            return false;
        }
        #endregion
    }
}
