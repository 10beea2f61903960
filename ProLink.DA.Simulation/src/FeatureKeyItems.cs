/*
 * Names the feature key bitmap values. Each single-bit member marks one feature, and the combined
 * members are bitwise ORs of those bits, so a key can be tested against any member with a bitwise
 * AND.
 */
namespace ProLink.DA.Simulation
{
    /// <summary>
    /// Feature keys bitmap values
    /// </summary>
    public enum FeatureKeyItems
    {
        FK_NONE                 = 0x00000000,
        /// <summary>
        /// The 0x1 custody transfer bit is the low bit of many combined members, e.g.
        /// FK_API_CUSTODY_TRANSFER 0x9 = FK_API 0x8 | 0x1.
        /// </summary>
        FK_CUSTODY_TRANSFER     = 0x00000001, 
        FK_FLOW_ONLY_DEVICE     = 0x00000002,
        FK_PHASE_GENIUS         = 0x00000004,
        /// <summary>
        /// Shares 0x4 with FK_PHASE_GENIUS and FK_NOCMULTIWELL, so these names are aliases of one
        /// value and converting 0x4 to a name cannot tell them apart.
        /// </summary>
        FK_GAS_LINEARIZATION    = 0x00000004,
        FK_API                  = 0x00000008,
        FK_API_CUSTODY_TRANSFER = 0x00000009,
        FK_API_FLOW_ONLY = 0x0000000a,
        FK_API_FLOW_ONLY_CUSTODY_TRANSFER = 0x0000000b,
        /// <summary>
        /// 0xc = FK_API 0x8 | the 0x4 bit.
        /// </summary>
        FK_API_DENSITY_ONLY = 0x0000000c,
        FK_API_DENSITY_ONLY_CUSTODY_TRANSFER = 0x0000000d,
        FK_ENHANCED_DENSITY = 0x00000010,
        FK_ENHANCED_DENSITY_CUSTODY_TRANSFER = 0x00000011,
        FK_ENHANCED_DENSITY_AND_API = 0x00000018,
        FK_ENHANCED_DENSITY_AND_API_CUSTODY_TRANSFER = 0x00000019,
        FK_BATCHER = 0x00000020,
        FK_BATCHER_CUSTODY_TRANSFER = 0x00000021,
        FK_BATCHER_AND_API = 0x00000028,
        FK_BATCHER_AND_API_CUSTODY_TRANSFER = 0x00000029,
        FK_BATCHER_AND_ENHANCED_DENSITY = 0x00000030,
        FK_BATCHER_AND_ENHANCED_DENSITY_CUSTODY_TRANSFER = 0x00000031,
        FK_STD_CURVES = 0x00000040,
        FK_ENHANCED_DENSITY_AND_STD_CURVES = 0x00000050,
        FK_ENHANCED_DENSITY_AND_STD_CURVES_CUSTODY_TRANSFER = 0x00000051,
        FK_BATCHER_AND_ENHANCED_DENSITY_STD_CURVES = 0x00000070,
        FK_BATCHER_AND_ENHANCED_DENSITY_STD_CURVES_CUSTODY_TRANSFER = 0x00000071,
        FK_FREQ_INPUT_ONLY = 0x00000080,
        FK_FREQ_INPUT_ONLY_CUSTODY_TRANSFER = 0x00000081,
        FK_BATCHER_AND_FREQ_INPUT_ONLY = 0x000000a0,
        FK_BATCHER_AND_FREQ_INPUT_ONLY_CUSTODY_TRANSFER = 0x000000a1,
        FK_PID_FUNCTION_BLOCK = 0x00000100,
        FK_HISTORIAN_DOWNLOAD = 0x00000200,
        FK_NOC = 0x00000400,
        FK_NOC_AND_FREQUENCY_INPUT_ONLY = 0x00000480,
        FK_METER_VERIFY = 0x00000800,
        FK_METER_VERIFY_CUSTODY_TRANSFER = 0x00000801,
        FK_TRANSIENT_MIST_REMEDIATION = 0x00001000,
        FK_WET_GAS_MEASUREMENT = 0x00002000,
        FK_MARINE_BUNKERING = 0x00004000,
        /// <summary>
        /// 0x00010002 sets bit 0x10000 together with the 0x2 flow-only bit.
        /// </summary>
        FK_LIQUID_VOLUME_FLOW_TYPE = 0x00010002,
        FK_GAS_VOLUME_FLOW_TYPE = 0x00020000,
        /// <summary>
        /// 0x00040080 sets bit 0x40000 together with the 0x80 frequency-input-only bit.
        /// </summary>
        FK_DISCRETE_INPUT_ENABLED = 0x00040080,
        FK_FUEL_EFFICIENCY = 0x00008000,
        /// <summary>
        /// From here, most members reuse bits already named above (0x100, 0x40, 0x2000, 0x400, 0x2,
        /// 0x4) and so alias those members.
        /// </summary>
        FK_TRANSIENT_BUBBLE_REMEDIATION = 0x00000100,
        FK_SIL = 0x00000040,
        FK_TBR = 0x00002000,
        FK_PVR = 0x00000400,
        FK_5700PWL = 0x00000002,
        FK_NOCMULTIWELL = 0x00000004,
        FK_FASTFILL = 0x00400000
    };
}
