/*
 * Reports whether the commissioning wizard should open by default for a device. It is never
 * enabled on connections whose type contains "hart"; otherwise it follows the commissioning wizard
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
    {
    public class CWWidgetLaunchFeature : FeatureBase, IFeature
        {
        #region Constructor
        public CWWidgetLaunchFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
        }

        public Dictionary<string, object> OldValueDic { get; set; }

        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion

        #region Methods
        public bool IsFeatureEnabled(string name)
        {
            // The name argument is ignored. The connection check runs first, so the settings are
            // not read for such connections.
            if (_Device.Identity.ConnectionType.Contains("hart"))
                return false;
            var settings = _Device.Settings.GetCommissioningWizardSettings("CWDefaultLaunch");
            if (settings.IsCWDefaultLaunch)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
        
        }
    }
