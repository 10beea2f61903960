/*
 * Holds two sets of fixed device-type title strings as public constants, with no logic or state.
 * Because they are C# const fields, their values are compiled into every referencing assembly, so
 * a changed string takes effect only after those callers are rebuilt.
 */
namespace ProLink.Controls
{
    /// <summary>
    /// Field names and values do not always match in form (TYPE_Gen5 holds "5700C", TYPE_Mercury
    /// holds "K Series"), so matching must go by the value, not the field name.
    /// </summary>
    public class DeviceTagTitle
    {
        public const string TYPE_2700_CONFIGIO = "2700C";
        public const string TYPE_2700_FIELDBUS = "2700F";
        public const string TYPE_1500 = "1500";
        public const string TYPE_2700_ISOUTPUT = "2700I";
        public const string TYPE_1700_ISOUTPUT = "1700I";
        public const string TYPE_1700_ANALOG = "1700A";
        public const string TYPE_2700_ANALOG = "2700A";
        public const string TYPE_2700_PROFIBUS = "2700P";
        public const string TYPE_700_CORE = "CP";
        public const string TYPE_NeptuneLNG = "ECP820";
        /// <summary>
        /// "ECP" is a prefix of the TYPE_NeptuneLNG value "ECP820", so only an exact comparison
        /// tells these two apart, not a starts-with test.
        /// </summary>
        public const string TYPE_800_ECP = "ECP";
        public const string TYPE_2400_ANALOG = "2400SA";
        public const string TYPE_2400_DEVICENET = "2400SD";
        public const string TYPE_2400_PROFIBUS = "2400SP";
        public const string TYPE_FMT = "FMT";
        public const string TYPE_2200S = "2200S";
        /// <summary>
        /// Likewise "FMT" is a prefix of "FMTP", so the two differ only under exact comparison.
        /// </summary>
        public const string TYPE_FMT_PROFIBUS = "FMTP";
        public const string TYPE_IFT_9701_03 = "IFT9701/03";
        public const string TYPE_RFT_9712 = "RFT9712";
        public const string TYPE_RFT_9739 = "RFT9739";
        public const string TYPE_SERIES3000 = "Series 3000";
        public const string TYPE_MVD_9739 = "MVD9739";
        public const string TYPE_2500 = "2500";
        public const string TYPE_Gen5 = "5700C";
        public const string TYPE_5700IS = "5700I";
        public const string TYPE_5700E = "5700E";
        public const string TYPE_5700F = "5700F";
        public const string TYPE_5700P = "5700PA";
        public const string TYPE_Mercury = "K Series";
        public const string TYPE_4200 = "4200";
        public const string TYPE_ALTUS_NOC = "ALTUS NOC";
        public const string TYPE_1600E = "1600E";
        public const string TYPE_4700 = "4700";
        public const string TYPE_1600C = "1600C";
        public const string TYPE_4700IS = "4700IS";
    }

    /// <summary>
    /// A second, separate set of title strings; some values contain spaces or a slash, such as
    /// "8800D HR7" and "8712EM/8732EM".
    /// </summary>
    public class DeviceTagTitleRM
    {
        public const string TYPE_8800D = "8800D";
        public const string TYPE_8600D = "8600D";
        public const string TYPE_8800DHR7 = "8800D HR7";
        public const string TYPE_8712E = "8712ES";
        public const string TYPE_8712H = "8712H";
        public const string TYPE_8732E = "8732ES";
        public const string TYPE_8732EHR7 = "8732E HR7";
        public const string TYPE_8732E_8712E = "8712EM/8732EM";
        public const string TYPE_8732E_8712E_H7 = "8712EM/8732EM HART 7";
        public const string TYPE_8782 = "8782";
        /// <summary>
        /// "8712E" and "8732E" are prefixes of the TYPE_8712E and TYPE_8732E values "8712ES" and
        /// "8732ES", so only an exact comparison separates each pair.
        /// </summary>
        public const string TYPE_8712EModel = "8712E";
        public const string TYPE_8732EModel = "8732E";
    }
}
