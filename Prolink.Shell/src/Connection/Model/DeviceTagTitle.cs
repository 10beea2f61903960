/*
 * Holds fixed text labels for device models in two static classes of string constants, plus an
 * enum for whether a port can be used. None of it runs logic. Because each value is const, it is
 * copied into calling code when that code is compiled, so callers must be rebuilt after a value
 * changes.
 */
namespace Prolink.Shell.Connection.Model
{
    public static class DeviceTagTitle
    {
        public const string TYPE_2700_CONFIGIO = "2700C";
        public const string TYPE_1500 = "1500";
        public const string TYPE_2700_ISOUTPUT = "2700I";
        public const string TYPE_1700_ISOUTPUT = "1700I";
        public const string TYPE_1700_ANALOG = "1700A";
        public const string TYPE_2700_ANALOG = "2700A";
        public const string TYPE_2700_FIELDBUS = "2700F";
        public const string TYPE_2700_PROFIBUS = "2700P";
        /// <summary>
        /// The labels "CP", "ECP" and "ECP820" overlap as text, so only an exact comparison tells
        /// them apart; a substring or prefix test would match more than one.
        /// </summary>
        public const string TYPE_700_CORE = "CP";
        public const string TYPE_NeptuneLNG = "ECP820";
        // 800 ECP
        public const string TYPE_800_ECP = "ECP";

        // Sensor
        public const string TYPE_2400_ANALOG = "2400SA";
        public const string TYPE_2400_DEVICENET = "2400SD";
        public const string TYPE_2400_PROFIBUS = "2400SP";
        public const string TYPE_FMT = "FMT";
        public const string TYPE_2200S = "2200S";
        public const string TYPE_FMT_PROFIBUS = "FMTP";
        public const string TYPE_IFT_9701_03 = "IFT9701/03";
        public const string TYPE_RFT_9712 = "RFT9712";
        public const string TYPE_RFT_9739 = "RFT9739";
        /// <summary>
        /// This label contains a space, so splitting or trimming on whitespace would change it.
        /// </summary>
        public const string TYPE_SERIES3000 = "Series 3000";
        public const string TYPE_MVD_9739 = "MVD9739";
        public const string TYPE_2500 = "2500";

        // Gen 5
        public const string TYPE_Gen5 = "5700C";
        public const string TYPE_5700IS = "5700I";
        public const string TYPE_5700E = "5700E";
        public const string TYPE_5700F = "5700F";
        public const string TYPE_5700P = "5700P";

        // NOC
        // Altus,K Series
        public const string TYPE_Mercury = "K Series";

        // 4200 transmitter
        public const string TYPE_4200 = "4200";

        // Altus NOC
        public const string TYPE_ALTUS_NOC = "ALTUS NOC";
    }

    /// <summary>
    /// A second, separate set of model labels; several contain spaces or a slash.
    /// </summary>
    public static class DeviceTagTitleRM
    {
        public const string TYPE_8800D = "8800D";
        public const string TYPE_8600D = "8600D";
        public const string TYPE_8800DHR7 = "8800D HR7";
        public const string TYPE_8712E = "8712E";
        public const string TYPE_8712H = "8712H";
        public const string TYPE_8732E = "8732E";
        public const string TYPE_8732EHR7 = "8732E HR7";
        public const string TYPE_8732E_8712E = "8712EM/8732EM";
        public const string TYPE_8732E_8712E_H7 = "8712EM/8732EM HART 7";
       
    }

    /// <summary>
    /// Available is the first member, so its value is 0, which is what an unassigned field of this
    /// type holds.
    /// </summary>
    public enum PortAvaialblityType
    {
        Available,
        InUseByServer,
        InUse
    }
}
