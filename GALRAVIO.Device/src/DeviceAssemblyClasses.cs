using System.Collections.Generic;
using System;
using ProLink.Core.Configuration;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.Core.Util;
using NLog;
using System.Linq;

namespace GALRAVIO.Device
{
    /// <summary>
    /// SecureModeFeature class
    /// </summary>
    public class SecureModeFeature : FeatureBase, IFeature
    {
        //Prolink.exe -fieldops
        #region Private fields
        private string _Argument;
        #endregion

        #region Constructors
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary> 
        /// Constructor 
        /// </summary> 
        /// <param name="value">Feature's unique value identifier.</param> 
        /// <param name="device">The device. </param> 
        public SecureModeFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Intialize the features
        /// </summary>
        private void Initialize()
        {
            // All start-up switches are joined and lower-cased so the checks below match a switch
            // anywhere in the list and in any case.
            _Argument = string.Join(",", ProLinkPath.Args).ToLower();
        }
        #endregion

        #region IInvokablePart Members
        /// <summary> 
        /// If the feature is enabled for the device, then return true. 
        /// </summary> 
        /// <param name="name">The name of the feature.</param> 
        /// <returns>True if the specified feature is available. False if it is not available.</returns> 
        public bool IsFeatureEnabled(string name)
        {
            // Each name enables only while its switch is present; the text match is a substring
            // test, so any argument containing the word counts.
            if (name == "IsNewSensorEnabled")
                return (this._Argument.Contains("fieldops"));

            if (name == "IsAlertSimulationEnabled")
                return (this._Argument.Contains("testops"));

            if (name == "IsLDOptimizationEnabled")
                return (this._Argument.Contains("ldoptimization"));


            // Unknown feature names are always reported as disabled.
            return false;
        }

        #endregion
    }

    /// <summary>
    /// OrionDeviceRemoteFeature class
    /// </summary>
    public class OrionDeviceRemoteFeature : FeatureBase, IFeature
    {
        #region Private fields
        #endregion

        #region Constructors
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        private int OrionDeviceTypeCode = -1;
        private int OrionTransmitterType = -1;
        private short SoftwareVersion = -1;
        /// <summary>
        /// Constructor
        /// OrionDeviceRemoteFeature class constructor implementation
        /// </summary>
        /// <param name="value">Value</param>
        /// <param name="device">InvokablePart</param>
        public OrionDeviceRemoteFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Intialize the features
        /// </summary>
        private void Initialize()
        {
            // Each tag is monitored only if this device defines it, so a missing tag leaves its
            // field at -1 and every Orion check fails.
            if (_Device.NDDADeviceConfiguration.GetDataItemTag("DeviceTypeCodeForAttachedCore") != null)
            {
                base.AddMonitoredItem("DeviceTypeCodeForAttachedCore", "FeatureKeyCode", true);
            }

            if (_Device.NDDADeviceConfiguration.GetDataItemTag("Oriontransmittertype") != null)
            {
                base.AddMonitoredItem("Oriontransmittertype", "FeatureKeyCode", true);
            }
            if (_Device.NDDADeviceConfiguration.GetDataItemTag("Model700SoftwareRevision") != null)
            {
                base.AddMonitoredItem("Model700SoftwareRevision", "FeatureKeyCode", true);
            }
        }
        /// <summary>
        /// Overrides OnMonitoredItemValueChanged
        /// 0ver Ride the methods to add additional logic for monitored item
        /// </summary>
        /// <param name="itemValueCollection">itemValueCollection</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            // Null values are skipped so the last known reading is kept instead of being reset.
            if (itemValueCollection.Contains("DeviceTypeCodeForAttachedCore") && itemValueCollection["DeviceTypeCodeForAttachedCore"].Value != null)
            {
                OrionDeviceTypeCode = Convert.ToInt32(itemValueCollection["DeviceTypeCodeForAttachedCore"].Value);
            }

            if (itemValueCollection.Contains("Oriontransmittertype") && itemValueCollection["Oriontransmittertype"].Value != null)
            {
                OrionTransmitterType = Convert.ToInt32(itemValueCollection["Oriontransmittertype"].Value);
            }
            if (itemValueCollection.Contains("Model700SoftwareRevision") && itemValueCollection["Model700SoftwareRevision"].Value != null)
            {
                // A value that does not parse leaves SoftwareVersion at 0, which fails the ">= 20"
                // checks.
                short.TryParse(itemValueCollection["Model700SoftwareRevision"].Value.ToString(),out SoftwareVersion);
            }
        }
        #endregion

        #region IInvokablePart Members
        /// <summary>
        /// if the feature is enabled for the device, then return true.
        /// </summary>
        /// <param name="name">The name of the feature.</param> 
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            bool enabled = false;

            // Every transmitter check is gated on device type code 61; any other code, or an
            // unknown name, returns false.
            switch (name)
            {
                case "IsOrionConnected":
                    enabled = (OrionDeviceTypeCode == 61);
                    break;
                case "IsOrionCDMRemote":
                    if (OrionDeviceTypeCode == 61)
                        enabled = (OrionTransmitterType == 131);
                    break;
                case "IsOrionForkDensityRemote":
                    if (OrionDeviceTypeCode == 61)
                        enabled = (OrionTransmitterType == 130);
                    break;
                case "IsOrionVisconicRemote":
                    if (OrionDeviceTypeCode == 61)
                        enabled = (OrionTransmitterType == 134);
                    break;
                case "IsOrionV2Connected":
                    // Orion with Model 700 field mount transmitter connected
                    if (OrionDeviceTypeCode == 61)
                    {
                        // V2 needs software revision 20 or higher plus one of the three
                        // transmitter types used by the remote checks above.
                        if (SoftwareVersion >= 20 && (OrionTransmitterType == 134 || OrionTransmitterType == 130 || OrionTransmitterType == 131))
                        {
                            enabled = true;
                        }
                        else
                        {
                            enabled = false;
                        }
                    }
                    break;
                case "IsOrionV2CDMConnected":
                    // Orion with Model 700 field mount transmitter connected that is CDM Gas Density SG
                    if (OrionDeviceTypeCode == 61)
                    {
                        if (SoftwareVersion >= 20 && OrionTransmitterType == 131)
                        {
                            enabled = true;
                        }
                        else
                        {
                            enabled = false;
                        }
                    }
                    break;
                case "IsOrionV2FVMConnected":
                    // Orion with Model 700 field mount transmitter connected that is Field Visc/Dens (FVM)
                    if (OrionDeviceTypeCode == 61)
                    {
                        if (SoftwareVersion >= 20 && OrionTransmitterType == 134)
                        {
                            enabled = true;
                        }
						else
						{
							enabled = false;
						}
                    }
                    break;
            }

            return enabled;
        }

        #endregion
    }

    /// <summary>
    /// OMIL feature enable or disable
    /// </summary>
    public class IsOMILEnabled : FeatureBase, IFeature
    {
        #region Private fields
        private int _WorldAreaCode;
        #endregion

        #region Constructors
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary> 
        /// Constructor 
        /// </summary> 
        /// <param name="value">Feature's unique value identifier.</param> 
        /// <param name="device">The device. </param> 
        public IsOMILEnabled(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Intialize the features
        /// </summary>
        private void Initialize()
        {
            base.AddMonitoredItem("WorldAreaCode", "FeatureKeyCode", true);
        }
        #endregion

        #region IInvokablePart Members
        /// <summary> 
        /// If the feature is enabled for the device, then return true. 
        /// </summary> 
        /// <param name="name">The name of the feature.</param> 
        /// <returns>True if the specified feature is available. False if it is not available.</returns> 
        public bool IsFeatureEnabled(string name)
        {
            // The feature name is ignored; the result depends only on the world area code being 1.
            if (_WorldAreaCode == 0x0001)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Override function to add additional logic for monitored item
        /// </summary>
        /// <param name="itemValueCollection">itemValueCollection</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("WorldAreaCode"))
            {
                // Convert.ToInt16 throws if the device value is outside the 16-bit range; a null
                // value converts to 0.
                _WorldAreaCode = Convert.ToInt16(itemValueCollection["WorldAreaCode"].Value);
            }
        }
        #endregion
    }

    /// <summary>
    /// IsReferredViscosityMultiCurveASTM class
    /// </summary>
    public class IsReferredViscosityMultiCurveASTM : FeatureBase, IFeature
    {

        #region Private fields
        private int _IsReferredViscosityMultiCurveASTM;
        #endregion

        #region Constructors
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary> 
        /// Constructor 
        /// </summary> 
        /// <param name="value">Feature's unique value identifier.</param> 
        /// <param name="device">The device. </param> 
        public IsReferredViscosityMultiCurveASTM(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Intialize the features
        /// </summary>
        private void Initialize()
        {
            // The three referred-viscosity classes watch the same item and each matches one method
            // value: 1 here, 0 for single curve, 2 for matrix referral.
            base.AddMonitoredItem("DEN_ReferredViscMethod", "FeatureKeyCode", true);
        }
        #endregion

        #region IInvokablePart Members
        /// <summary> 
        /// If the feature is enabled for the device, then return true. 
        /// </summary> 
        /// <param name="name">The name of the feature.</param> 
        /// <returns>True if the specified feature is available. False if it is not available.</returns> 
        public bool IsFeatureEnabled(string name)
        {
            if (_IsReferredViscosityMultiCurveASTM == 0x0001)
                return true;

            return false;
        }
        /// <summary>
        /// Override function to add additional logic for monitored item
        /// </summary>
        /// <param name="itemValueCollection">itemValueCollection</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("DEN_ReferredViscMethod"))
            {
                _IsReferredViscosityMultiCurveASTM = Convert.ToInt16(itemValueCollection["DEN_ReferredViscMethod"].Value);
            }
        }
        #endregion

    }

    /// <summary>
    /// IsReferredViscositySingleCurve class
    /// </summary>
    public class IsReferredViscositySingleCurve : FeatureBase, IFeature
    {
        #region Private fields
        private ushort ReferredViscositySingleCurve;
        #endregion

        #region Constructors
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary> 
        /// Constructor 
        /// </summary> 
        /// <param name="value">Feature's unique value identifier.</param> 
        /// <param name="device">The device. </param> 
        public IsReferredViscositySingleCurve(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Intialize the features
        /// </summary>
        private void Initialize()
        {
            base.AddMonitoredItem("DEN_ReferredViscMethod", "FeatureKeyCode", true);
        }
        #endregion

        #region IInvokablePart Members
        /// <summary> 
        /// If the feature is enabled for the device, then return true. 
        /// </summary> 
        /// <param name="name">The name of the feature.</param> 
        /// <returns>True if the specified feature is available. False if it is not available.</returns> 
        public bool IsFeatureEnabled(string name)
        {
            // Before the first value arrives the field is 0, so single curve reads as enabled
            // until the device reports otherwise.
            if (ReferredViscositySingleCurve == 0x0000)
                return true;

            return false;
        }
        /// <summary>
        /// Override function to add additional logic for monitored item
        /// </summary>
        /// <param name="itemValueCollection">itemValueCollection</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("DEN_ReferredViscMethod"))
            {
                ReferredViscositySingleCurve = Convert.ToUInt16(itemValueCollection["DEN_ReferredViscMethod"].Value);
            }
        }
        #endregion
    }

    /// <summary>
    /// IsReferredViscosityMatrixReferral class
    /// </summary>
    public class IsReferredViscosityMatrixReferral : FeatureBase, IFeature
    {
        #region Private fields
        private ushort ReferredViscosityMatrixReferral;
        #endregion

        #region Constructors
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary> 
        /// Constructor 
        /// </summary> 
        /// <param name="value">Feature's unique value identifier.</param> 
        /// <param name="device">The device. </param> 
        public IsReferredViscosityMatrixReferral(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Intialize the features
        /// </summary>
        private void Initialize()
        {
            base.AddMonitoredItem("DEN_ReferredViscMethod", "FeatureKeyCode", true);
        }
        #endregion

        #region IInvokablePart Members
        /// <summary> 
        /// If the feature is enabled for the device, then return true. 
        /// </summary> 
        /// <param name="name">The name of the feature.</param> 
        /// <returns>True if the specified feature is available. False if it is not available.</returns> 
        public bool IsFeatureEnabled(string name)
        {
            if (ReferredViscosityMatrixReferral == 0x0002)
                return true;

            return false;
        }
        /// <summary>
        /// Override function to add additional logic for monitored item
        /// </summary>
        /// <param name="itemValueCollection">itemValueCollection</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("DEN_ReferredViscMethod"))
            {
                ReferredViscosityMatrixReferral = Convert.ToUInt16(itemValueCollection["DEN_ReferredViscMethod"].Value);
            }
        }
        #endregion
    }

    ///<summary>
    ///IsEnhancedDensitySpecificGravity class
    ///</summary>
    public class IsEnhancedDensityModeSpecificGravity : FeatureBase, IFeature
    {
        #region Private fields
        private int _IsEnhancedDensityModeSpecificGravity;
        #endregion

        #region Constructors
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }        
        /// <summary> 
        /// Constructor 
        /// </summary> 
        /// <param name="value">Feature's unique value identifier.</param> 
        /// <param name="device">The device. </param> 
        public IsEnhancedDensityModeSpecificGravity(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Intialize the features
        /// </summary>
        private void Initialize()
        {
            base.AddMonitoredItem("EnhancedDensityMode", "FeatureKeyCode", true);
        }
        #endregion

        #region IInvokablePart Members
        /// <summary> 
        /// If the feature is enabled for the device, then return true. 
        /// </summary> 
        /// <param name="name">The name of the feature.</param> 
        /// <returns>True if the specified feature is available. False if it is not available.</returns> 
        public bool IsFeatureEnabled(string name)
        {
            // Either mode 1 or mode 2 counts as enabled.
            if (_IsEnhancedDensityModeSpecificGravity == 0x02 || _IsEnhancedDensityModeSpecificGravity == 0x01)
                return true;

            return false;
        }
        /// <summary>
        /// Override function to add additional logic for monitored item
        /// </summary>
        /// <param name="itemValueCollection">itemValueCollection</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("EnhancedDensityMode"))
            {
                _IsEnhancedDensityModeSpecificGravity = Convert.ToInt16(itemValueCollection["EnhancedDensityMode"].Value);
            }
        }
        #endregion
    }

    /// <summary>
    /// IsEnableMVDTBR class
    /// </summary>
    public class IsEnableMVDTBR : FeatureBase, IFeature
    {
        #region Private fields
        private ushort IsEnabledMVDTBR;
        #endregion

        #region Constructors
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary> 
        /// Constructor 
        /// </summary> 
        /// <param name="value">Feature's unique value identifier.</param> 
        /// <param name="device">The device. </param> 
        public IsEnableMVDTBR(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Intialize the features
        /// </summary>
        private void Initialize()
        {
            base.AddMonitoredItem("EnableMVDTBR", "FeatureKeyCode", true);
        }
        #endregion

        #region IInvokablePart Members
        /// <summary> 
        /// If the feature is enabled for the device, then return true. 
        /// </summary> 
        /// <param name="name">The name of the feature.</param> 
        /// <returns>True if the specified feature is available. False if it is not available.</returns> 
        public bool IsFeatureEnabled(string name)
        {
            if (IsEnabledMVDTBR == 0x01)
                return true;

            return false;
        }
        /// <summary>
        /// Override function to add additional logic for monitored item
        /// </summary>
        /// <param name="itemValueCollection">itemValueCollection</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("EnableMVDTBR"))
            {
                IsEnabledMVDTBR = Convert.ToUInt16(itemValueCollection["EnableMVDTBR"].Value);
            }
        }
        #endregion
    }

    /// <summary>
    /// IsTBREnabled class
    /// </summary>
    public class IsTBREnabled : FeatureBase, IFeature
    {
        #region Private fields
        private int TBR;
        #endregion

        #region Constructors
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary> 
        /// Constructor 
        /// </summary> 
        /// <param name="value">Feature's unique value identifier.</param> 
        /// <param name="device">The device. </param> 
        public IsTBREnabled(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Intialize the features
        /// </summary>
        private void Initialize()
        {
            base.AddMonitoredItem("EnableDisableTBR", "FeatureKeyCode", true);
        }
        #endregion

        #region IInvokablePart Members
        /// <summary> 
        /// If the feature is enabled for the device, then return true. 
        /// </summary> 
        /// <param name="name">The name of the feature.</param> 
        /// <returns>True if the specified feature is available. False if it is not available.</returns> 
        public bool IsFeatureEnabled(string name)
        {
            if (TBR == 0x0001)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Override function to add additional logic for monitored item
        /// </summary>
        /// <param name="itemValueCollection">itemValueCollection</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("EnableDisableTBR"))
            {
                TBR = Convert.ToInt16(itemValueCollection["EnableDisableTBR"].Value);
            }
        }
        #endregion
    }

    /// <summary>
    /// IsShrinkageFactorCoilEnabled class
    /// </summary>
    public class IsShrinkageFactorCoilEnabled : FeatureBase, IFeature
    {
        #region Private fields
        private bool ShrinkageFactor;
        #endregion

        #region Constructors
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary> 
        /// Constructor 
        /// </summary> 
        /// <param name="value">Feature's unique value identifier.</param> 
        /// <param name="device">The device. </param> 
        public IsShrinkageFactorCoilEnabled(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Intialize the features
        /// </summary>
        private void Initialize()
        {
            base.AddMonitoredItem("ShrinkageFactorCalculation_On", "FeatureKeyCode", true);
        }
        #endregion

        #region IInvokablePart Members
        /// <summary> 
        /// If the feature is enabled for the device, then return true. 
        /// </summary> 
        /// <param name="name">The name of the feature.</param> 
        /// <returns>True if the specified feature is available. False if it is not available.</returns> 
        public bool IsFeatureEnabled(string name)
        {
            return ShrinkageFactor;
        }
        /// <summary>
        /// Override function to add additional logic for monitored item
        /// </summary>
        /// <param name="itemValueCollection">itemValueCollection</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("ShrinkageFactorCalculation_On"))
            {
                // A null value converts to false, so the feature reads as off.
                ShrinkageFactor = Convert.ToBoolean(itemValueCollection["ShrinkageFactorCalculation_On"].Value);
            }
        }
        #endregion
    }

    /// <summary>
    /// LicenseAndFeatureVerification class
    /// </summary>
    public class LicenseAndFeatureVerification : FeatureBase, IFeature
    {
        #region Constructors
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary> 
        /// Constructor 
        /// </summary> 
        /// <param name="value">Feature's unique value identifier.</param> 
        /// <param name="device">The device. </param> 
        public LicenseAndFeatureVerification(string value, ClientNDDADevice device)
            : base(value, device)
        { }
        #endregion

        #region IInvokablePart Members
        /// <summary> 
        /// If the feature is enabled for the device, then return true. 
        /// </summary> 
        /// <param name="name">The name of the feature.</param> 
        /// <returns>True if the specified feature is available. False if it is not available.</returns> 
        public bool IsFeatureEnabled(string name)
        {
            // check respective license and its corresponding feature enabled
            if (name == "IsChannelAPrimarymAOutput")
            {
                return this.FeatureCheck("IsChannelALicensed", "ChannelAPrimarymAOutput");
            }
            else if (name == "IsChannelASecondaryDiscreteOutput")
            {
                return this.FeatureCheck("IsChannelALicensed", "ChannelASecondaryDiscreteOutput");
            }
            else if (name == "IsChannelASecondaryFrequencyOutput")
            {
                return this.FeatureCheck("IsChannelALicensed", "ChannelASecondaryFrequencyOutput");
            }
            else if (name == "IsChannelBSecondaryOutput")
            {
                return this.FeatureCheck("IsChannelBLicensed", "ChannelBSecondaryOutput");
            }
            else if (name == "IsChannelBSecondaryFrequencyOutput")
            {
                return this.FeatureCheck("IsChannelBLicensed", "ChannelBSecondaryFrequencyOutput");
            }
            else if (name == "IsChannelBFrequencyOutput")
            {
                return this.FeatureCheck("IsChannelBLicensed", "ChannelBFrequencyOutput");
            }
            else if (name == "IsChannelBDiscreteOutput")
            {
                return this.FeatureCheck("IsChannelBLicensed", "ChannelBDiscreteOutput");
            }
            else if (name == "IsChannelBDiscreteInput" || name == "IsChannelBDiscreteIntput")
            {
                return this.FeatureCheck("IsChannelBLicensed", "ChannelBDiscreteInput");
            }
            else if (name == "IsChannelCDiscreteOutput")
            {
                return this.FeatureCheck("IsChannelCLicensed", "ChannelCDiscreteOutput");
            }
            else if (name == "IsChannelCTertiaryOutput")
            {
                return this.FeatureCheck("IsChannelCLicensed", "ChannelCTertiaryOutput");
            }
            else if (name == "IsChannelCFrequency")
            {
                return this.FeatureCheck("IsChannelCLicensed", "ChannelCFrequency");
            }
            else if (name == "IsChannelCSecondaryDiscreteOutput")
            {
                return this.FeatureCheck("IsChannelCLicensed", "ChannelCSecondaryDiscreteOutput");
            }
            else if (name == "IsChannelDSecondaryDiscreteOutput")
            {
                return this.FeatureCheck("IsChannelDLicensed", "ChannelDSecondaryDiscreteOutput");
            }
            else if (name == "IsChannelCDiscreteInput")
            {
                return this.FeatureCheck("IsChannelCLicensed", "ChannelCDiscreteInput");
            }
            else if (name == "IsChannelDSecondaryFrequencyOutput")
            {
                return this.FeatureCheck("IsChannelDLicensed", "ChannelDSecondaryFrequencyOutput");
            }
            else if (name == "IsChannelDTertiaryDiscreteOutput")
            {
                return this.FeatureCheck("IsChannelDLicensed", "ChannelDTertiaryDiscreteOutput");
            }
            else if (name == "IsChannelDSecondaryDiscreteInput")
            {
                return this.FeatureCheck("IsChannelDLicensed", "ChannelDSecondaryDiscreteInput");
            }
            else if (name == "IsChannelDPrimaryInput")
            {
                return this.FeatureCheck("IsChannelDLicensed", "ChannelDPrimaryInput");
            }
            else if (name == "IsChannelDFrequencyInput")
            {
                return this.FeatureCheck("IsChannelDLicensed", "ChannelDFrequencyInput");
            }
            else if (name == "IsAPIFeatureEnabled")
            {
                return this.FeatureCheck("IsAPIFeatureLicensed", "API");
            }
            else if (name == "IsEDFeatureEnabled")
            {
                return this.FeatureCheck("IsCMFeatureLicensed", "ED");
            }
            else if (name == "IsTBRFeatureEnabled")
            {
                return this.FeatureCheck("IsTBRFeatureLicensed", "IsTBRFeatureCoilEnabled");
            }

            return false;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Checks for the feature licensed and feature enabled
        /// </summary>
        /// <param name="channelLicensed"></param>
        /// <param name="featureEnabled"></param>
        /// <returns></returns>
        private bool FeatureCheck(string channelLicensed, string featureEnabled)
        {
            // The licence and feature names are joined into one expression, so both must hold for
            // the feature to show, e.g. "IsChannelALicensed And ChannelAPrimarymAOutput".
            if (_Device.IsFeatureSetMatch(channelLicensed + " And " + featureEnabled))
            {
                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// LicenseOrFeatureVerification class
    /// </summary>
    public class LicenseOrFeatureVerification : FeatureBase, IFeature
    {
        #region Constructors
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary> 
        /// Constructor 
        /// </summary> 
        /// <param name="value">Feature's unique value identifier.</param> 
        /// <param name="device">The device. </param> 
        public LicenseOrFeatureVerification(string value, ClientNDDADevice device)
            : base(value, device)
        { }
        #endregion

        #region IInvokablePart Members
        /// <summary> 
        /// If the feature is enabled for the device, then return true. 
        /// </summary> 
        /// <param name="name">The name of the feature.</param> 
        /// <returns>True if the specified feature is available. False if it is not available.</returns> 
        public bool IsFeatureEnabled(string name)
        {
            // check respective license and its corresponding feature enabled
            if (name == "IsChannelAPrimarymAOutput")
            {
                return this.FeatureCheck("IsChannelALicensed", "ChannelAPrimarymAOutput");
            }

            if (name == "IsChannelBSecondaryOutput")
            {
                return this.FeatureCheck("IsChannelBLicensed", "ChannelBSecondaryOutput");
            }

            if (name == "IsChannelBSecondaryFrequencyOutput")
            {
                return this.FeatureCheck("IsChannelBLicensed", "ChannelBSecondaryFrequencyOutput");
            }

            if (name == "IsChannelBDiscreteOutput")
            {
                return this.FeatureCheck("IsChannelBLicensed", "ChannelBDiscreteOutput");
            }

            if (name == "IsChannelCTertiaryOutput")
            {
                return this.FeatureCheck("IsChannelCLicensed", "ChannelCTertiaryOutput");
            }

            if (name == "IsChannelCFrequency")
            {
                return this.FeatureCheck("IsChannelCLicensed", "ChannelCFrequency");
            }

            if (name == "IsChannelCSecondaryDiscreteOutput")
            {
                return this.FeatureCheck("IsChannelCLicensed", "ChannelCSecondaryDiscreteOutput");
            }

            if (name == "IsChannelCDiscreteInput")
            {
                return this.FeatureCheck("IsChannelCLicensed", "ChannelCDiscreteInput");
            }

            if (name == "IsChannelDSecondaryFrequencyOutput")
            {
                return this.FeatureCheck("IsChannelDLicensed", "ChannelDSecondaryFrequencyOutput");
            }

            if (name == "IsChannelDTertiaryDiscreteOutput")
            {
                return this.FeatureCheck("IsChannelDLicensed", "ChannelDTertiaryDiscreteOutput");
            }

            if (name == "IsChannelDSecondaryDiscreteInput")
            {
                return this.FeatureCheck("IsChannelDLicensed", "ChannelDSecondaryDiscreteInput");
            }

            if (name == "IsChannelDPrimaryInput")
            {
                return this.FeatureCheck("IsChannelDLicensed", "ChannelDPrimaryInput");
            }

            if (name == "IsChannelDFrequencyInput")
            {
                return this.FeatureCheck("IsChannelDLicensed", "ChannelDFrequencyInput");
            }

            if (name == "IsAPIFeatureEnabled")
            {
                return this.FeatureCheck("IsAPIFeatureLicensed", "API");
            }

            if (name == "IsEDFeatureEnabled")
            {
                return this.FeatureCheck("IsCMFeatureLicensed", "ED");
            }

            if (name == "IsTBRFeatureEnabled")
            {
                return this.FeatureCheck("IsTBRFeatureLicensed", "IsTBRFeatureCoilEnabled");
            }

            if (name == "IsChannelBFrequency")
            {
                return this.FeatureCheck("IsChannelBLicensed", "ChannelBFrequency");
            }

            return false;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Checks for the feature licensed or feature enabled
        /// </summary>
        /// <param name="channelLicensed"></param>
        /// <param name="featureEnabled"></param>
        /// <returns></returns>
        private bool FeatureCheck(string channelLicensed, string featureEnabled)
        {
            // Same pairs as the And variant, but either the licence or the feature alone is enough
            // here.
            if (_Device.IsFeatureSetMatch(channelLicensed + " Or " + featureEnabled))
            {
                return true;
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// SaveConfigurationFeature class
    /// </summary>
    public class SaveConfigurationFeature : FeatureBase, IFeature
    {
        #region Constructors
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary> 
        /// Constructor 
        /// </summary> 
        /// <param name="value">Feature's unique value identifier.</param> 
        /// <param name="device">The device. </param>  
        public SaveConfigurationFeature(string value, ClientNDDADevice device)
            : base(value, device)
        { }
        #endregion

        #region IInvokablePart Members

        /// <summary> 
        /// If the feature is enabled for the device, then return true. 
        /// </summary> 
        /// <param name="name">The name of the feature.</param> 
        /// <returns>True if the specified feature is available. False if it is not available.</returns> 
        public bool IsFeatureEnabled(string name)
        {
            // Each option name is true only while the device's save/restore index equals its own
            // position 0 to 5; an unknown name or an index outside 0 to 5 gives false.
            if (((name == "IsSaveConfigtoInterMemory") && _Device.SaveorLoadFileConfigurationIndex == 0) //0
                || ((name == "IsSaveDeviceConfigtoComputer") && _Device.SaveorLoadFileConfigurationIndex == 1) //1
                || ((name == "IsSaveProLinkConfigtoComputer") && _Device.SaveorLoadFileConfigurationIndex == 2) //2
                || ((name == "IsRestoreConfigtoInterMemory") && _Device.SaveorLoadFileConfigurationIndex == 3) //3
                || ((name == "IsRestoreDeviceConfigtoComputer") && _Device.SaveorLoadFileConfigurationIndex == 4) // 4
                || ((name == "IsRestoreProLinkConfigtoComputer") && _Device.SaveorLoadFileConfigurationIndex == 5)) // 5
            {
                return true;
            }

            return false;
        }
        #endregion
    }

    /// <summary>
    /// IsSecureModeEnabled class
    /// </summary>
    public class IsSecureModeEnabled : FeatureBase, IFeature
    {
        #region Private fields
        private bool _isEnabled;
        private int _writeProtectValue;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        #endregion

        #region Constructors
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary> 
        /// Constructor 
        /// </summary> 
        /// <param name="value">Feature's unique value identifier.</param> 
        /// <param name="device">The device. </param> 
        public IsSecureModeEnabled(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Intialize the features
        /// </summary>
        private void Initialize()
        {
            // HART devices expose write protection under a separate item name, so only one of the
            // two is monitored.
            if (_Device.IsFeatureEnabled("IsHart"))
            {
                base.AddMonitoredItem("HART_EnableWriteProtection", "FeatureKeyCode", true);
            }
            else
            {
                base.AddMonitoredItem("EnableWriteProtection", "FeatureKeyCode", true);
            }
        }
        #endregion

        #region IInvokablePart Members
        /// <summary> 
        /// If the feature is enabled for the device, then return true. 
        /// </summary> 
        /// <param name="name">The name of the feature.</param> 
        /// <returns>True if the specified feature is available. False if it is not available.</returns> 
        public bool IsFeatureEnabled(string name)
        {
            try
            {
                // HART devices are judged by the write-protect code (0x09 means secured) and
                // others by the boolean flag; each flag is only filled from the matching monitored
                // item, so the other one stays at its default.
                if ((_isEnabled && !_Device.IsFeatureEnabled("IsHart")) ||
                   (_writeProtectValue == 0x09 && _Device.IsFeatureEnabled("IsHart")))
                {
                    // Secured Mode is enabled
                    return true;
                }
                else if (_isEnabled || _Device.IsFeatureEnabled("IsHart"))
                {
                    // Both branches below end in false, so this inner check does not change the
                    // result.
                    if (_writeProtectValue == 10 && !_Device.IsFeatureEnabled("IsHart"))
                    {
                        // Secured mode is not enabled
                        return false;
                    }
                }
                else
                {
                    // Secured mode is not enabled
                    return false;
                }

                return false;
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

            // Reached only when the check throws, so a failure reports secure mode as on rather
            // than off.
            return true;
        }
        /// <summary>
        /// Override function to add additional logic for monitored item
        /// </summary>
        /// <param name="itemValueCollection">itemValueCollection</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            // The same HART test picks the item here as in Initialize, so it must give the same
            // answer for the life of the device or the indexer reads an item that was never
            // monitored.
            if (_Device.IsFeatureEnabled("IsHart"))
            {
                this._writeProtectValue = Convert.ToInt16(itemValueCollection["HART_EnableWriteProtection"].Value);
            }
            else
            {
                this._isEnabled = Convert.ToBoolean(itemValueCollection["EnableWriteProtection"].Value);
            }
        }
        #endregion
    }

    /// <summary>
    /// IsReturnTransmitterFeature class
    /// </summary>
    public class IsReturnTransmitterFeature : FeatureBase, IFeature
    {
        #region Private fields
        private bool ReturnTransmitter;
        #endregion

        #region Constructors
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary> 
        /// Constructor 
        /// </summary> 
        /// <param name="value">Feature's unique value identifier.</param> 
        /// <param name="device">The device. </param> 
        public IsReturnTransmitterFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Intialize the features
        /// </summary>
        private void Initialize()
        {
            // The item is monitored only when the device configuration defines its tag; otherwise
            // ReturnTransmitter stays false and the feature never shows.
            if (_Device.NDDADeviceConfiguration.GetDataItemTag("EnableFuelConsumption") != null)
            {
                base.AddMonitoredItem("EnableFuelConsumption", "FeatureKeyCode", true);
            }
        }
        #endregion

        #region IInvokablePart Members
        /// <summary> 
        /// If the feature is enabled for the device, then return true. 
        /// </summary> 
        /// <param name="name">The name of the feature.</param> 
        /// <returns>True if the specified feature is available. False if it is not available.</returns> 
        public bool IsFeatureEnabled(string name)
        {
            // A licence for fuel efficiency shows the feature on any device type once fuel
            // consumption is on.
            if (this.ReturnTransmitter && _Device.IsFeatureEnabled("IsFuelEfficiencyFeatureLicensed"))
            {
                return true;
            }

            // Without that licence the feature still shows, but only on devices that are not Gen5
            // and whose type code is not 76, 79 or 82.
            if (this.ReturnTransmitter && !_Device.IsGen5Device &&
                _Device.Identity.DeviceTypeCode != 76 &&
                _Device.Identity.DeviceTypeCode != 79 &&
                _Device.Identity.DeviceTypeCode != 82)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Override function to add additional logic for monitored item
        /// </summary>
        /// <param name="itemValueCollection">itemValueCollection</param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {

            if (itemValueCollection.Contains("EnableFuelConsumption"))
            {
                this.ReturnTransmitter = Convert.ToBoolean(itemValueCollection["EnableFuelConsumption"].Value);
            }
        }
        #endregion
    }

    /// <summary>
    /// BaselinePointAndDeviceType class
    /// </summary>
    public class BaselinePointAndDeviceType : FeatureBase, IFeature
    {
        #region Constructors
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary> 
        /// Constructor 
        /// </summary> 
        /// <param name="value">Feature's unique value identifier.</param> 
        /// <param name="device">The device. </param>  
        public BaselinePointAndDeviceType(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Intialize the features
        /// </summary>
        private void Initialize()
        {

        }
        #endregion

        #region IInvokablePart Members
        /// <summary> 
        /// If the feature is enabled for the device, then return true. 
        /// </summary> 
        /// <param name="name">The name of the feature.</param> 
        /// <returns>True if the specified feature is available. False if it is not available.</returns> 
        public bool IsFeatureEnabled(string name)
        {
            bool enabled = false;

            switch (name)
            {
                case "IsSinglePointBaseline":
                    // The value is compared as text, so only exactly "0" or "1" match; any other
                    // value leaves every case false.
                    if (_Device.GetDataItemDefinition("BaselinePoint").Value == "0")
                    {
                        enabled = true;
                    }
                    break;

                case "IsTwoPointBaseline":
                    if (_Device.GetDataItemDefinition("BaselinePoint").Value == "1")
                    {
                        enabled = true;
                    }
                    break;
                case "IsOldDevice":
                    if (_Device.GetDataItemDefinition("SelectDeviceType").Value == "0")
                    {
                        enabled = true;
                    }
                    break;
                case "IsNewDevice":
                    if (_Device.GetDataItemDefinition("SelectDeviceType").Value == "1")
                    {
                        enabled = true;
                    }
                    break;
            }

            return enabled;
        }
        #endregion

    }

    /// <summary>
    /// Is5700ConfigurationFileUploaded class
    /// </summary>
    public class Is5700ConfigurationFileUploaded : FeatureBase, IFeature
    {
        #region Constructors
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary> 
        /// Constructor 
        /// </summary> 
        /// <param name="value">Feature's unique value identifier.</param> 
        /// <param name="device">The device. </param> 
        public Is5700ConfigurationFileUploaded(string value, ClientNDDADevice device) : base(value, device) { }
        #endregion

        #region IInvokablePart Members
        /// <summary> 
        /// If the feature is enabled for the device, then return true. 
        /// </summary> 
        /// <param name="name">The name of the feature.</param> 
        /// <returns>True if the specified feature is available. False if it is not available.</returns> 
        public bool IsFeatureEnabled(string name) => _Device.Is5700ConfigurationFile;

        #endregion
    }
}
