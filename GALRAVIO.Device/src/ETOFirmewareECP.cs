/*
 * Derives named ETO feature flags for a transmitter from five monitored device items: the CEQ
 * number, the TBR enable setting and three software revision values. Each refresh that changes any
 * of these items stores the new values, then re-runs CheckETO with the stored CEQ number, so the
 * flags are rebuilt from a mix of fresh and previously stored readings. CheckETO first computes
 * the CP revision through GetCPRevision, which picks a revision item and formatter by device type
 * code, then sets flags for the matched CEQ number. IsFeatureEnabled just reads those flags by
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;


namespace GALRAVIO.Device
{
    public class ETOFirmewareECP : FeatureBase, IFeature
    {
        #region Fields
        //ETO 16483
        private bool isETO16483_TBRandSMV;
        /// <summary>
        /// Set true only in the non-TBR branch of case 16483.
        /// </summary>
        private bool isETO16483_SMV;
        //ETO 22166
        private bool isPvrEnabled;
        //ETO 22701
        private bool isPvrSMVEnabled;
        //ETO 18922
        private bool isTMR;
        //ETO 22706
        private bool isTmrSMV;
        //ETO 0
        private bool isTbr;
        //ETO 13386 MV Config
        private bool is13386TBR;
        //ETO 25699
        private bool is25699TBRAndSMV;
        /// <summary>
        /// True in case 25699 when TBR is off or the CP revision is below 4.21, the complement of
        /// is25699TBRAndSMV.
        /// </summary>
        private bool is25699NotTBRAndSMV;
        //ETO TBR CP 2.5569
        private bool TBREnabled;
        /// <summary>
        /// Set true only for CEQ 25569 on device type 40 with CP revision at least 3.51.
        /// </summary>
        private bool isTbrCP25569;
        /// <summary>
        /// Shared by cases 13386 and 25699; either sets it only when TBR is on and the CP revision
        /// is at least 4.22.
        /// </summary>
        private bool is13386Or25699TBR42AndLater;
        /// <summary>
        /// The three raw revision values are kept between refreshes so GetCPRevision can use them
        /// even when only one item changed.
        /// </summary>
        private ushort Model700SoftwareRevision;
        private ushort TransmitterSoftwareRevision;
        private ushort TransmitterSoftwareVersionNumber;
        /// <summary>
        /// Starts at -1, which no case in CheckETO matches, so all flags stay false until a CEQ
        /// number is read.
        /// </summary>
        private int CEQNumber = -1;
        /// <summary>
        /// Backing field for CPRevision, overwritten on every CheckETO call.
        /// </summary>
        double _CPRevision;

        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the ETOFirmewareECP class.
        /// </summary>
        public ETOFirmewareECP(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Add the required item from the device for the feature
        /// </summary>
        private void Initialize()
        {

            // Each item is registered under the FeatureKeyCode group; the names must match the
            // keys read in OnMonitoredItemValueChanged.
            AddMonitoredItem("CEQNumber", "FeatureKeyCode", true);
            AddMonitoredItem("EnableMVDTBR", "FeatureKeyCode", true);
            AddMonitoredItem("TransmitterSoftwareRevision", "FeatureKeyCode", true);
            AddMonitoredItem("TransmitterSoftwareVersionNumber", "FeatureKeyCode", true);
            AddMonitoredItem("Model700SoftwareRevision", "FeatureKeyCode", true);
        }

        /// <summary>
        /// Raised when the value of the monitored item has changed during the refresh
        /// Only raised when the value has changed in the current refresh
        /// </summary>
        /// <param name="itemValueCollection">collection of the read values for the monitored items</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            // Only items present in this refresh are updated; the others keep their last stored
            // values.
            if (itemValueCollection.Contains("TransmitterSoftwareVersionNumber"))
            {
                TransmitterSoftwareVersionNumber = Convert.ToUInt16(itemValueCollection["TransmitterSoftwareVersionNumber"].Value);
            }
            if (itemValueCollection.Contains("TransmitterSoftwareRevision"))
            {
                TransmitterSoftwareRevision = Convert.ToUInt16(itemValueCollection["TransmitterSoftwareRevision"].Value);            
            }
            if (itemValueCollection.Contains("Model700SoftwareRevision"))
            {
                Model700SoftwareRevision = Convert.ToUInt16(itemValueCollection["Model700SoftwareRevision"].Value);
            }
            if (itemValueCollection.Contains("CEQNumber"))
            {
                // Convert.ToUInt16 throws OverflowException for values outside 0 to 65535, so a
                // negative or oversized CEQ number fails here before CheckETO runs.
                CEQNumber = Convert.ToUInt16(itemValueCollection["CEQNumber"].Value);
            }
            if (itemValueCollection.Contains("EnableMVDTBR"))
            {
                TBREnabled = Convert.ToBoolean(itemValueCollection["EnableMVDTBR"].Value);
            }
            // Runs after all stored values are updated, because CheckETO reads TBREnabled and the
            // revision fields that the lines above just set.
            CheckETO(CEQNumber);
            
        }

        /// <summary>
        /// Recomputes the flags for one CEQ number; an unlisted number, including the initial -1,
        /// matches no case and leaves every flag as it was.
        /// </summary>
        private void CheckETO(int etoNumber)
        {
            // Computed before the switch because cases 25569, 13386 and 25699 compare against it.
            CPRevision = GetCPRevision();
            switch (etoNumber)
            {
                // Splits on TBR: on gives the TBR-and-SMV flag, off gives the SMV-only flag.
                case 16483:
                    if (TBREnabled)
                    {
                        isETO16483_TBRandSMV = true;
                    }
                    else
                    {
                        isETO16483_TBRandSMV = false;
                        isETO16483_SMV = true;
                    }
                    isPvrEnabled = false;
                    isPvrSMVEnabled = false;
                    isTMR = false;
                    isTmrSMV = false;
                    isTbr = false;
                    is13386TBR = false;
                    is25699TBRAndSMV = false;
                    is25699NotTBRAndSMV = false;
                    isTbrCP25569 = false;
                    is13386Or25699TBR42AndLater = false;
                    break;
                case 22166:
                    isPvrEnabled = true;
                    isPvrSMVEnabled = false;
                    isTMR = false;
                    isTmrSMV = false;
                    isTbr = false;
                    is13386TBR = false;
                    is25699TBRAndSMV = false;
                    isETO16483_TBRandSMV = false;
                    isETO16483_SMV = false;
                    is25699NotTBRAndSMV = false;
                    isTbrCP25569 = false;
                    is13386Or25699TBR42AndLater = false;
                    break;
                case 22701:
                    isPvrSMVEnabled = true;
                    isPvrEnabled = false;
                    isTMR = false;
                    isTmrSMV = false;
                    isTbr = false;
                    is13386TBR = false;
                    is25699TBRAndSMV = false;
                    isETO16483_TBRandSMV = false;
                    isETO16483_SMV = false;
                    is25699NotTBRAndSMV = false;
                    isTbrCP25569 = false;
                    is13386Or25699TBR42AndLater = false;
                    break;
                case 18922:
                    isTMR = true;
                    isPvrSMVEnabled = false;
                    isPvrEnabled = false;
                    isTmrSMV = false;
                    isTbr = false;
                    is13386TBR = false;
                    is25699TBRAndSMV = false;
                    isETO16483_TBRandSMV = false;
                    isETO16483_SMV = false;
                    is25699NotTBRAndSMV = false;
                    isTbrCP25569 = false;
                    is13386Or25699TBR42AndLater = false;
                    break;
                case 22706:
                    isTmrSMV = true;
                    isPvrSMVEnabled = false;
                    isPvrEnabled = false;
                    isTbr = false;
                    is13386TBR = false;
                    is25699TBRAndSMV = false;
                    isETO16483_TBRandSMV = false;
                    isETO16483_SMV = false;
                    isTMR = false;
                    is25699NotTBRAndSMV = false;
                    isTbrCP25569 = false;
                    is13386Or25699TBR42AndLater = false;
                    break;
                case 25569:
                    // Both conditions are required; for example CP revision 3.50 on device type 40
                    // does not set the flag, while 3.51 does.
                    if ((_Device.Identity.DeviceTypeCode == 40) && (CPRevision >= 3.51))
                    {
                        isTbrCP25569 = true; //is TBR check is not required here because; if the code is set transmitter will not allow the standard TBR code
                    }
                    isPvrSMVEnabled = false;
                    isPvrEnabled = false;
                    isETO16483_TBRandSMV = false;
                    isETO16483_SMV = false;
                    isTMR = false;
                    isTmrSMV = false;
                    isTbr = false;
                    is13386TBR = false;
                    is25699TBRAndSMV = false;
                    is25699NotTBRAndSMV = false;
                    is13386Or25699TBR42AndLater = false;
                    break;
                case 0:
                    // With no ETO code, only the plain TBR flag can be set, and it follows
                    // TBREnabled directly.
                    if (TBREnabled)
                    {
                        isTbr = true;
                    }
                    else
                    {
                        isTbr = false;
                    }
                    isPvrSMVEnabled = false;
                    isPvrEnabled = false;
                    is13386TBR = false;
                    is25699TBRAndSMV = false;
                    isETO16483_TBRandSMV = false;
                    isETO16483_SMV = false;
                    isTMR = false;
                    isTmrSMV = false;
                    is25699NotTBRAndSMV = false;
                    isTbrCP25569 = false;
                    is13386Or25699TBR42AndLater = false;
                    break;
                case 13386:
                    // Example: TBR on with CP revision 4.21 sets is13386TBR but not the 4.22 flag;
                    // at 4.22 both are set.
                    if (TBREnabled && (CPRevision >= 4.21))
                    {
                        is13386TBR = true;
                        if (CPRevision >= 4.22)
                        {
                            is13386Or25699TBR42AndLater = true;
                        }
                    }
                    else
                    {
                        is13386TBR = false;
                    }
                    isPvrSMVEnabled = false;
                    isPvrEnabled = false;
                    is25699TBRAndSMV = false;
                    isETO16483_TBRandSMV = false;
                    isETO16483_SMV = false;
                    isTMR = false;
                    isTmrSMV = false;
                    isTbr = false;
                    is25699NotTBRAndSMV = false;
                    isTbrCP25569 = false;
                    break;
                case 25699:
                    // Same thresholds as case 13386; if TBR is off or the revision is below 4.21,
                    // the not-TBR flag is set instead.
                    if (TBREnabled && (CPRevision >= 4.21))
                    {
                        is25699TBRAndSMV = true;
                        is25699NotTBRAndSMV = false;
                        if (CPRevision >= 4.22)
                        {
                            is13386Or25699TBR42AndLater = true;
                        }
                    }
                    else
                    {
                        is25699NotTBRAndSMV = true;
                        is25699TBRAndSMV = false;
                    }
                    isPvrSMVEnabled = false;
                    isPvrEnabled = false;
                    isETO16483_TBRandSMV = false;
                    isETO16483_SMV = false;
                    isTMR = false;
                    isTmrSMV = false;
                    isTbr = false;
                    is13386TBR = false;
                    isTbrCP25569 = false;
                    break;
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// Returns the CP software revision
        /// </summary>
        public double CPRevision
        {
            // Reports the value stored by the last CheckETO call, or 0 before the first one.
            get { return _CPRevision; }
            set { _CPRevision = value; }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Returns whether the specified feature is enabled in the device.
        /// </summary>
        /// <param name="name">Name of the Feature to be checked</param>
        public bool IsFeatureEnabled(string name)
        {
            // Names not listed in the switch fall through and return false.
            bool value = false;

            // Each case name maps to one flag; the lookup is case-sensitive string matching.
            switch (name)
            {
                case "Is16483TBRAndSMV":
                    value = isETO16483_TBRandSMV;
                    break;
                case "Is16483SMV":
                    value = isETO16483_SMV;
                    break;
                case "Is22166PVR":
                    value = isPvrEnabled;
                    break;
                case "Is22701PVRAndSMV":
                    value = isPvrSMVEnabled;
                    break;
                case "Is18922TMR":
                    value = isTMR;
                    break;
                case "Is22706TMRAndSMV":
                    value = isTmrSMV;
                    break;
                case "Is0TBR":
                    value = isTbr;
                    break;
                case "Is13386TBR":
                    value = is13386TBR;
                    break;
                case "Is25699TBRAndSMV":
                    value = is25699TBRAndSMV;
                    break;
                case "Is25699NotTBRAndSMV":
                    value = is25699NotTBRAndSMV;
                    break;
                case "IsTbrCP25569":
                    value = isTbrCP25569;
                    break;
                case "Is13386Or25699TBR42AndLater":
                    value = is13386Or25699TBR42AndLater;
                    break;
            }
            return value;
        }

        /// <summary>
        /// Returns 0.0 when no matching formatter is found, which leaves every revision threshold
        /// in CheckETO unmet.
        /// </summary>
        public double GetCPRevision()
        {
            double retval = 0.0;
            IValueFormatter formatter;

            // Device type 40 reads its revision from TransmitterSoftwareRevision first and may
            // switch to the version number below.
            if (_Device.Identity.DeviceTypeCode == 40)
            {
                formatter = _Device.GetFormatter("TwoDecimalVersionFormatter");

                if (formatter != null)
                {
                    retval = Convert.ToDouble(formatter.Format(TransmitterSoftwareRevision, "").Trim(new char[] { 'x' }));
                }

                // At 3.1 or higher the two-decimal revision is replaced by the three-decimal
                // TransmitterSoftwareVersionNumber; for example a formatted 3.20 switches to the
                // version number, while 3.05 is returned as is.
                if (retval >= 3.1)
                {
                    formatter = _Device.GetFormatter("ThreeDecimalVersionFormatter");
                    retval = Convert.ToDouble(formatter.Format(TransmitterSoftwareVersionNumber, "").Trim(new char[] { 'x' }));
                }

                return retval;
            }

            ushort SoftwareRevision;
            // Device type 50 uses the version number with the three-decimal formatter; every other
            // type falls to the Model700 revision.
            if (_Device.Identity.DeviceTypeCode == 50)
            {
                SoftwareRevision = TransmitterSoftwareVersionNumber;
                formatter = _Device.GetFormatter("ThreeDecimalVersionFormatter");
            }
            else// model 700
            {
                SoftwareRevision = Model700SoftwareRevision;
                formatter = _Device.GetFormatter("TwoDecimalSoftwareVersionFormatter");
            }


            // A null formatter skips parsing, so the method returns 0.0.
            if (formatter != null)
            {
                retval = Convert.ToDouble(formatter.Format(SoftwareRevision, "").Trim(new char[] { 'x' }));
            }

            return retval;
        }
        #endregion
    }
}
