using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;
using System.Linq;


namespace GALRAVIO.Device
{
    /// <summary>
    /// States can be set for density/specific gravity and different mode wrt EnhancedMode using the dirived varibles compllete set 
    /// </summary>
    public class IsCMDeriveVaribleSelected : FeatureBase, IFeature
    {
        #region Private Variables
        private int SelectedMode;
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
        public IsCMDeriveVaribleSelected(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        /// <summary>
        /// Description:- Monitor EnhancedDensityMode for both modbus and hart token 
        /// </summary>
        private void Initialize()
        {
            AddMonitoredItem("EnhancedDensityMode", "FeatureKeyCode", true);
        }
        /// <summary>
        /// Description:- OnMonitoredItemValueChanged method monitors EnhancedDensityMode for both modbus and hart token 
        /// and dirived varibles can be changed accordingly like density at reference or specific gravity or its mass or volume etc monitored and states can changeed accordingly
        /// </summary>
        /// <param name="itemValueCollection"></param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("EnhancedDensityMode"))
            {
                // An EnhancedDensityMode value of null becomes 0, which matches no case, so every
                // query returns false.
                SelectedMode = Convert.ToInt32(itemValueCollection["EnhancedDensityMode"].Value);
            }
        }

        #region IFeature Members

        public bool IsFeatureEnabled(string name)
        {
            // Each name maps to one EnhancedDensityMode value from 1 to 8, for example
            // "IsSpecificGravity" maps to 2. So for any mode, at most one of these names returns
            // true.
            switch (name)
            {
                case "IsDensityAtReference":
                    {
                        return SelectedMode == 1;
                    }
                case "IsSpecificGravity":
                    {
                        return SelectedMode == 2;
                    }
                case "IsMassConcentrationDensity":
                    {
                        return SelectedMode == 3;
                    }
                case "IsMassConcentrationSpecificgravity":
                    {
                        return SelectedMode == 4;
                    }
                case "IsVolumeConcentrationDensity":
                    {
                        return SelectedMode == 5;
                    }
                case "IsVolumeConcentrationSpecificGravity":
                    {
                        return SelectedMode == 6;
                    }
                case "IsConcentrationDensity":
                    {
                        return SelectedMode == 7;
                    }
                case "IsConcentrationSpecificGravity":
                    {
                        return SelectedMode == 8;
                    }
                // Unknown names, and modes outside 1 to 8, return false.
                default:
                    {
                        return false;
                    }
            }
        }
        #endregion
    }
}
