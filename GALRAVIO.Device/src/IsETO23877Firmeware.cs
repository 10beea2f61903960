using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
{
    /// <summary>
    /// This class implements IsETO23877Firmeware
    /// 
    /// This class provides:
    /// + Detecting ETO23877 Firmeware Version
    /// 
    /// </summary>
    public class IsETO23877Firmeware : FeatureBase, IFeature
    {
        #region Fields variable
        /// <summary>
        /// Flags are only ever set to true here, never reset. Once set, they stay true for the life
        /// of the object.
        /// </summary>
        private bool TBREnabled;
        //ETO 2.3877
        private bool isETO23877TBR665AndLater;
        private bool isETO23877TBR666AndLater;
        #endregion

        #region Fields
        double _SoftwareRevision;

        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the IsETO23877Firmeware class.
        /// </summary>
        public IsETO23877Firmeware(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        #endregion
        #region properties

        /// <summary>
        /// Returns the transmitter software revision
        /// </summary>
        public double SoftwareRevision
        {
            get { return _SoftwareRevision; }
            set { _SoftwareRevision = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Add the required item from the device for the feature
        /// </summary>
        private void Initialize()
        {

            AddMonitoredItem("CEQNumber", "FeatureKeyCode", true);
            AddMonitoredItem("EnableMVDTBR", "FeatureKeyCode", true);
            AddMonitoredItem("Model700SoftwareRevision", "FeatureKeyCode", true);
            AddMonitoredItem("TransmitterSoftwareVersionNumber", "FeatureKeyCode", true);
            
        }

        /// <summary>
        /// Raised when the value of the monitored item has changed during the refresh
        /// Only raised when the value has changed in the current refresh
        /// </summary>
        /// <param name="itemValueCollection">collection of the read values for the monitored items</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {

            // Checks that CEQ, TBR and Model 700 revision are all present in this refresh.
            // TransmitterSoftwareVersionNumber is read without a Contains check.
            if ((itemValueCollection.Contains("CEQNumber")) && (itemValueCollection.Contains("EnableMVDTBR"))&& (itemValueCollection.Contains("Model700SoftwareRevision")))
            {
                ushort CEQNumber = Convert.ToUInt16(itemValueCollection["CEQNumber"].Value);
                ushort Model700SoftwareRevision = Convert.ToUInt16(itemValueCollection["Model700SoftwareRevision"].Value);
                ushort TransmitterSoftwareVersionNumber = Convert.ToUInt16(itemValueCollection["TransmitterSoftwareVersionNumber"].Value);
                bool EnableMVDTBR = Convert.ToBoolean(itemValueCollection["EnableMVDTBR"].Value);
                CheckETO(CEQNumber, EnableMVDTBR, Model700SoftwareRevision, TransmitterSoftwareVersionNumber);
            }
        }

        public void CheckETO(int etoNumber, bool EnableTBR, int model700SoftwareRevision, int transmitterSoftwareVersionNumber)
        {
            TBREnabled = EnableTBR;
            SoftwareRevision = GetSoftwareRevision(transmitterSoftwareVersionNumber);

            switch (etoNumber)
            {
                case 23877:
                    // 6.65 or later qualifies. So does a Model 700 revision of 43 when the device
                    // identity revision is 80 or more.
                    if (((TBREnabled == true) && (SoftwareRevision >= 6.65)) || ((TBREnabled == true) && (_Device.Identity.SoftwareRevision >= 80) && (model700SoftwareRevision == 43)))
                    {
                        isETO23877TBR665AndLater = true;
                    }

                    if ((TBREnabled == true) && (SoftwareRevision >= 6.66))
                    {
                        isETO23877TBR666AndLater = true;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The raw number is divided by 10 in simulation and by 100 on a real device. For example,
        /// 665 on a device gives 6.65.
        /// </summary>
        public double GetSoftwareRevision(int transmitterSoftwareVersionNumber)
        {
            double retval = 0.0;
            retval = transmitterSoftwareVersionNumber;
            if (_Device.IsFeatureEnabled("IsSimulation"))
            {
                retval = retval / 10;
            }
            else
            {
                retval = retval / 100;
            }
            return retval;
        }

        /// <summary>
        /// Returns whether the specified feature is enabled in the device.
        /// </summary>
        /// <param name="name">Name of the Feature to be checked</param>
        public bool IsFeatureEnabled(string name)
        {
            bool value = false;

            switch (name)
            {
                case "IsETO23877TBR665AndLater":
                    value = isETO23877TBR665AndLater;
                    break;
                case "IsETO23877TBR666AndLater":
                    value = isETO23877TBR666AndLater;
                    break;
            }
            return value;
        }
        #endregion
    }
}
