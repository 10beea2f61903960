/*
 * Holds a single process-wide set of values as static auto-properties: one flag and many text
 * fields, with no methods, constructors or checks. Whatever one caller assigns is what every later
 * reader sees, so there is only ever one current set, and it has to be filled in before it is
 * read.
 */
namespace ProLink.DeviceUI
{
    /// <summary>
    /// Every member is static, so the class is used by name and an instance would carry no state of
    /// its own.
    /// </summary>
    public class ZeroVerifcationResults
    {
            
             /// <summary>
             /// Starts false until assigned, and it is the only member that is not a string.
             /// </summary>
             public static bool ZV_Status { get; set; }
            /// <summary>
            /// Each string property starts null and takes any text, so numbers are kept unparsed;
            /// readers must handle null and parse values themselves.
            /// </summary>
            public static string As_Found_Zero { get; set; }
            public static string Found_Zero { get; set; }
             public static string As_Left_Zero { get; set; }
            public static string Left_Zero { get; set; }
            public static string No_Of_Samples { get; set; }
             public static string Average { get; set; }
             public static string StDeviation { get; set; }
            public static string Uncertainity { get; set; }
            public static string TransmitterSerialNo { get; set; }
             public static string CPSerialNo { get; set; }
             public static string SensorModel { get; set; }
            public static string SensorSerialNo { get; set; }
            public static string CpUniqueId { get; set; }
            public static string UpdateRate { get; set; }
            public static string FlowDamping { get; set; }
            public static string MassFlowCutoff { get; set; }
             public static string FlowCalFactor { get; set; }
            public static string MassFactor { get; set; }
             public static string DensityMeterFactor { get; set; }
            public static string VolumeFactor { get; set; }
            public static string FactoryZero { get; set; }
             public static string DTDC { get; set; }
             public static string FT { get; set; }
            public static string Density { get; set; }
             public static string Temperature { get; set; }
            public static string ExternalPressure { get; set; }
             public static string DriveGain { get; set; }
             public static string DensityDamping { get; set; }
            public static string K1 { get; set; }
            public static string K2 { get; set; }
             public static string D1 { get; set; }
             public static string D2 { get; set; }
             public static string FD { get; set; }
            public static string TransmitterRevision { get; set; }
            public static string CPRevision { get; set; }
             public static string ProLinkRevision { get; set; }
             /// <summary>
             /// Each property is assigned on its own, so a reader sees whatever mix of old and new
             /// values has been set so far.
             /// </summary>
             public static string ReportRevision { get; set; }

    }
}
