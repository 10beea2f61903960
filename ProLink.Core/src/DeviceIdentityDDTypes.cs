namespace ProLink.Core
{
    /// <summary>
    /// Vendor and device type codes that ProLink.DA.Modbus's DeviceFaultReadHandler compares VendorCode and
    /// DeviceTypeCode with. They are not in the code base: each holds a number no device reports (103101 and up,
    /// one apiece), so those branches are not taken until the device type table joins.
    /// </summary>
    public partial class DeviceIdentity
    {
        public static class DDVendorCode
        {
            public const int Endress_Hauser = 103101;
        }

        public static class TransmitterDDType
        {
            public const int NSR346a_RTI = 103102;
            public const int ZenbeLio5700 = 103103;
        }

        public static class PluggableTransmitterDDType
        {
            public const int CoreMass_1700_2700_FT90_Pluggable_V1 = 103104;
            public const int CoreMass_1700_2700_FT90_Pluggable_V2 = 103105;
            public const int CoreMass_1700_2700_FT90_Pluggable_V3 = 103106;
            public const int CoreMass_1700_2700_FT90_Pluggable_V3_5 = 103107;
            public const int CoreMass_1700_2700_FT90_Pluggable_V4 = 103108;
            public const int CoreMass_1700_2700_FT90_Pluggable_V5 = 103109;
            public const int CoreMass_2400_FT90_Pluggable = 103110;
            public const int Forte_1700_2700_FT90_Pluggable_V2 = 103111;
            public const int Forte_1700_2700_FT90_Pluggable_V3 = 103112;
            public const int Zenbelio_2700_6100_FT90_Pluggable = 103113;
        }
    }
}
