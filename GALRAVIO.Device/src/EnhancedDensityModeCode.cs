namespace GALRAVIO.Device
{
    /// <summary>
    /// Enhanced density mode codes. The names and summaries pair each code with what it applies to;
    /// 0 means the mode is off.
    /// </summary>
    public enum EnhancedDensityModeCode : int
    {
        /// <summary>
        /// EDM not enabled
        /// </summary>
        EDM_NONE = 0x0,
        /// <summary>
        /// EDM, Density at reference temperature
        /// </summary>
        EDM_DENS_AT_REF_TEMP = 0x1,
        /// <summary>
        /// EDM, Specific gravity
        /// </summary>
        EDM_SPEC_GRAVITY = 0x2,
        /// <summary>
        /// EDM, Mass flow, corrected density
        /// </summary>
        EDM_MASS_CONS_DENS = 0x3,
        /// <summary>
        /// EDM, Mass flow, corrected specific gravity
        /// </summary>
        EDM_MASS_CONS_SG = 0x4,
        /// <summary>
        /// EDM, Volume flow, corrected density
        /// </summary>
        EDM_VOL_CONS_DENS = 0x5,
        /// <summary>
        /// EDM, Volume flow, corrected specific gravity
        /// </summary>
        EDM_VOL_CONS_SG = 0x6,
        /// <summary>
        /// EDM, Conservatively corrected density and Mass flow
        /// </summary>
        EDM_CONS_DENS = 0x7,
        /// <summary>
        /// EDM, Conservatively corrected specific gravity and Mass flow
        /// </summary>
        EDM_CONS_SG = 0x8
    };
}
