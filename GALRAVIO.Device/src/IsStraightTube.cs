/*
 * Monitors "SensorTypeCode" and reports true only while that code equals 1.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GALRAVIO.Device
{
    public class IsStraightTube : FeatureBase, IFeature
    {
        /// <summary>
        /// False until the first monitored update; the name argument of IsFeatureEnabled is not
        /// used.
        /// </summary>
        private Boolean IsStraightTubeEnabled;
         public Dictionary<string, object> OldValueDic { get; set; }
         public Dictionary<string, object> CurrentValueDic { get; set; }
      

        public IsStraightTube(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }

        void Initialize()
        {
            this.AddMonitoredItem("SensorTypeCode", "FeatureKeyCode", true);
        }

        public Boolean IsFeatureEnabled(string name)
        {
            return IsStraightTubeEnabled;
        }

        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {

            if (itemValueCollection.Contains("SensorTypeCode"))
            {
                // Convert.ToUInt16 turns 1 into true, and 0 or 2 into false. Negative values,
                // values above 65535 and non-numeric text throw.
                if ((Convert.ToUInt16(itemValueCollection["SensorTypeCode"].Value) == 1))
                {
                    IsStraightTubeEnabled = true;
                }
                else
                {
                    IsStraightTubeEnabled = false;
                }
            }
        }
    }
}
