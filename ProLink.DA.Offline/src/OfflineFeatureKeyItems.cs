/*
 * Lists feature keys as integer enum values. Most names are single bits, and the rest are bitwise
 * ORs of those bits given as their own members. Several members share a value, so a number alone
 * can map to more than one name.
 */
#pragma warning disable 1591 // Disable warning about missing XML comments
namespace ProLink.DA.Offline
{
    using ProLink.Core;


    #region Enumerations

    /// <summary>
    /// Defines the OfflineFeatureKeyItems enums.
    /// </summary>
    public enum OfflineFeatureKeyItems 
    {
        /// <summary>
        /// Define feature key items.
        /// </summary>
        FK_NONE=                                  0,
        /// <summary>
        /// Custody transfer is bit 0x1. Each ..._CUSTODY_TRANSFER member below is its partner value
        /// with this bit set, e.g. 0x9 = FK_API 0x8 | 0x1.
        /// </summary>
        FK_CUSTODY_TRANSFER =                     0x1,
        FK_FLOW_ONLY_DEVICE =                     0x2,
        FK_PHASE_GENIUS=                          0x4,
        /// <summary>
        /// Shares 0x4 with FK_PHASE_GENIUS. The enum has no Flags attribute, so 0x4 converts back
        /// to only one of the two names, and a switch cannot list both as cases.
        /// </summary>
        FK_GAS_LINEARIZATION =                    0x4,
        FK_API =                                  0x8,
        FK_API_CUSTODY_TRANSFER =                 0x9,
        /// <summary>
        /// 0x0A = FK_API 0x8 | FK_FLOW_ONLY_DEVICE 0x2, and 0x0B adds custody transfer.
        /// </summary>
        FK_API_FLOW_ONLY =                        0x0a,
        FK_API_FLOW_ONLY_CUSTODY_TRANSFER =        0x0B,
        /// <summary>
        /// 0x0C = FK_API 0x8 | 0x4, the bit also used by FK_PHASE_GENIUS.
        /// </summary>
        FK_API_DENSITY_ONLY =                     0x0C,
        FK_API_DENSITY_ONLY_CUSTODY_TRANSFER =     0x0D,
        FK_ENHANCED_DENSITY =                     0x10,
        FK_ENHANCED_DENSITY_CUSTODY_TRANSFER =     0x11,
        FK_ENHANCED_DENSITY_AND_API =              0x18,
        FK_ENHANCED_DENSITY_AND_API_CUSTODY_TRANSFER =0x19,
        FK_BATCHER =                               0x20,
        FK_BATCHER_CUSTODY_TRANSFER =              0x21,
        FK_BATCHER_AND_API =                        0x28,
        FK_BATCHER_AND_API_CUSTODY_TRANSFER =       0x29,
        FK_BATCHER_AND_ENHANCED_DENSITY =           0x30,
        FK_BATCHER_AND_ENHANCED_DENSITY_CUSTODY_TRANSFER=0x31,
        FK_STD_CURVES =                             0x40,
        FK_ENHANCED_DENSITY_AND_STD_CURVES =        0x50,
        FK_ENHANCED_DENSITY_AND_STD_CURVES_CUSTODY_TRANSFER =0x51,
        /// <summary>
        /// 0x70 = FK_STD_CURVES 0x40 | FK_BATCHER 0x20 | FK_ENHANCED_DENSITY 0x10.
        /// </summary>
        FK_BATCHER_AND_ENHANCED_DENSITY_STD_CURVES= 0x70,
        FK_BATCHER_AND_ENHANCED_DENSITY_STD_CURVES_CUSTODY_TRANSFER = 0x71,
        FK_FREQ_INPUT_ONLY =                        0x80,
        FK_FREQ_INPUT_ONLY_CUSTODY_TRANSFER =       0x81,
        FK_BATCHER_AND_FREQ_INPUT_ONLY =            0xA0,
        FK_BATCHER_AND_FREQ_INPUT_ONLY_CUSTODY_TRANSFER =0xA1,
        FK_PID_FUNCTION_BLOCK =                     0x100,
        FK_ADV_DIAGOSTIC_BLK =                      0x200,
        FK_NOC =                                    0x400,
        FK_NOC_AND_FREQUENCY_INPUT_ONLY =           0x480,
        FK_METER_VERIFY =                           0x800,
        FK_METER_VERIFY_CUSTODY_TRANSFER =          0x801,
        FK_TRANSIENT_MIST_REMEDIATION =             0x1000,
        FK_WET_GAS_MEASUREMENT =                    0x2000,
        FK_MARINE_BUNKERING =                       0x4000,
        /// <summary>
        /// 0x00010002 is bit 16 together with 0x2.
        /// </summary>
        FK_LIQUID_VOLUME_FLOW_TYPE =                0x00010002,
        FK_GAS_VOLUME_FLOW_TYPE =                   0x00020000,
        FK_DISCRETE_INPUT_ENABLED =                 0x00040080,
        /// <summary>
        /// Most members from here on reuse values defined above. For example, this one and
        /// FK_ADV_DIAGOSTIC_BLK are both 0x200, and FK_SIL and FK_STD_CURVES are both 0x40.
        /// </summary>
        FK_HISTORIAN_DOWNLOAD =                    0x200,  // Defect 7270 - From 5700.
        FK_FUEL_EFFICIENCY =                       0x8000, // Defect 7270 - From 5700.
        FK_TRANSIENT_BUBBLE_REMEDIATION =          0x100,  // Defect 7270 - From 5700.
        FK_SIL =                                    0x0040, // Defect 7270 - From 5700.
        FK_TBR =                                    0x2000, // Defect 7270 - From 5700.
        FK_PVR =                                    0x00000400, // Defect 7291 - From 5700.
        FK_5700PWL =                                0x00000002, // Defect 7291 - From 5700.
        FK_NOCMULTIWELL =                           0x00000004, // Defect 7291 - From 5700.
        FK_APMManualOnly =                          0x00000080, // Defect 7291 - From 5700.
        /// <summary>
        /// 0x204 = 0x200 | 0x4.
        /// </summary>
        FK_TBR_lower =                              0x00000204, // Defect 7291 - From 5700.
        FK_FASTFILL =                               0x00400000, // Defect 7291 - From 5700.
    }


    #endregion Enumerations

}
#pragma warning restore 1591 // Restore warnings about missing XML comments
