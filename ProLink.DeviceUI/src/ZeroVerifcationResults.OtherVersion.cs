/*
 * Holds one set of zero verification results as static properties, so every reader and writer in
 * the process shares the same values and a new run overwrites the last. The status flag is the
 * only non-string member; the other 36 properties hold their values as text.
 */
using System;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Has no instance state, so creating an object gives no separate copy of the results.
    /// </summary>
    public class ZeroVerifcationResults
    {
        /// <summary>
        /// Defaults to false until set, while each string property reads as null until assigned.
        /// </summary>
        public static Boolean ZV_Status { get; set; }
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
        public static string DensityDamping { get; set; }
        public static string K1 { get; set; }
        public static string K2 { get; set; }
        public static string D1 { get; set; }
        public static string D2 { get; set; }
        public static string FD { get; set; }
        public static string TransmitterRevision { get; set; }
        public static string CPRevision { get; set; }
        public static string ProLinkRevision { get; set; }
        public static string ReportRevision { get; set; }
    }
}
