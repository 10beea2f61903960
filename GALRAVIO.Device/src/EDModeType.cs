/*
 * Holds nine integer codes, 0 through 8, as static readonly fields of a plain class rather than an
 * enum, so callers pass and compare ordinary ints.
 */
namespace GALRAVIO.Device
{
    public class EDModeType
    {
        /// <summary>
        /// These are readonly rather than const, so they cannot serve as switch case labels and
        /// must be compared with equality tests instead.
        /// </summary>
        public static readonly int STD = 0;
        public static readonly int DENS_AT_REF_TEMP = 1;
        public static readonly int SPECIFIC_GRAVITY = 2;
        public static readonly int MASS_CONC_DENS = 3;
        public static readonly int MASS_CONC_SG = 4;
        public static readonly int VOL_CONC_DENS = 5;
        public static readonly int VOL_CONC_SG = 6;
        public static readonly int CONC_DENS = 7;
        public static readonly int CONC_SG = 8;
    }
}
