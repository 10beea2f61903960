/*
 * Derives a group of density-mode feature flags from the device's EnhancedDensityMode value. The
 * constructor registers that tag for monitoring. Each change notification converts the value to
 * int, and UpdateMode recomputes all seven flags, which IsFeatureEnabled returns by name. Until
 * the first value arrives, VolumeAtRefTemp, NetVolume and NetMass read false, while
 * DensityAtReference, SpecificGravity, Baume and Concentration read true. Mode codes are compared
 * against EDModeType constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;


namespace GALRAVIO.Device
{
    public class IsCMFeatureHandler : FeatureBase, IFeature
    {
        /// <summary>
        /// These three start false and change only when UpdateMode runs.
        /// </summary>
        bool _isEnableVolumeAtRefTemp, _isEnableNetVolume, _isEnableNetMass;

        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }

        bool _isEnableDensityAtReference = true;//by default it should be true
        bool _isEnableSpecificGravity = true;
        bool _isEnableBaume = true;
        bool _isEnableConcentration = true;

        public IsCMFeatureHandler(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }

        /// <summary>
        /// Method to update mode, to set current mode into respective variables 
        /// so that based on this varible gui will change.
        /// </summary>
        /// <param name="CMMode"></param>
        private void UpdateMode(int CMMode)
        {
            // As VolumeAtRef based on STD and Consultation rules enable it seperately
            if (CMMode < 0 || CMMode == EDModeType.STD)
            {
                _isEnableVolumeAtRefTemp = false;
            }
            else
            {
                _isEnableVolumeAtRefTemp = true;
            }

            if (CMMode < 0 || CMMode == EDModeType.STD)
            {
                _isEnableVolumeAtRefTemp = false;
            }
            else
            {
                _isEnableVolumeAtRefTemp = true;
            }

            // Net volume and net mass are mutually exclusive. Volume-concentration modes enable
            // net volume, and STD and mass-concentration modes enable net mass. Any other mode,
            // including a negative one, disables both.
            if (CMMode == EDModeType.VOL_CONC_DENS || CMMode == EDModeType.VOL_CONC_SG)
            {
                _isEnableNetVolume = true;
                _isEnableNetMass = false;
            }
            else if (CMMode == EDModeType.STD || CMMode == EDModeType.MASS_CONC_DENS || CMMode == EDModeType.MASS_CONC_SG)
            {
                _isEnableNetVolume = false;
                _isEnableNetMass = true;
            }
            else
            {
                _isEnableNetVolume = false;
                _isEnableNetMass = false;
            }


            // A negative mode such as -1 is treated like STD here and turns density at reference
            // off.
            if (CMMode < 0 || CMMode == EDModeType.STD)
            {
                _isEnableDensityAtReference = false;
            }
            else
            {
                _isEnableDensityAtReference = true;
            }

            // Specific gravity and Baume use the same four enabling modes, so after any update
            // they are both true or both false.
            if (CMMode == EDModeType.SPECIFIC_GRAVITY || CMMode == EDModeType.MASS_CONC_SG || CMMode == EDModeType.VOL_CONC_SG || CMMode == EDModeType.CONC_SG)
            {
                _isEnableSpecificGravity = true;
            }
            else
            {
                _isEnableSpecificGravity = false;
            }

            if (CMMode == EDModeType.SPECIFIC_GRAVITY || CMMode == EDModeType.MASS_CONC_SG || CMMode == EDModeType.VOL_CONC_SG || CMMode == EDModeType.CONC_SG)
            {
                _isEnableBaume = true;
            }
            else
            {
                _isEnableBaume = false;
            }

            // Concentration is on for STD and for every concentration mode. So in STD it stays on
            // while density at reference is off.
            if (CMMode == EDModeType.STD || CMMode == EDModeType.MASS_CONC_DENS || CMMode == EDModeType.MASS_CONC_SG || CMMode == EDModeType.VOL_CONC_DENS || CMMode == EDModeType.VOL_CONC_SG || CMMode == EDModeType.CONC_DENS || CMMode == EDModeType.CONC_SG)
            {
                _isEnableConcentration = true;
            }
            else
            {
                _isEnableConcentration = false;
            }
        }

        /// <summary>
        /// Method for initialize variable, so here we will get current configured mode, from device. 
        /// </summary>
        private void Initialize()
        {
            AddMonitoredItem("EnhancedDensityMode", "FeatureKeyCode", true);
        }

        public bool IsFeatureEnabled(string name)
        {
            // Names are matched exactly; anything not listed, including null, returns false.
            switch (name)
            {
                case "IsEnableVolumeAtRefTemp":
                    return _isEnableVolumeAtRefTemp;
                case "IsEnableNetVolume":
                    return _isEnableNetVolume;
                case "IsEnableNetMass":
                    return _isEnableNetMass;
                case "IsEnableDensityAtReference":
                    return _isEnableDensityAtReference;
                case "IsEnableSpecificGravity":
                    return _isEnableSpecificGravity;
                case "IsEnableBaume":
                    return _isEnableBaume;
                case "IsEnableConcentration":
                    return _isEnableConcentration;

                default:
                    return false;
            }
        }


        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("EnhancedDensityMode"))
            {
                // Convert.ToInt32 turns a null value into 0 and throws on a non-numeric one. Such
                // an exception propagates out of this handler.
                int v = Convert.ToInt32(itemValueCollection["EnhancedDensityMode"].Value);
                UpdateMode(v);
            }
        }
    }
}
