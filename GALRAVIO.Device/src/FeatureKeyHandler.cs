/*
 * Five feature handlers each watch one or two device data items and answer IsFeatureEnabled from
 * the last values they received. Each constructor registers its items with AddMonitoredItem.
 * Updates arrive in OnMonitoredItemValueChanged, which caches them in private fields, and
 * IsFeatureEnabled reads only that cache. Each handler therefore answers false until a first
 * update arrives. FeatureKeyHandler tests bits of a 16-bit feature key for each feature name,
 * sometimes together with device identity, license and other feature checks. The other handlers
 * map a single enable flag, mode code or sensor type code to an answer.
 */
using ProLink.Core.Client;
using ProLink.Core;
using System;
using System.Collections.Generic;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Maps feature names to bits of the cached FeatureKeyCode value, so one monitored number
    /// answers many different feature queries.
    /// </summary>
    public class FeatureKeyHandler : FeatureBase, IFeature
    {
        #region Variable
        /// <summary>
        /// Bit mask of licensed features, parsed from FeatureKeyCode. It starts at 0, so every bit
        /// test fails until a value has been received.
        /// </summary>
        ushort m_FeatureKey;
        #endregion Variable
        #region Properties
        public Dictionary<string, object> OldValueDic
        {
            get;
            set;
        }

        public Dictionary<string, object> CurrentValueDic
        {
            get;
            set;
        }
        #endregion Properties

        #region Constructor
        /// <summary>
        /// Constructor of the FeatureKeyHandler Class
        /// </summary>
        /// <param name="value">Current Feature Key</param>
        /// <param name="device">Current NDDA Device</param>
        public FeatureKeyHandler(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // Registration happens during construction, so the handler starts tracking
            // FeatureKeyCode as soon as it exists.
            Initialize();
        }
        #endregion Constructor

        #region Private Function

        /// <summary>
        /// TO Initialize feature
        /// </summary>
        internal void Initialize()
        {
            // Monitors FeatureKeyCode so that changes to it reach OnMonitoredItemValueChanged
            // below.
            AddMonitoredItem("FeatureKeyCode", "FeatureKeyCode", true);
        }
        #endregion

        #region EventHandling

        /// <summary>
        /// OnMonitoredItemValueChanged
        /// </summary>
        /// <param name="itemValueCollection"></param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            // Lets the base class handle the collection before this class pulls the key out of it.
            base.OnMonitoredItemValueChanged(itemValueCollection);
            // An update that lacks FeatureKeyCode, or carries a null value, keeps the previously
            // cached key.
            if (itemValueCollection.Contains("FeatureKeyCode") && itemValueCollection["FeatureKeyCode"].Value != null)
            {
                // The value's text is parsed as an unsigned 16-bit number. Text that is not a
                // whole number from 0 to 65535 makes TryParse fail and set the key to 0, which
                // turns every feature off.
                ushort.TryParse(itemValueCollection["FeatureKeyCode"].Value.ToString(), out m_FeatureKey);
            }
        }
        #endregion

        #region Public Function

        /// <summary>
        /// IsFeatureEnabled
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {

            // Starts as false, so names handled by neither the block below nor the switch answer
            // false.
            bool isSupportFeature = false;

            // These names are not switch cases, so their answer comes only from this block.
            // Example: a key of 48 (32 + 16) enables "ED" and "EDService" through bit 16.
            if (name == "ED" || name == "EDService")
            {
                // Bit 16 of the key.
                if ((m_FeatureKey & 16) != 0)
                {
                    isSupportFeature = true;
                }
            }
            else if (name == "API" || name == "APIService" || name == "IsAPIEnabledforCP")
            {
                // Bit 8 of the key. With a key of 48 the API names answer false, because 48 & 8 is
                // 0.
                if ((m_FeatureKey & 8) != 0)
                {
                    isSupportFeature = true;
                }
            }
            // The switch runs even after the block above, but none of its case names appear there,
            // so at most one of the two parts can set the result.
            switch (name)
            {
                // Uses the same bit 16 as "ED", so both answers always agree.
                case "IsEDEnabledforCP":
                    {
                        if ((m_FeatureKey & 16) != 0)
                        {
                            isSupportFeature = true;
                        }
                    }
                    break;

                // Bit 128 of the key.
                case "FrequencyInputOnly":
                    {
                        if ((m_FeatureKey & 128) != 0)
                        {
                            isSupportFeature = true;
                        }
                    }
                    break;

                case "None":
                    {
                        if ((m_FeatureKey & 0) != 0)
                        {
                            isSupportFeature = true;
                        }
                    }
                    break;

                // Bit 1 of the key.
                case "CustodyTransfer":
                    {
                        if ((m_FeatureKey & 1) != 0)
                        {
                            isSupportFeature = true;
                        }
                    }
                    break;

                // Bit 2 of the key. GasLinearization also reads this bit for some device types.
                case "FlowOnlyDevice":
                    {
                        if ((m_FeatureKey & 2) != 0)
                        {
                            isSupportFeature = true;
                        }
                    }
                    break;

                // Bit 32 of the key. With a key of 48 this case answers true.
                case "Batcher":
                    {
                        if ((m_FeatureKey & 32) != 0)
                        {
                            isSupportFeature = true;
                        }
                    }
                    break;

                // Bit 64 of the key.
                case "StdCurves":
                    {
                        if ((m_FeatureKey & 64) != 0)
                        {
                            isSupportFeature = true;
                        }
                    }
                    break;

                // Bit 256 of the key.
                case "PIDFunctionBlock":
                    {
                        if ((m_FeatureKey & 256) != 0)
                        {
                            isSupportFeature = true;
                        }
                    }
                    break;

                // Bit 512 of the key.
                case "AdvancedDiagnosticBlock":
                    {
                        if ((m_FeatureKey & 512) != 0)
                        {
                            isSupportFeature = true;
                        }
                    }
                    break;

                // Bit 1024 of the key.
                case "NOC":
                    {
                        if ((m_FeatureKey & 1024) != 0)
                        {
                            isSupportFeature = true;
                        }
                    }
                    break;
                // Bit 2048 of the key.
                case "MeterVerify":
                    {
                        if ((m_FeatureKey & 2048) != 0)
                        {
                            isSupportFeature = true;
                        }
                    }
                    break;
                // Bit 4096 of the key.
                case "TMR":
                    {
                        if ((m_FeatureKey & 4096) != 0)
                        {
                            isSupportFeature = true;
                        }
                    }
                    break;

                // The device context and its license service must both be present, even in the
                // case where the identity check alone would allow the feature.
                case "MarineBunkering":
                    {
                        if (_Device.Context != null && _Device.Context.LicenseService != null)
                        {
                            // Bit 16384 of the key is required before either the identity check or
                            // the license check is tried.
                            if ((m_FeatureKey & 16384) != 0)
                            {
                                // Type 65 needs software revision 78 or later, and type 70 needs
                                // 37 or later. Example: type 65 at revision 77 fails here and
                                // falls back to the license check below.
                                bool bIsSupportBunkering = (_Device.Identity.DeviceTypeCode == 65 && _Device.Identity.SoftwareRevision >= 78) ||
                                                           (_Device.Identity.DeviceTypeCode == 70 && _Device.Identity.SoftwareRevision >= 37);
                                if (bIsSupportBunkering)
                                {
                                    isSupportFeature = true;
                                }
                                else if (_Device.Context.LicenseService.IsValid("VelledexService"))
                                {
                                    isSupportFeature = true;
                                }
                            }
                        }
                    }
                    break;

                // The early breaks leave the result false when the device reports IsHart or a
                // software revision below 77. Example: revision 76 answers false even when bit
                // 32768 is set.
                case "FCFeature":
                    {
                        if (_Device.IsFeatureEnabled("IsHart"))
                            break;
                        if (_Device.Identity.SoftwareRevision < 77)
                            break;
                        // Shares bit 32768 with FuelConsumptionFeature, but also needs the device
                        // to report IsHart7Enabled.
                        if ((m_FeatureKey & 32768) != 0 && _Device.IsFeatureEnabled("IsHart7Enabled"))
                        {
                            isSupportFeature = true;
                        }
                    }
                    break;

                // Needs only bit 32768, so it can be true while FCFeature is false on the same
                // key.
                case "FuelConsumptionFeature":
                    {
                        if ((m_FeatureKey & 32768) != 0)
                        {
                            isSupportFeature = true;
                        }
                    }
                    break;

                // Device types 70, 72, 73 and 74 read bit 2 and all other types read bit 4.
                // Example: a key of 4 answers false on type 72 but true on type 65.
                case "GasLinearization":
                    {
                        if (_Device.Identity.DeviceTypeCode == 72 ||
                            _Device.Identity.DeviceTypeCode == 73 ||
                            _Device.Identity.DeviceTypeCode == 70 ||
                            _Device.Identity.DeviceTypeCode == 74
                            )
                        {
                            if ((m_FeatureKey & 2) != 0)
                            {
                                isSupportFeature = true;
                            }
                        }
                        else if ((m_FeatureKey & 4) != 0)
                        {
                            isSupportFeature = true;
                        }
                    }
                    break;

            }
            // Every case only ever sets the result to true, so false means no condition in the
            // matching branch passed.
            return isSupportFeature;
        }
        #endregion
    }  

    /// <summary>
    /// APIFeatureKeyHandler class
    /// </summary>
    public class APIFeatureKeyHandler : FeatureBase, IFeature
    {
        #region Properties
        public Dictionary<string, object> OldValueDic
        {
            get;
            set;
        }

        public Dictionary<string, object> CurrentValueDic
        {
            get;
            set;
        }
        #endregion Properties

        #region Constructor
        /// <summary>
        /// Calls Initialize during construction, so the item is monitored from the start.
        /// </summary>
        public APIFeatureKeyHandler(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        #endregion Constructor

        #region Private Function
        /// <summary>
        /// Initialize method to initilaize features and add monitor item
        /// </summary>
        private void Initialize()
        {
            // Monitors EnableAPI2540. The name argument of IsFeatureEnabled is ignored, so this
            // one value is the only input.
            AddMonitoredItem("EnableAPI2540", "FeatureKeyCode", true);
        }
        #endregion Private Function

        #region Public Function
        /// <summary>
        /// IsFeatureEnabled
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            // Only a value of exactly 1 counts as enabled. A value of 0, 2 or any other number
            // answers false.
            if (_isAPIFeatureEnabled == 1)
            {
                return true;
            }
            return false;
        }
        #endregion Public Function
        #region Variable Members

        /// <summary>
        /// isAPIFeatureEnabled
        /// </summary>
        private int _isAPIFeatureEnabled;
        #endregion Variable Members
        #region EventHandling
        /// <summary>
        /// OnMonitoredItemValueChanged class
        /// </summary>
        /// <param name="itemValueCollection"></param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("EnableAPI2540"))
            {
                // Convert.ToInt16 turns a null value into 0. A value outside the Int16 range
                // throws OverflowException.
                _isAPIFeatureEnabled = Convert.ToInt16(itemValueCollection["EnableAPI2540"].Value);
            }
        }
        #endregion EventHandling
    }

    /// <summary>
    /// EDFeatureKeyHandler class
    /// </summary>
    public class EDFeatureKeyHandler : FeatureBase, IFeature
    {
        #region Variable Members

        /// <summary>
        /// isEDFeatureEnabled
        /// </summary>
        private int _isEDFeatureEnabled;

        /// <summary>
        /// isEDEnhancedDensityModeState
        /// </summary>
        private byte _isEDEnhancedDensityModeState;
        #endregion Variable Members
        #region Properties
        #region IFeature Members
        public Dictionary<string, object> OldValueDic
        {
            get;
            set;
        }

        public Dictionary<string, object> CurrentValueDic
        {
            get;
            set;
        }
        #endregion
        #endregion Properties
        #region Constructor
        /// <summary>
        /// Constructor of the EDFeatureKeyHandler Class
        /// </summary>
        /// <param name="value">Current Feature Key</param>
        /// <param name="device">Current NDDA Device</param>

        public EDFeatureKeyHandler(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // Registration depends on the device configuration, so it must happen after the base
            // constructor has stored the device.
            Initialize();
        }
        #endregion Constructor
        #region Private Function

        /// <summary>
        /// Initialize method to initilaize features
        /// </summary>
        private void Initialize()
        {
            // Each item is registered only if the device configuration defines a tag for it. A
            // missing item leaves its field at 0, and every query that needs it answers false.
            if (_Device.NDDADeviceConfiguration.GetDataItemTag("EnableEnhancedDensity") != null)
            {
                AddMonitoredItem("EnableEnhancedDensity", "FeatureKeyCode", true);
            }
            if (_Device.NDDADeviceConfiguration.GetDataItemTag("EnhancedDensityMode") != null)
            {
                AddMonitoredItem("EnhancedDensityMode", "FeatureKeyCode", true);
            }
        }
        #endregion Private Function

        #region Public Function

        /// <summary>
        /// IsFeatureEnabled
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            bool isEDEnabled = false;
            // "ED" and "IsMassConcSGOrMassConcDens" return true straight from their case.
            // "IsVolConSGOrVolConDens" goes through isEDEnabled. Any other name answers false.
            switch (name)
            {
                case "ED":
                    {
                        if (_isEDFeatureEnabled == 1)
                        {
                            return true;
                        }
                    }
                    break;

                case "IsMassConcSGOrMassConcDens":
                    {
                        if (_isEDFeatureEnabled == 1)
                        {
                            // Needs the enable flag to be 1 and the mode to be 3 or 4. Example:
                            // flag 1 with mode 5 answers false here but true for the VolCon name.
                            if (_isEDEnhancedDensityModeState == 3 ||
                                _isEDEnhancedDensityModeState == 4)
                            {
                                return true;
                            }
                        }
                    }
                    break;
                case "IsVolConSGOrVolConDens":
                    {
                        if (_isEDFeatureEnabled == 1)
                        {
                            // Needs the enable flag to be 1 and the mode to be 5 or 6.
                            if (_isEDEnhancedDensityModeState == 5 ||
                                _isEDEnhancedDensityModeState == 6)
                            {
                                isEDEnabled = true;
                            }
                        }
                    }
                    break;
            }
            return isEDEnabled;
        }
        #endregion Public Function
        #region EventHandling
        /// <summary>
        /// OnMonitoredItemValueChanged method
        /// </summary>
        /// <param name="itemValueCollection"></param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("EnableEnhancedDensity"))
            {
                // Both items may arrive in the same collection, and each one is stored
                // independently. A null value converts to 0.
                _isEDFeatureEnabled = Convert.ToInt16(itemValueCollection["EnableEnhancedDensity"].Value);
            }
            if (itemValueCollection.Contains("EnhancedDensityMode"))
            {
                // Convert.ToByte throws OverflowException for values outside 0 to 255, so the mode
                // must fit in a byte.
                _isEDEnhancedDensityModeState = Convert.ToByte(itemValueCollection["EnhancedDensityMode"].Value);
            }
        }
        #endregion EventHandling
    }

    /// <summary>
    /// BatcherFeatureKeyHandler class
    /// </summary>
    public class BatcherFeatureKeyHandler : FeatureBase, IFeature
    {
        #region Variable Members
        /// <summary>
        /// Cached value of EnableDiscreteBatcher. It stays false until the first update arrives.
        /// </summary>
        private bool EnableDiscreteBatcher;
        #endregion Variable Members

        #region Constructor
        /// <summary>
        /// Constructor of the BatcherFeatureKeyHandler Class
        /// </summary>
        /// <param name="value">Current Feature Key</param>
        /// <param name="device">Current NDDA Device</param>
        public BatcherFeatureKeyHandler(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // Registration happens in the constructor, so the flag can update from the first value
            // change onward.
            Initialize();
        }
        #endregion Constructor

        #region Private Function

        /// <summary>
        /// TO Initialize feature
        /// </summary>
        private void Initialize()
        {
            // Monitors EnableDiscreteBatcher, the only input to this handler.
            AddMonitoredItem("EnableDiscreteBatcher", "FeatureKeyCode", true);
        }
        #endregion Private Function

        #region Properties
        /// <summary>
        /// OldValueDic - Interface property implementation
        /// </summary>
        public Dictionary<string, object> OldValueDic
        {
            get;
            set;
        }

        /// <summary>
        /// CurrentValueDic - Interface property implementation
        /// </summary>
        public Dictionary<string, object> CurrentValueDic
        {
            get;
            set;
        }
        #endregion Properties

        #region Public Function

        /// <summary>
        /// IsFeatureEnabled
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            // The name argument is ignored, so every query returns the same cached flag.
            return EnableDiscreteBatcher;
        }
        #endregion

        #region EventHandling

        /// <summary>
        /// OnMonitoredItemValueChanged
        /// </summary>
        /// <param name="itemValueCollection"></param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("EnableDiscreteBatcher"))
            {
                // Convert.ToBoolean turns null into false and any nonzero number into true.
                EnableDiscreteBatcher = Convert.ToBoolean(itemValueCollection["EnableDiscreteBatcher"].Value);
            }
        }
        #endregion
    }

    #region SensorTypeCodeFeature
    /// <summary>
    /// Answers whether the cached SensorTypeCode equals 1, whatever feature name is asked about.
    /// </summary>
    public class SensorTypeCodeFeature : FeatureBase, IFeature
    {
        #region Variable Members
        /// <summary>
        /// Last received SensorTypeCode. Its initial 0 answers false.
        /// </summary>
        int SensorTypeCode;
        #endregion Variable Members
        #region Constructor
        /// <summary>
        /// Constructor of the SensorTypeCodeFeature Class
        /// </summary>
        /// <param name="value">Current Feature Key</param>
        /// <param name="device">Current NDDA Device</param>
        public SensorTypeCodeFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // Registers the monitored item as part of construction.
            Initialize();
        }
        #endregion Constructor
        #region Private Function

        /// <summary>
        /// TO Initialize feature
        /// </summary>
        private void Initialize()
        {
            // Monitors SensorTypeCode for OnMonitoredItemValueChanged.
            AddMonitoredItem("SensorTypeCode", "FeatureKeyCode", true);
        }
        #endregion Private Function

        #region Properties
        public Dictionary<string, object> OldValueDic
        {
            get;
            set;
        }

        public Dictionary<string, object> CurrentValueDic
        {
            get;
            set;
        }
        #endregion Properties

        #region Public Function
        public bool IsFeatureEnabled(string name)
        {
            // Only a code of exactly 1 enables the feature. Every other code, including the
            // initial 0, answers false.
            if (SensorTypeCode == 1)
            {
                return true;
            }
            return false;
        }
        #endregion
        #region EventHandling
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            // Convert.ToInt32 turns a null value into 0, which answers false.
            SensorTypeCode = Convert.ToInt32(itemValueCollection["SensorTypeCode"].Value);

        }
        #endregion
    }
    #endregion
}
