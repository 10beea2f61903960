/*
 * Decides from two cached meter-factor readings whether the feature is on, with both the readings
 * and the test chosen by device type code. Initialize subscribes to the SMV LPO/RPO factors for
 * one list of type codes and to the DB_FRF water-stiffness pair for type 75. The change handler
 * caches whichever of the four items arrive, and IsFeatureEnabled reads the pair that matches the
 * type, using the same case lists. Other type codes subscribe to nothing and always report false.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;
using System.Linq;


namespace GALRAVIO.Device
{
    /// <summary>
    /// If Meter factor sets the feature is true else feature is false
    /// </summary>
    public class IsFRPSet : FeatureBase, IFeature
    {
        #region Private Variables
        private float _rpoMeterFactor;
        private float _lpoMeterFactor;
        private float _rpoMeterFactor4200;
        private float _lpoMeterFactor4200;
        #endregion
        #region Public Properties
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion

        public IsFRPSet(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        /// <summary>
        /// Description:- Monitors meterfactors
        /// </summary>
        private void Initialize()
        {
            // This case list has to match the one in IsFeatureEnabled, or a device would subscribe
            // to one pair and be tested against the other.
            switch (_Device.Identity.DeviceTypeCode)
            {
                case 36:
                case 37:
                case 38:
                case 39:
                case 41:
                case 42:
                case 43:
                case 44:
                case 50:
                case 65:
                case 70:
                case 71:
                case 72:
                case 73:
                case 74:
                case 76:
                case 78:
                case 79:
                case 361:
                    {
                        AddMonitoredItem("SMVLPOMeterFactor", "FeatureKeyCode", true);
                        AddMonitoredItem("SMVRPOMeterFactor", "FeatureKeyCode", true);
                        break;
                    }
                case 75:
                    {
                        AddMonitoredItem("DB_FRF_LPO_WATER_STIFF", "FeatureKeyCode", true);
                        AddMonitoredItem("DB_FRF_RPO_WATER_STIFF", "FeatureKeyCode", true);
                        break;
                    }
                default:
                    break;
            }
        }
        /// <summary>
        /// Description:If Meter factor sets the feature is true else feature is false
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            bool retValue = false;
            switch (_Device.Identity.DeviceTypeCode)
            {
                case 36:
                case 37:
                case 38:
                case 39:
                case 41:
                case 42:
                case 43:
                case 44:
                case 50:
                case 65:
                case 70:
                case 71:
                case 72:
                case 73:
                case 74:
                case 76:
                case 78:
                case 79:
                case 361:
                    {
                        // True only when neither factor is exactly 1. Before any values arrive
                        // both are 0, so the result is true; LPO 1.0 with RPO 0.98 gives false,
                        // while LPO 0.98 with RPO 1.02 gives true.
                        retValue = (_lpoMeterFactor == 1 || _rpoMeterFactor == 1 ? false : true);
                        break;
                    }
                case 75:
                    {
                        // Here the test is against 0 instead: either stiffness at 0, including
                        // before the first notification, gives false; LPO 5.2 with RPO 5.1 gives
                        // true.
                        retValue = (_rpoMeterFactor4200 == 0 || _lpoMeterFactor4200 == 0) ? false : true;
                        break;
                    }
                default:
                    break;
            }
            return retValue;
        }
        /// <summary>
        /// Description: OnMonitoredItemValueChanged monitors meterfactors
        /// </summary>
        /// <param name="itemValueCollection"></param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            // Each key is handled on its own and regardless of device type, so a notification
            // carrying only one item updates just that field.
            if (itemValueCollection.Contains("SMVLPOMeterFactor"))
            {
                _lpoMeterFactor = (float)Convert.ToDouble(itemValueCollection["SMVLPOMeterFactor"].Value);
            }

            if (itemValueCollection.Contains("SMVRPOMeterFactor"))
            {
                _rpoMeterFactor = (float)Convert.ToDouble(itemValueCollection["SMVRPOMeterFactor"].Value);
            }
            if (itemValueCollection.Contains("DB_FRF_LPO_WATER_STIFF"))
            {
                _lpoMeterFactor4200 = (float)Convert.ToDouble(itemValueCollection["DB_FRF_LPO_WATER_STIFF"].Value);
            }
            if (itemValueCollection.Contains("DB_FRF_RPO_WATER_STIFF"))
            {
                _rpoMeterFactor4200 = (float)Convert.ToDouble(itemValueCollection["DB_FRF_RPO_WATER_STIFF"].Value);
            }

        }
    }
}
