/*
 * Tracks the device's enhanced density mode as one integer code and answers whether a given mode
 * name is the one currently selected. The constructor registers the mode item for monitoring. The
 * base class passes changes to OnMonitoredItemValueChanged, which updates the cached code.
 * IsFeatureEnabled compares that code with the fixed code for the name it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;
using System.Windows.Forms;
using ProLink.Core.Configuration;

namespace GALRAVIO.Device
{
    public class EnhancedDensityModeFeature : FeatureBase, IFeature
    {
        #region Variables / Properties
        /// <summary>
        /// Cached mode code, 0 until the first monitored update arrives, so before then only
        /// "EDM_NONE" reports enabled.
        /// </summary>
        private int _enhancedDensityMode = 0;

        #region Dictionary Properties

        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion
        #endregion

        public EnhancedDensityModeFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
            this.Initialize();

        }

        internal void Initialize()
        {
            this.AddMonitoredItem("EnhancedDensityMode", "FeatureKeyCode", true);
        }

        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            // A batch without the mode item leaves the cached code unchanged.
            if (itemValueCollection.Contains("EnhancedDensityMode"))
                _enhancedDensityMode = Convert.ToInt32(itemValueCollection["EnhancedDensityMode"].Value);
        }

        public Boolean IsFeatureEnabled(string name)
        {
            // Each name is paired with exactly one code from 0 to 8. For example, a cached 2 makes
            // only "EDM_SG" true. An unknown name, or a code outside 0 to 8, gives false for every
            // name.
            if ("EDM_NONE" == name && _enhancedDensityMode == 0)
                return true;
            if ("EDM_DensRefTemp" == name && _enhancedDensityMode == 1)
                return true;
            if ("EDM_SG" == name && _enhancedDensityMode == 2)
                return true;
            if ("EDM_MassConsDens" == name && _enhancedDensityMode == 3)
                return true;
            if ("EDM_MassConsSG" == name && _enhancedDensityMode == 4)
                return true;
            if ("EDM_VolConsDens" == name && _enhancedDensityMode == 5)
                return true;
            if ("EDM_VolConsSG" == name && _enhancedDensityMode == 6)
                return true;
            if ("EDM_ConsDens" == name && _enhancedDensityMode == 7)
                return true;
            if ("EDM_ConsSG" == name && _enhancedDensityMode == 8)
                return true;
            return false;
        }

  }
}
