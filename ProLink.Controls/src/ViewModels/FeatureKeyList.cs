/*
 * Feature key bit values, with combined keys built by OR-ing single bits. The enum has no Flags
 * attribute, so ToString on a mix with no named member prints the number. Several members share a
 * value, so a key does not always map back to one name.
 */
namespace ProLink.Controls.ViewModels
{
    public enum FeatureKeyList
    {
        FK_NONE = 0x0000,
        FK_CUSTODY_TRANSFER = 0x0001,
        FK_FLOW_ONLY_DEVICE = 0x0002,
        FK_PHASE_GENIUS = 0x0004,
        /// <summary>
        /// FK_GAS_LINEARIZATION shares 0x0004 with FK_PHASE_GENIUS, so testing that bit cannot tell
        /// the two apart.
        /// </summary>
        FK_GAS_LINEARIZATION = 0x0004,
        FK_API = 0x0008,
        /// <summary>
        /// A combined member M is matched by (key &amp; M) == M; for example, a key of 0x0019 holds
        /// 0x10, 0x08 and 0x01, which is FK_ENHANCED_DENSITY_AND_API_CUSTODY_TRANSFER.
        /// </summary>
        FK_API_CUSTODY_TRANSFER = 0x0008 | 0x0001,
        FK_API_FLOW_ONLY = 0x0008 | 0x0002,
        FK_API_FLOW_ONLY_CUSTODY_TRANSFER = 0x0008 | 0x0002 | 0x0001,
        /// <summary>
        /// FK_API_DENSITY_ONLY also sets 0x0004, so a key holding it also passes a test for
        /// FK_PHASE_GENIUS.
        /// </summary>
        FK_API_DENSITY_ONLY = 0x0008 | 0x0004,
        FK_API_DENSITY_ONLY_CUSTODY_TRANSFER = 0x0008 | 0x0004 | 0x0001,
        FK_ENHANCED_DENSITY = 0x0010,
        FK_ENHANCED_DENSITY_CUSTODY_TRANSFER = 0x0010 | 0x0001,
        FK_ENHANCED_DENSITY_AND_API = 0x0010 | 0x0008,
        FK_ENHANCED_DENSITY_AND_API_CUSTODY_TRANSFER = 0x0010 | 0x0008 | 0x0001,
        FK_BATCHER = 0x0020,
        FK_BATCHER_CUSTODY_TRANSFER = 0x0020 | 0x0001,
        FK_BATCHER_AND_API = 0x0020 | 0x0008,
        FK_BATCHER_AND_API_CUSTODY_TRANSFER = 0x0020 | 0x0008 | 0x0001,
        FK_BATCHER_AND_ENHANCED_DENSITY = 0x0020 | 0x0010,
        FK_BATCHER_AND_ENHANCED_DENSITY_CUSTODY_TRANSFER = 0x0020 | 0x0010 | 0x0001,
        FK_STD_CURVES = 0x0040,
        FK_ENHANCED_DENSITY_AND_STD_CURVES = 0x0010 | 0x0040,
        FK_ENHANCED_DENSITY_AND_STD_CURVES_CUSTODY_TRANSFER = 0x0010 | 0x0040 | 0x0001,
        FK_BATCHER_AND_ENHANCED_DENSITY_STD_CURVES = 0x0020 | 0x0010 | 0x0040,
        FK_BATCHER_AND_ENHANCED_DENSITY_STD_CURVES_CUSTODY_TRANSFER = 0x0020 | 0x0010 | 0x0040 | 0x0001,
        FK_FREQ_INPUT_ONLY = 0x0080,
        FK_FREQ_INPUT_ONLY_CUSTODY_TRANSFER = 0x0080 | 0x0001,
        FK_BATCHER_AND_FREQ_INPUT_ONLY = 0x0020 | 0x0080,
        FK_BATCHER_AND_FREQ_INPUT_ONLY_CUSTODY_TRANSFER = 0x0020 | 0x0080 | 0x0001,
        FK_PID_FUNCTION_BLOCK = 0x0100,
        FK_ADV_DIAGOSTIC_BLK = 0x0200,
        FK_NOC = 0x0400,
        FK_NOC_AND_FREQUENCY_INPUT_ONLY = 0x0400 | 0x0080,
        FK_METER_VERIFY  = 0x0800,
        FK_METER_VERIFY_CUSTODY_TRANSFER = 0x0800 | 0x0001,
        FK_TRANSIENT_MIST_REMEDIATION = 0x1000,
        FK_MARINE_BUNKERING = 0x4000,
        /// <summary>
        /// FK_LIQUID_VOLUME_FLOW_TYPE includes the 0x0002 bit, so a key holding it also tests true
        /// for FK_FLOW_ONLY_DEVICE; FK_DISCRETE_INPUT_ENABLED likewise carries 0x0080, the
        /// FK_FREQ_INPUT_ONLY bit.
        /// </summary>
        FK_LIQUID_VOLUME_FLOW_TYPE = 0x10000 | 0x0002,
        FK_GAS_VOLUME_FLOW_TYPE = 0x20000,
        FK_DISCRETE_INPUT_ENABLED = 0x40000 | 0x0080,
        /// <summary>
        /// From here on several members reuse values from above: FK_HISTORIAN_DOWNLOAD equals
        /// FK_ADV_DIAGOSTIC_BLK, FK_TRANSIENT_BUBBLE_REMEDIATION equals FK_PID_FUNCTION_BLOCK,
        /// FK_SIL equals FK_STD_CURVES, FK_PVR equals FK_NOC, and FK_PVR_lower equals FK_TBR.
        /// </summary>
        FK_HISTORIAN_DOWNLOAD = 0x0200,
        FK_FUEL_EFFICIENCY = 0x8000,
        FK_TRANSIENT_BUBBLE_REMEDIATION = 0x0100,
        FK_SIL = 0x0040,
        FK_TBR = 0x2000,
        FK_PVR = 0x0400,
        FK_5700PWL = 0x0002,
        FK_NOCMULTIWELL = 0x0004,
        FK_APMManualOnly = 0x0080,
        FK_TBR_lower = 0x0200 | 0x0004,
        FK_PVR_lower = 0x2000,
        FK_FASTFILL = 0x400000,
    }
}
