/*
 * Compares the monitored "EnableWellTestMode" flag with the boolean form of the inherited value
 * field. An instance whose value is "True" reports enabled while well-test mode is on, and one
 * whose value is "False" reports enabled while it is off.
 */
using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;
using System.Windows.Forms;
using ProLink.Core.Configuration;

namespace GALRAVIO.Device
{
    public class WellTestModeFeature : FeatureBase, IFeature 
    {
        #region Variables / Properties

             /// <summary>
             /// Holds the latest "EnableWellTestMode" value as a boolean, false until the first
             /// update.
             /// </summary>
             private Boolean NOCMode;
      #endregion

        #region Dictionary Properties

        public Dictionary<string, object> OldValueDic { get; set; }
         
        public Dictionary<string, object> CurrentValueDic { get; set; }

          #endregion       

        public WellTestModeFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
            this.Initialize();
        }


        private void Initialize()
        {
            this.AddMonitoredItem("EnableWellTestMode","FeatureKeyCode", true);
        }

        public Boolean IsFeatureEnabled(string name)
        {
            // A null value gives false. Otherwise, for example, a value of "False" with no update
            // yet gives true. Convert.ToBoolean throws on text other than "True" or "False".
            if ( value != null && (NOCMode == Convert.ToBoolean(value)) )
                return true;
            else
                return false;
        }

  
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            // Every update overwrites the flag from the batch's "EnableWellTestMode" entry.
            NOCMode = Convert.ToBoolean(itemValueCollection["EnableWellTestMode"].Value); 

        }
       
    }
}
