/*
 * Tracks a device's security breach flag through a monitored item and reports its latest value as
 * the feature state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core.Client;
using Microsoft.Practices.Composite.Events;
using ProLink.Core;

namespace GALRAVIO.Device
    {
    public class IsAlarmSecurityBreachEnabled : FeatureBase, IFeature
        {
        #region Fields
        /// <summary>
        /// Defaults to false, so the feature reads as disabled until the first value arrives.
        /// </summary>
        private bool IsSecuritybreachEnabled;
        #endregion
        #region Constructors

        public IsAlarmSecurityBreachEnabled(string value, ClientNDDADevice device)
            : base(value, device)
        {
            
            // Unlike CPRevisionFeature, which registers in InitializeFeature, this class registers
            // its monitored item as soon as it is constructed.
            Initialize();
        }

        #endregion

        #region Methods

        private void Initialize()
        {
           
            AddMonitoredItem("6_SecurityBreach", "FeatureKeyCode", true);
          
        }

        #endregion
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("6_SecurityBreach"))
            {
                // Only batches that contain the item change the field. Convert.ToBoolean accepts
                // booleans, numbers (nonzero is true) and "True"/"False" text.
                IsSecuritybreachEnabled = Convert.ToBoolean(itemValueCollection["6_SecurityBreach"].Value);
            }
        }
        public Dictionary<string, object> OldValueDic { get; set; }

        public Dictionary<string, object> CurrentValueDic { get; set; }

        public bool IsFeatureEnabled(string name)
        {
            // The name argument is ignored; the last received flag is returned.
            return IsSecuritybreachEnabled;
        }
        }
    }
