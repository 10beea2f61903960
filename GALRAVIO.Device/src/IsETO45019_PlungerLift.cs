using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;


namespace GALRAVIO.Device
{
    /// <summary>
    /// True only when all six conditions hold: order number 45019, a permanent or temporary TMR
    /// licence, device type 72, software version exactly 241, output type 5, and Modbus.
    /// </summary>
    public class IsETO45019_PlungerLift : FeatureBase, IFeature, IDisposable
    {
        #region Declarations
        /// <summary>
        /// ETO 45019 is enabled
        /// </summary>
        private bool isETO45019;

        #endregion

        #region Properties

        /// <summary>
        /// Old Dictionary Value
        /// </summary>
        public Dictionary<string, object> OldValueDic { get; set; }

        /// <summary>
        /// Current Dictionary Value
        /// </summary>
        public Dictionary<string, object> CurrentValueDic { get; set; }

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="IsETO45019_PlungerLift"/>
        /// </summary>
        /// <param name="value">Value of the feature.</param>
        public IsETO45019_PlungerLift(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        #endregion

        #region Support method

        /// <summary>
        /// Initializing the class with the defaults
        /// </summary>
        private void Initialize()
        {

            base.AddMonitoredItem("CEQNumber", "FeatureKeyCode");
            base.AddMonitoredItem("OutputType", "FeatureKeyCode");

        }
        #endregion

        #region Event Handler
        /// <summary>
        /// Called when [monitored item value changed].
        /// </summary>
        /// <param name="itemValueCollection">The item value collection.</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {

            // These two values are read from the device on each notification rather than taken
            // from the collection, so a change to CEQNumber alone still re-reads them.
            UInt32 ceqNumber = this._Device.ReadValue<UInt32>("CEQNumber");
            int transmitterSoftwareVersionNumber=this._Device.ReadValue<int>("TransmitterSoftwareVersionNumber");
            

            // The flag is recomputed when OutputType or CEQNumber is part of the notification.
            // OutputType is read from the device when the notification does not carry it.
            if (itemValueCollection.Contains("OutputType") || itemValueCollection.Contains("CEQNumber"))
            {
               int outputType= itemValueCollection.Contains("OutputType") ? Convert.ToInt32(itemValueCollection["OutputType"].Value) : this._Device.ReadValue<int>("OutputType");

               if (ceqNumber == 45019 && this._Device.IsFeatureSetMatch("IsTMRPermanentlyLicensed Or IsTMRTemporarlyLicensed") && _Device.Identity.DeviceTypeCode == 72 && transmitterSoftwareVersionNumber == 241 && outputType == 5 && this._Device.IsFeatureEnabled("IsModbus"))
               {
                    this.isETO45019 = true;

               }
               else
               {
                    this.isETO45019 = false;

               }
                
                

            }
            

             }

        /// <summary>
        /// The name argument is ignored.
        /// </summary>
        public bool IsFeatureEnabled(string name)
        {
            return isETO45019;
        }
        #endregion

    }

}
