/*
 * Keeps two 32-bit license masks and answers licensing queries by name from them. The constructor
 * reads the HART flag once and subscribes the temporary and permanent license items on the
 * FeatureKeyCode channel. OnMonitoredItemValueChanged then copies each value that arrives into its
 * mask. IsFeatureEnabled maps each query name to one bit, from 1 (bit 0) up to 4194304 (bit 22). A
 * few names also depend on the device type code, the software revision, the HART flag, or other
 * licensing answers that are fetched by name through the device's own IsFeatureEnabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core.Client;
using Microsoft.Practices.Composite.Events;
using ProLink.Core;

namespace GALRAVIO.Device
{
    /// <summary>
    /// Answers licensing questions by testing bits in two masks: the temporary license code and the
    /// permanent license code.
    /// </summary>
    public class FeatureKeyLicense : FeatureBase, IFeature
    {
        #region Properties

        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion

        #region Fields
        /// <summary>
        /// Temporary license mask, set from FeatureKeyCodeLicense. Each set bit licenses one
        /// feature. It starts at 0, so every bit test on it fails until the first value arrives.
        /// </summary>
        private uint _LicenseCode;
        /// <summary>
        /// Permanent license mask, set from FeatureKeyCodePermanentLicense, with the same bit
        /// layout as _LicenseCode. One feature can therefore be licensed in the temporary mask, the
        /// permanent mask, both or neither.
        /// </summary>
        private uint _PermanentLicenseCode;
        private bool IsHart;
             
        #endregion

        #region Constructors
        public FeatureKeyLicense(string value, ClientNDDADevice device)
            : base(value, device)
        {

            // Initialize runs inside the constructor, so the subscriptions exist as soon as the
            // feature is created. Queries made before any value arrives still see both masks at 0.
            Initialize();
        }
        #endregion

        #region Methods
        private void Initialize()
        {

            // The HART flag is captured once at construction and is not refreshed later; it only
            // gates the multi-well NOC check.
            if (_Device.IsFeatureEnabled("IsHart"))
            {
                // There is no else branch, so IsHart keeps its default false whenever the device
                // does not report IsHart at construction.
                IsHart = true;
            }
            // Both items use the same channel but are handled separately on arrival. Each can come
            // in its own collection or with the other one.
            AddMonitoredItem("FeatureKeyCodeLicense", "FeatureKeyCode", true);
            AddMonitoredItem("FeatureKeyCodePermanentLicense", "FeatureKeyCode", true);
        }

        /// <summary>
        /// A plain "Licensed" name is true when the bit is set in either mask. "Permanently" tests
        /// only the permanent mask and "Temporarly" only the temporary one. Unknown names, and both
        /// masks before their first read, give false.
        /// </summary>
        public bool IsFeatureEnabled(string name)
        {
            // Every case only assigns isAvailable under a condition, so the start value of false
            // is what a failed bit test, a failed device-type guard or an unmatched name returns.
            bool isAvailable =false;            
            // The switch matches exact, case-sensitive strings. A name with other spelling or
            // casing reaches no case and returns false.
            switch (name)
            {
                case "IsChannelALicensed":
                    // Channels A to E use bits 16 to 20, 65536 through 1048576; for example 65536
                    // is 1 shifted left by 16.
                    if(((_LicenseCode & 65536) !=0 )|| ((_PermanentLicenseCode & 65536) != 0 ))
                        isAvailable = true;                                  
                    break;

                case "IsChannelBLicensed":
                    if (((_LicenseCode & 131072) != 0) || ((_PermanentLicenseCode & 131072) != 0))
                        isAvailable = true; 
                    break;

                 case "IsChannelCLicensed":
                    if (((_LicenseCode & 262144) != 0) || ((_PermanentLicenseCode & 262144) != 0))
                        isAvailable = true; 
                    break;

                 case "IsChannelDLicensed":
                    if (((_LicenseCode & 524288) != 0) || ((_PermanentLicenseCode & 524288) != 0))
                        isAvailable = true; 
                    break;

                 case "IsChannelELicensed":
                    if (((_LicenseCode & 1048576) != 0) || ((_PermanentLicenseCode & 1048576) != 0))
                         isAvailable = true;  
                    break;

                 // The API feature uses bit 3 (8) and the CM feature uses bit 4 (16). In both
                 // cases either mask is enough.
                 case "IsAPIFeatureLicensed":
                    if (((_LicenseCode & 8) != 0) || ((_PermanentLicenseCode & 8) != 0))
                        isAvailable = true;  
                    break;

                 case "IsCMFeatureLicensed":
                    if (((_LicenseCode & 16) != 0) || ((_PermanentLicenseCode & 16) != 0))
                        isAvailable = true; 
                    break;

                // Several blocks can assign isAvailable in turn; the last one that sets it wins.
                // For type 70 the else branch below runs afterwards and can set true on bit 32
                // even when marine bunkering blocked it.
                case "IsDiscreteBatchFeatureLicensed":
                    if (_Device.Identity.DeviceTypeCode == 70)
                    {
                        // These two checks go through the device-level IsFeatureEnabled by name
                        // rather than reading bit 14 (16384) from this object's masks directly.
                        if (_Device.IsFeatureEnabled("IsMarineBunkerPermanentlyLicensed") || _Device.IsFeatureEnabled("IsMarineBunkerTemporarlyLicensed"))
                        {
                            isAvailable = false;
                        }
                        else if (((_LicenseCode & 32) != 0) || ((_PermanentLicenseCode & 32) != 0))
                        {
                            isAvailable = true;
                        }
                    }
                    // On type 78 from revision 12, and on type 79, the fast-fill bit 22 (4194304)
                    // also counts as a discrete batch license.
                    if (((_Device.Identity.DeviceTypeCode == 78) && (_Device.Identity.SoftwareRevision >= 12)) || ((_Device.Identity.DeviceTypeCode == 79)))
                    {
                        
                        // Trace on type 78 at revision 12: a mask of 4194304 alone gives true from
                        // the first test, a mask of 32 alone gives true from the else-if, and 0 in
                        // both masks leaves false. Type 78 at revision 11 skips this block and
                        // goes to the else branch, where only bit 32 counts.
                        if (((_LicenseCode & 4194304) != 0) || ((_PermanentLicenseCode & 4194304) != 0))
                        {
                            isAvailable = true;
                        }
                        else if (((_LicenseCode & 32) != 0) || ((_PermanentLicenseCode & 32) != 0))
                        {
                            isAvailable = true;
                        }


                    }
                    else
                    {
                        // This branch covers every device except type 78 at revision 12 or later
                        // and type 79. That includes type 70, so on those devices bit 32 alone
                        // decides the result.
                        if (((_LicenseCode & 32) != 0) || ((_PermanentLicenseCode & 32) != 0))
                            isAvailable = true;
                    }
                    break;

                 case "IsFastFillFeatureLicensed":
                    // Fast fill is refused on 78 and 79 while discrete batch is licensed in either
                    // mask, which makes the two mutually exclusive. On other types it is always
                    // false.
                    if ((_Device.Identity.DeviceTypeCode == 78) || (_Device.Identity.DeviceTypeCode == 79))
                    {
                        // Example: on type 79 with a temporary mask of 4194336 (32 + 4194304), if
                        // the device reports the discrete batch temporary license as true, fast
                        // fill gives false even though bit 22 is set.
                        // IsDiscreteBatchFeatureLicensed for the same mask gives true.
                        if (_Device.IsFeatureEnabled("IsDiscreteBatchPermanentlyLicensed") || _Device.IsFeatureEnabled("IsDiscreteBatchTemporarlyLicensed"))
                        {
                            isAvailable = false;
                        }
                        else if (((_LicenseCode & 4194304) != 0) || ((_PermanentLicenseCode & 4194304) != 0))
                        {
                            isAvailable = true;
                        }
                    }
                    break;

                 // Batch shares bit 32 with discrete batch but only applies to device type 70.
                 case "IsBatchFeatureLicensed":
                    // Example: a permanent mask of 32 gives true on type 70 but false on type 78.
                    // On type 78 the same mask still makes IsDiscreteBatchFeatureLicensed true at
                    // any revision.
                    if (_Device.Identity.DeviceTypeCode == 70)
                    {
                        if (((_LicenseCode & 32) != 0) || ((_PermanentLicenseCode & 32) != 0))
                            isAvailable = true;
                    }

                     break;

                 // Historian download is bit 9 (512), NOC is bit 10 (1024), meter verification is
                 // bit 11 (2048) and TBR is bit 8 (256).
                 case "IsHistorianDownloadFeatureLicensed":
                    if (((_LicenseCode & 512) != 0) || ((_PermanentLicenseCode & 512) != 0))
                        isAvailable = true;  
                    break;

                 case "IsNOCFeatureLicensed":
                    if (((_LicenseCode & 1024) != 0) || ((_PermanentLicenseCode & 1024) != 0))
                        isAvailable = true; 
                    break;

                 case "IsMeterVerificationFeatureLicensed":
                    if (((_LicenseCode & 2048) != 0) || ((_PermanentLicenseCode & 2048) != 0))
                        isAvailable = true;   
                    break;

                 case "IsTBRFeatureLicensed":
                    if (((_LicenseCode & 256) != 0) || ((_PermanentLicenseCode & 256) != 0))
                        isAvailable = true;   
                    break;

                 // Fuel efficiency is bit 15 (32768), the highest bit below the channel range.
                 case "IsFuelEfficiencyFeatureLicensed":
                    if (((_LicenseCode & 32768) != 0) || ((_PermanentLicenseCode & 32768) != 0))
                        isAvailable = true;   
                    break;
                 // Custody transfer is bit 0 (1) and SIL is bit 6 (64).
                 case "IsCustodyTransferFeatureLicensed":
                    if (((_LicenseCode & 1) != 0) || ((_PermanentLicenseCode & 1) != 0))
                        isAvailable = true; 
                    break;
                 case "IsSILFeatureLicensed":
                    if (((_LicenseCode & 64) != 0) || ((_PermanentLicenseCode & 64) != 0))
                        isAvailable = true; 
                    break;
                                                             
                 // Marine bunkering is bit 14 (16384) and wet gas measurement is bit 13 (8192).
                 // Bit 12 (4096) is queried only through the TMR Permanently and Temporarly names,
                 // so a combined TMR name gets false.
                 case "IsMarineBunkerLicensed":
                    if (((_LicenseCode & 16384) != 0) || ((_PermanentLicenseCode & 16384) != 0))
                        isAvailable = true;   
                    break;

                 case "IsWetGasMeasurementFeatureLicensed":
                    if (((_LicenseCode & 8192) != 0) || ((_PermanentLicenseCode & 8192) != 0))
                        isAvailable = true;   
                    break;

                 // The Permanently cases ignore _LicenseCode entirely. Example: with a temporary
                 // mask of 65536 and a permanent mask of 0, IsChannelALicensed gives true but
                 // IsChannelAPermanentlyLicensed gives false.
                 case "IsChannelAPermanentlyLicensed":
                    if ((_PermanentLicenseCode & 65536) != 0)
                        isAvailable = true;  
                    break;

                 case "IsChannelBPermanentlyLicensed":
                    if ((_PermanentLicenseCode & 131072) != 0)
                        isAvailable = true;   
                    break;

                 case "IsChannelCPermanentlyLicensed":
                    if ((_PermanentLicenseCode & 262144) != 0)
                        isAvailable = true; 
                    break;

                 case "IsChannelDPermanentlyLicensed":
                    if ((_PermanentLicenseCode & 524288) != 0)
                        isAvailable = true;   
                    break;

                 case "IsChannelEPermanentlyLicensed":
                    if ((_PermanentLicenseCode & 1048576) != 0)
                        isAvailable = true; 
                    break;

                 case "IsCustodyTransferPermanentlyLicensed":
                    if ((_PermanentLicenseCode & 1) != 0)
                        isAvailable = true; 
                    break;
                                                
                 case "IsAPIPermanentlyLicensed":
                    if ((_PermanentLicenseCode & 8) != 0)
                        isAvailable = true;   
                    break;

                 case "IsCMPermanentlyLicensed":
                    if ((_PermanentLicenseCode & 16) != 0)
                        isAvailable = true;   
                    break;

                 // Unlike the combined discrete batch name, this bit-32 test has no device-type
                 // condition. The fast-fill guard asks the device for this name.
                 case "IsDiscreteBatchPermanentlyLicensed":
                    if ((_PermanentLicenseCode & 32) != 0)
                        isAvailable = true;   
                    break;

                 case "IsHistorianDownloadPermanentlyLicensed":
                    if ((_PermanentLicenseCode & 512) != 0)
                        isAvailable = true;   
                    break;

                 case "IsNOCPermanentlyLicensed":
                    if ((_PermanentLicenseCode & 1024) != 0)
                        isAvailable = true;  
                    break;

                 case "IsMeterVerificationPermanentlyLicensed":
                    if ((_PermanentLicenseCode & 2048) != 0)
                        isAvailable = true;   
                    break;

                 case "IsTBRPermanentlyLicensed":
                    if ((_PermanentLicenseCode & 256) != 0)
                        isAvailable = true;   
                    break;

                 case "IsFuelEfficiencyPermanentlyLicensed":
                    if ((_PermanentLicenseCode & 32768) != 0)
                         isAvailable = true;   
                    break;
                 case "IsSILPermanentlyLicensed":
                    if ((_PermanentLicenseCode & 64) != 0)
                         isAvailable = true;   
                    break;

                 // TMR is bit 12 (4096), in the permanent mask only here.
                 case "IsTMRPermanentlyLicensed":
                    if ((_PermanentLicenseCode & 4096) != 0)
                         isAvailable = true;   
                    break;

                 case "IsWetGasMeasurementPermanentlyLicensed":
                     if ((_PermanentLicenseCode & 8192) != 0)
                        isAvailable = true;  
                    break;

                 // The Temporarly cases mirror the Permanently ones bit for bit but read only
                 // _LicenseCode. A feature held only permanently gives false here.
                 case "IsChannelATemporarlyLicensed":
                     if ((_LicenseCode & 65536) != 0)
                        isAvailable = true;  
                    break;

                 case "IsChannelBTemporarlyLicensed":
                     if ((_LicenseCode & 131072) != 0)
                        isAvailable = true;
                    break;

                 case "IsChannelCTemporarlyLicensed":
                     if ((_LicenseCode & 262144) != 0)
                        isAvailable = true; 
                    break; 

                 case "IsChannelDTemporarlyLicensed":
                     if ((_LicenseCode & 524288) != 0)
                        isAvailable = true; 
                    break;

                 case "IsChannelETemporarlyLicensed":
                     if ((_LicenseCode & 1048576) != 0)
                        isAvailable = true; 
                    break; 

                 case "IsCustodyTransferTemporarlyLicensed":
                     if ((_LicenseCode & 1) != 0)
                        isAvailable = true;    
                    break;
                                                
                 case "IsAPITemporarlyLicensed":
                     if ((_LicenseCode & 8) != 0)
                        isAvailable = true;   
                    break;
                 case "IsCMTemporarlyLicensed":
                     if ((_LicenseCode & 16) != 0)
                        isAvailable = true; 
                    break;

                 case "IsDiscreteBatchTemporarlyLicensed":
                     if ((_LicenseCode & 32) != 0)
                        isAvailable = true;   
                    break;

                 case "IsHistorianDownloadTemporarlyLicensed":
                     if ((_LicenseCode & 512) != 0)
                        isAvailable = true;   
                    break;

                 case "IsNOCTemporarlyLicensed":
                     if ((_LicenseCode & 1024) != 0)
                        isAvailable = true; 
                    break;

                 case "IsMeterVerificationTemporarlyLicensed":
                     if ((_LicenseCode & 2048) != 0)
                        isAvailable = true;   
                    break;

                 case "IsTBRTemporarlyLicensed":
                     if ((_LicenseCode & 256) != 0)
                        isAvailable = true;   
                    break;

                 case "IsFuelEfficiencyTemporarlyLicensed":
                     if ((_LicenseCode & 32768) != 0)
                        isAvailable = true;   
                    break;

                 case "IsSILTemporarlyLicensed":
                     if ((_LicenseCode & 64) != 0)
                        isAvailable = true;   
                    break;

                 case "IsTMRTemporarlyLicensed":
                     if ((_LicenseCode & 4096) != 0)
                        isAvailable = true;   
                    break;


                // Gas linearization is bit 1 (2). Like TMR and APM manual only, it is queried only
                // in temporary or permanent form.
                case "IsGasLinearizationTemporarlyLicensed":
                     if ((_LicenseCode & 2) != 0)
                        isAvailable = true;   
                    break;

                case "IsGasLinearizationPermanentlyLicensed":
                     if ((_PermanentLicenseCode & 2) != 0)
                        isAvailable = true;   
                    break;

                // Multi-well NOC is bit 2 (4). These two split variants do not look at IsHart;
                // only the combined name below does.
                case "IsNOCMultiWellTemporarlyLicensed":
                     if ((_LicenseCode & 4) != 0)
                        isAvailable = true;   
                    break;

                case "IsNOCMultiWellPermanentlyLicensed":
                     if ((_PermanentLicenseCode & 4) != 0)
                        isAvailable = true;   
                    break;

                // Multi-well NOC is never reported as licensed over HART, whatever the bits say.
                case "IsNOCMultiWellLicensed":
                     // Example: on a HART device with a permanent mask of 4,
                     // IsNOCMultiWellPermanentlyLicensed gives true while this combined name gives
                     // false.
                     if ((((_LicenseCode & 4) != 0) || ((_PermanentLicenseCode & 4) != 0)) && !(IsHart))
                        isAvailable = true; 
                    break;

                // APM manual only is bit 7 (128).
                case "IsAPMManualOnlyPermanentlyLicensed":
                     if ((_PermanentLicenseCode & 128) != 0)
                        isAvailable = true; 
                    break;

                case "IsAPMManualOnlyTemporarlyLicensed":
                     if ((_LicenseCode & 128) != 0)
                        isAvailable = true; 
                    break;

                case "IsMarineBunkerPermanentlyLicensed":
                     if ((_PermanentLicenseCode & 16384) != 0)
                         isAvailable = true; 
                    break;

                case "IsMarineBunkerTemporarlyLicensed":
                     if ((_LicenseCode & 16384) != 0)
                        isAvailable = true; 
                    break;

                case "IsWetGasMeasurementTemporarlyLicensed":
                     if ((_LicenseCode & 8192) != 0)
                        isAvailable = true; 
                    break;
                // Flow-only outputs use bit 21 (2097152) and exist only on device types 76 and 82.
                case "IsFlowOnlyOutputsFeatureLicensed":
                    if ((_Device.Identity.DeviceTypeCode == 76) || (_Device.Identity.DeviceTypeCode == 82))
                    {
                        if (((_LicenseCode & 2097152) != 0) || ((_PermanentLicenseCode & 2097152) != 0))
                            isAvailable = true;
                    }
                    break;
                // Example: on type 82 with a temporary mask of 2097152 and a permanent mask of 0,
                // this case gives true, the permanent variant gives false and the combined name
                // gives true. On types other than 76 and 82 all three give false whatever the
                // masks hold.
                case "IsFlowOnlyOutputsTemporarlyLicensed":
                    if ((_Device.Identity.DeviceTypeCode == 76) || (_Device.Identity.DeviceTypeCode == 82))
                    {
                        if (((_LicenseCode & 2097152) != 0))
                            isAvailable = true;
                    }
                    break;
                case "IsFlowOnlyOutputsPermanentlyLicensed":
                    if ((_Device.Identity.DeviceTypeCode == 76) || (_Device.Identity.DeviceTypeCode == 82))
                    {
                        if (((_PermanentLicenseCode & 2097152) != 0))
                            isAvailable = true;
                    }
                    break;
                // The permanent fast-fill check is limited to types 78 and 79. Unlike
                // IsFastFillFeatureLicensed, it does not ask about the discrete batch licenses, so
                // it can give true while the combined name gives false.
                case "IsFastFillFeaturePermanentlyLicensed":
                    if ((_Device.Identity.DeviceTypeCode == 78) || (_Device.Identity.DeviceTypeCode == 79) )
                    {
                        if (((_PermanentLicenseCode & 4194304) != 0))
                            isAvailable = true;
                    }
                    break;
                // Unlike the permanent variant, this check has no device-type guard.
                case "IsFastFillTemporarlyLicensed":
                     if (((_LicenseCode & 4194304) != 0))
                            isAvailable = true;
                     break;
                    
                 }

            
            // Exactly one case runs per call, so the result depends only on that case's tests and
            // the masks as they stand at the moment of the call.
            return isAvailable;
        }
        #endregion

        #region "OnMonitoredItemValueChanged"
        /// <summary>
        /// Convert.ToUInt32 throws on a negative or out-of-range value; a mask keeps its previous
        /// value when its item is missing from the collection.
        /// </summary>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            // The two tests are independent. A collection holding one item updates only that mask,
            // and the order of the blocks does not affect the result.
            if (itemValueCollection.Contains("FeatureKeyCodePermanentLicense"))
            {
                // Example: a value of 65537 sets bits 0 and 16, so
                // IsCustodyTransferPermanentlyLicensed and IsChannelAPermanentlyLicensed both turn
                // true.
                _PermanentLicenseCode = Convert.ToUInt32(itemValueCollection["FeatureKeyCodePermanentLicense"].Value);
            }

            if (itemValueCollection.Contains("FeatureKeyCodeLicense"))
            {
                // Example: a value of 4194336 sets bits 5 (32) and 22 (4194304), so the temporary
                // discrete batch and fast-fill names both turn true.
                _LicenseCode = Convert.ToUInt32(itemValueCollection["FeatureKeyCodeLicense"].Value);
            }

        }
        #endregion
    }
}
