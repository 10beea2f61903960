/*
 * Reports the URD feature as enabled only when the license service lists both the EDM and DAC
 * options, checked afresh on each call; no items are monitored, so Initialize does nothing and the
 * name argument is ignored.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;

namespace GALRAVIO.Device
{
    public class IsURDFeatureEnabled : FeatureBase, IFeature, IDisposable
    {
        #region Declaration
        private Boolean IsUrdFeatureEnabled;
        #endregion

        #region Properties
        public Dictionary<string, object> OldValueDic { get; set; }

        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion

        #region Constructor

        public IsURDFeatureEnabled(string value, ClientNDDADevice device) : base(value, device)
        {

            Initialize();
        }
        #endregion
        #region Support method

        private void Initialize()
        {
            //no monitored item
        }

        public Boolean IsFeatureEnabled(string name)
        {
            // Both options are required; EDM alone or DAC alone gives false, and the field only
            // mirrors the last result.
            if (_Device.Context.LicenseService.Options.Contains(LicenseOptions.EDM) && _Device.Context.LicenseService.Options.Contains(LicenseOptions.DAC))
            {
                IsUrdFeatureEnabled = true;

            }
            else
            {
                IsUrdFeatureEnabled = false;
            }
            return IsUrdFeatureEnabled;
        }
        #endregion

    }




}
