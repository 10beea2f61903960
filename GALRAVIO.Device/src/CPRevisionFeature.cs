/*
 * Works out a controller software revision number for a device and reports whether it meets the
 * feature's threshold. InitializeFeature registers up to three monitored software revision items.
 * Each value change copies the delivered items into fields and recomputes CPRevision through
 * GetCPRevision, which picks a source field and a version formatter by device type code.
 * IsFeatureEnabled then compares the stored CPRevision with the feature's value string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;

namespace GALRAVIO.Device
    {
    public class CPRevisionFeature : FeatureBase, IFeature
        {
        #region Fields
        /// <summary>
        /// Raw revision values from the monitored items. Each stays 0 until its item first arrives,
        /// and the matching Bool flag records that arrival.
        /// </summary>
        private ushort Model700SoftwareRevision;
        private ushort TransmitterSoftwareRevision;
        private ushort TransmitterSoftwareVersionNumber;
        private bool TransmitterSoftwareVersionNumberBool;
        private bool TransmitterSoftwareRevisionBool;
        private bool Model700SoftwareRevisionBool;
        /// <summary>
        /// Last computed revision. It stays 0 until a formatting path sets it, and it is left
        /// unchanged whenever GetCPRevision takes a path that does not reformat.
        /// </summary>
        public double CPRevision;

        #endregion

        #region Constructors

        public CPRevisionFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
        }

        #endregion

        #region Methods
        /// <summary>
        /// Monitoring is registered here rather than in the constructor, so no values are tracked
        /// until the caller invokes this method.
        /// </summary>
        public override void InitializeFeature()
            {
            Initialize();
            }
        
        #endregion

        public Dictionary<string, object> OldValueDic { get; set; }

        public Dictionary<string, object> CurrentValueDic { get; set; }
        #region Methods

        private void Initialize()
            {
            AddMonitoredItem("TransmitterSoftwareRevision", "FeatureKeyCode", true);
            // Contains is case-sensitive. On connections whose type includes "hart", the version
            // number item is never monitored, so TransmitterSoftwareVersionNumber keeps 0 and any
            // path that formats it formats 0.
            if (!_Device.Identity.ConnectionType.Contains("hart"))
                {
                    AddMonitoredItem("TransmitterSoftwareVersionNumber", "FeatureKeyCode", true);
                }
            AddMonitoredItem("Model700SoftwareRevision", "FeatureKeyCode", true);
    
        }

        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {

            // Only items present in this batch are copied; the other fields keep their earlier
            // values.
            if (itemValueCollection.Contains("TransmitterSoftwareVersionNumber"))
            {
                TransmitterSoftwareVersionNumber = Convert.ToUInt16(itemValueCollection["TransmitterSoftwareVersionNumber"].Value);
                TransmitterSoftwareVersionNumberBool = true;
                          
            }

            if (itemValueCollection.Contains("TransmitterSoftwareRevision"))
            {
                TransmitterSoftwareRevision = Convert.ToUInt16(itemValueCollection["TransmitterSoftwareRevision"].Value);
                TransmitterSoftwareRevisionBool = true;
            }

            if (itemValueCollection.Contains("Model700SoftwareRevision"))
            {
                Model700SoftwareRevision = Convert.ToUInt16(itemValueCollection["Model700SoftwareRevision"].Value);
                Model700SoftwareRevisionBool = true;                         
            }

            // The flags are never cleared. Once any item has arrived, every later change
            // recomputes the revision, even while other fields are still 0.
            if (TransmitterSoftwareVersionNumberBool || TransmitterSoftwareRevisionBool || Model700SoftwareRevisionBool)
            {
                GetCPRevision();
            }
           
        }
                              
        public bool IsFeatureEnabled(string name)
        {
            if (CPRevision >= Convert.ToDouble(LanguageNeutralConvertor.ConvertValueToSystemLocale(value)))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

       public double GetCPRevision()
        {
           IValueFormatter formatter;

           // For these device kinds nothing is recomputed, and the last stored CPRevision is
           // returned.
           if ((_Device.IsFeatureEnabled("FrequencyInputOnly")) || (_Device.IsFeatureEnabled("Is97XX")))
           {
               return CPRevision;
           }

           if (_Device.Identity.DeviceTypeCode == 40)
           {                 
                 
                 formatter = _Device.GetFormatter("TwoDecimalVersionFormatter");

                if (formatter != null)
                {
                    // Trim strips leading and trailing 'x' characters from the formatted text
                    // before parsing. If no formatter is found, CPRevision keeps its earlier
                    // value.
                    CPRevision = Convert.ToDouble((formatter.Format(TransmitterSoftwareRevision,"")).Trim('x'));
                }

                // At 3.1 and above, the revision is read again from
                // TransmitterSoftwareVersionNumber with three decimals. For example, a two-decimal
                // reading of 3.2 is replaced, while 3.0 is kept.
                if (CPRevision >= 3.1)
                {
                    formatter = _Device.GetFormatter("ThreeDecimalVersionFormatter");
                    CPRevision = Convert.ToDouble((formatter.Format(TransmitterSoftwareVersionNumber, "")).Trim('x'));
                }

                return CPRevision;            
                             
            }
            else
            {
                ushort CPRevisionConformal;
                // Device type codes in this list use the three-decimal version number. All other
                // codes use Model700SoftwareRevision with the two-decimal software formatter.
                if (_Device.Identity.DeviceTypeCode == 50 || _Device.Identity.DeviceTypeCode == 80 || _Device.Identity.DeviceTypeCode == 51 ||
                     _Device.Identity.DeviceTypeCode == 52 || _Device.Identity.DeviceTypeCode == 998 || _Device.Identity.DeviceTypeCode == 57 ||
                    _Device.Identity.DeviceTypeCode == 53 || _Device.Identity.DeviceTypeCode == 54 || _Device.Identity.DeviceTypeCode == 58 ||
                     _Device.Identity.DeviceTypeCode == 55 || _Device.Identity.DeviceTypeCode == 59 || _Device.Identity.DeviceTypeCode == 22 ||
                     _Device.Identity.DeviceTypeCode == 61)
                {
                    CPRevisionConformal = TransmitterSoftwareVersionNumber;
                    formatter = _Device.GetFormatter("ThreeDecimalVersionFormatter");
                }
                else
                {
                    CPRevisionConformal = Model700SoftwareRevision;
                    formatter = _Device.GetFormatter("TwoDecimalSoftwareVersionFormatter");

                }

                // A missing formatter leaves CPRevision unchanged, so the previous value is
                // returned.
                if (formatter != null)
                {
                    CPRevision = Convert.ToDouble((formatter.Format(CPRevisionConformal,"")).Trim('x'));
                }

                return CPRevision;
            }
        }    
        #endregion

    }
}
