using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GALRAVIO.Device
{
    /// <summary>
    /// States can be set for ED or API return true is feature is enbled else false 
    /// </summary>
    public class IsAPICMCoilEnabled : FeatureBase, IFeature
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value"></param>
        /// <param name="device"></param>
        public IsAPICMCoilEnabled(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }

        /// <summary>
        /// Description:- Monitor ConcentrationMeasurementFeature_Hart & PetroleumMeasurementFeature_Hart  for Hart token and UserEnableCM & UserEnableAPI for Modbus
        /// </summary>
        private void Initialize()
        {
            // The HART/Modbus choice is made once, at construction, so it fixes which pair of
            // items is watched. The update handler checks IsHart again and must branch the same
            // way.
            if (this._Device.IsFeatureEnabled("IsHart"))
            {
                AddMonitoredItem("ConcentrationMeasurementFeature_Hart", "FeatureKeyCode", true);
                AddMonitoredItem("PetroleumMeasurementFeature_Hart", "FeatureKeyCode", true);
            }
            else
            {
                AddMonitoredItem("UserEnableCM", "FeatureKeyCode", true);
                AddMonitoredItem("UserEnableAPI", "FeatureKeyCode", true);
            }
        }
        /// <summary>
        /// Description:- OnMonitoredItemValueChanged method monitors ConcentrationMeasurementFeature_Hart & PetroleumMeasurementFeature_Hart  for hart htoken and UserEnableCM & UserEnableAPI for Modbus 
        /// device under IsContractManagerDialog feature set and IsShowAPI/IsShowCM can be changed accordingly on touching correct coil 
        /// </summary>
        /// <param name="itemValueCollection"></param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (this._Device.IsFeatureEnabled("IsHart"))
            {
                if (itemValueCollection.Contains("ConcentrationMeasurementFeature_Hart"))
                {
                    // There is no null check. Convert.ToBoolean(null) returns false, so a null
                    // value clears the flag.
                    _isCMEnabled = Convert.ToBoolean(itemValueCollection["ConcentrationMeasurementFeature_Hart"].Value);
                }
                if (itemValueCollection.Contains("PetroleumMeasurementFeature_Hart"))
                {
                    // As with CM, a null value clears the API flag, and a non-boolean string
                    // throws FormatException.
                    _isAPIEnabled = Convert.ToBoolean(itemValueCollection["PetroleumMeasurementFeature_Hart"].Value);
                }
            }
            else
            {
                if (itemValueCollection.Contains("UserEnableCM"))
                {
                    // Modbus coil values map to the same two flags as the HART tokens, so
                    // IsFeatureEnabled works the same for both connection types.
                    _isCMEnabled = Convert.ToBoolean(itemValueCollection["UserEnableCM"].Value);
                }
                if (itemValueCollection.Contains("UserEnableAPI"))
                {
                    _isAPIEnabled = Convert.ToBoolean(itemValueCollection["UserEnableAPI"].Value);
                }
            }
        }

        #region IFeature Members

        public bool IsFeatureEnabled(string name)
        {
            
            bool retval = false;
            // The name match is exact and case-sensitive. "ED" selects the concentration (CM) flag
            // and "API" selects the petroleum flag. Any other name returns false.
            if (name== "ED")
            {
                retval = _isCMEnabled;
            }
            else if( name == "API")
            {
                retval = _isAPIEnabled;
            }
            
            return retval;
        }

        #endregion

        #region Public Properties
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion

        #region Private Variables
        private bool _isAPIEnabled;
        private bool _isCMEnabled;
        #endregion

    }
}
