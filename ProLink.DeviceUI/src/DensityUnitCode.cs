namespace ProLink.DeviceUI
{
    /// <summary>
    /// Specifies the standard density unit codes.
    /// </summary>
    internal enum DensityUnitCode
    {
        /// <summary>
        /// DENSITY_UNITCODES_SG
        /// </summary>
        DU_SG = 90,

        /// <summary>
        /// DENSITY_UNITCODES_GRAMS_PER_CUCENTIMETER
        /// </summary>
        DU_GRAMS_PER_CUCENTIMETER = 91,

        /// <summary>
        /// DENSITY_UNITCODES_KG_PER_CUMETER
        /// </summary>
        DU_KG_PER_CUMETER,

        /// <summary>
        /// DENSITY_UNITCODES_POUNDS_PER_USGAL
        /// </summary>
        DU_POUNDS_PER_USGAL,

        /// <summary>
        /// DENSITY_UNITCODES_POUNDS_PER_CUFT
        /// </summary>
        DU_POUNDS_PER_CUFT,

        /// <summary>
        /// DENSITY_UNITCODES_GRAMS_PER_MILLILITER
        /// </summary>
        DU_GRAMS_PER_MILLILITER,

        /// <summary>
        /// DENSITY_UNITCODES_KG_PER_LITER
        /// </summary>
        DU_KG_PER_LITER,

        /// <summary>
        /// DENSITY_UNITCODES_GRAMS_PER_LITER
        /// </summary>
        DU_GRAMS_PER_LITER,

        /// <summary>
        /// DENSITY_UNITCODES_POUNDS_PER_CUINCH
        /// </summary>
        DU_POUNDS_PER_CUINCH,

        /// <summary>
        /// DU_SHORT_TONS_PER_CUYD
        /// </summary>
        DU_SHORT_TONS_PER_CUYD,

        /// <summary>
        /// Indicates Heavey Degree Density Unit code
        /// </summary>
        DU_DEGREES_BAUME_HEAVY = 102,

        /// <summary>
        /// Indicates Light Degree Density Unit code
        /// </summary>
        DU_DEGREES_BAUME_LIGHT = 103,

        /// <summary>
        /// Indicates API Degree Density Unit code
        /// </summary>
        DU_DEGRESS_API = 104,
    }
}
