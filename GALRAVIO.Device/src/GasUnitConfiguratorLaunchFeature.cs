/*
 * Reports whether a user-entered standard density is in effect. It reads the
 * UserEnteredStandardDensity item from the gas unit configurator's density grid widget in the
 * device context.
 */
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    public class GasUnitConfiguratorLaunchFeature : FeatureBase, IFeature
    {
        #region Constructor
        public GasUnitConfiguratorLaunchFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
        }
        public Dictionary<string, object> OldValueDic { get; set; }

        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion

        #region Methods
        public bool IsFeatureEnabled(string name)
        {
            // A missing widget, a missing item or a null value each give false. Otherwise
            // Convert.ToBoolean parses the value, so text such as "True" gives true.
            var tmpDataItem = _Device.Context.GetWidget("GasUnitCfgStdDensityGridWidget");
            if (tmpDataItem != null)
            {
                var gridsettings = tmpDataItem.GetItem("UserEnteredStandardDensity");
                if (gridsettings != null && gridsettings.Value != null)
                    return System.Convert.ToBoolean(gridsettings.Value);
            }
            return false;
        }
        #endregion
    }
}
