/*
 * Defines the feature keycodes and a print keycode as integer bit values, where named combinations
 * are ORs of single-bit keys and several names share a value.
 */
using System;

namespace GALRAVIO.Device
{
    #region FeatureKey

    /// <summary>
    /// Feature keys.
    /// Use as combinations of:
    /// FK_NONE
    /// FK_FLOW_ONLY
    /// FK_CUSTODY_TRANSFER
    /// FK_METER_VERIFICATION
    /// FK_TRANSIENT_MIST_REMEDIATION
    /// FK_WET_GAS_MEASUREMENT
    /// and others.
    /// </summary>
    public enum FeatureKey
    {
        /// <summary>
        /// FeatureKey has no [Flags] attribute, so ToString of a combined value without its own
        /// member prints the number, and a single key is tested by masking, for example (code &amp;
        /// FK_API) != 0.
        /// </summary>
        FK_NONE = 0x00000000,
        FK_CUSTODY_TRANSFER = 0x00000001,
        FK_FLOW_ONLY_DEVICE = 0x00000002,
        FK_PHASE_GENIUS = 0x00000004,
        /// <summary>
        /// FK_GAS_LINEARIZATION has the same value 0x4 as FK_PHASE_GENIUS, so a stored code cannot
        /// tell them apart and Enum.ToString may return either name.
        /// </summary>
        FK_GAS_LINEARIZATION = 0x00000004,
        FK_API = 0x00000008,
        /// <summary>
        /// Example of the combination rule: 0x9 is FK_API (0x8) | FK_CUSTODY_TRANSFER (0x1), and
        /// 0xB adds FK_FLOW_ONLY_DEVICE (0x2).
        /// </summary>
        FK_API_CUSTODY_TRANSFER = 0x00000009,
        FK_API_FLOW_ONLY = 0x0000000A,
        FK_API_FLOW_ONLY_CUSTODY_TRANSFER = 0x0000000B,
        FK_API_DENSITY_ONLY = 0x0000000C,
        FK_API_DENSITY_ONLY_CUSTODY_TRANSFER = 0x0000000D,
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
        FK_BATCHER_AND_FREQ_INPUT_ONLY = 0x000000A0,
        FK_BATCHER_AND_FREQ_INPUT_ONLY_CUSTODY_TRANSFER = 0x000000A1,
        FK_PID_FUNCTION_BLOCK = 0x00000100,
        FK_ADV_DIAGOSTIC_BLK = 0x00000200,
        FK_NOC = 0x00000400,
        FK_NOC_AND_FREQUENCY_INPUT_ONLY = 0x00000480,
        FK_METER_VERIFY = 0x00000800,
        FK_METER_VERIFY_CUSTODY_TRANSFER = 0x00000801,
        FK_TRANSIENT_MIST_REMEDIATION = 0x00001000,
        FK_WET_GAS_MEASUREMENT = 0x00002000,
        FK_MARINE_BUNKERING = 0x00004000,
        /// <summary>
        /// 0x00010002 sets bit 0x00010000 together with the FK_FLOW_ONLY_DEVICE bit 0x2, and
        /// FK_DISCRETE_INPUT_ENABLED below likewise includes the FK_FREQ_INPUT_ONLY bit 0x80.
        /// </summary>
        FK_LIQUID_VOLUME_FLOW_TYPE = 0x00010002,
        FK_GAS_VOLUME_FLOW_TYPE = 0x00020000,
        FK_DISCRETE_INPUT_ENABLED = 0x00040080,

        /// <summary>
        /// Several members from here reuse values from above, for instance FK_HISTORIAN_DOWNLOAD
        /// equals FK_ADV_DIAGOSTIC_BLK (0x200) and FK_TBR equals FK_WET_GAS_MEASUREMENT (0x2000),
        /// so a value alone cannot say which name was meant.
        /// </summary>
        FK_HISTORIAN_DOWNLOAD = 0x00000200,
        FK_FUEL_EFFICIENCY = 0x00008000,
        FK_TRANSIENT_BUBBLE_REMEDIATION = 0x00000100,
        FK_SIL = 0x00000040,
        FK_TBR = 0x00002000,
        FK_PVR = 0x00000400,
        FK_5700PWL = 0x00000002,
        FK_NOCMULTIWELL = 0x00000004,
        FK_APMManualOnly = 0x00000080,
        FK_FLOW_OUTPUTS_ONLY_MODE = 0x00200000,
        FK_FASTFILL = 0x00400000,
    };

    /// <summary>
    /// Print Key feature keys
    /// </summary>
    [Flags]
    public enum PrintKey
    {
        /// <summary>
        /// A [Flags] enum with one member; its 0x4 equals FK_PHASE_GENIUS, but the two are separate
        /// types and need a cast to be compared.
        /// </summary>
        FK_PRINT = 0x4,
    };


    #endregion
}
