namespace ProLink.Core
{
    /// <summary>
    /// Device type codes the formatters compare with DeviceIdentity.DeviceTypeCode. The 9739 codes
    /// are Transmitter.TYPE_RFT_9739 and TYPE_MVD_9739; the Gen8 codes are ones no device in the
    /// registry uses yet.
    /// </summary>
    public enum DEVICE_TYPE
    {
        G5_ProLink_III_RFT9739 = 21,
        G5_Core_RFT9739 = 22,
        Gen8_Core = 100,
        Gen8_MVD8 = 101,
        Gen8_MPU7 = 102,
        Gen8_RFC8 = 103
    }

    /// <summary>
    /// Vendor codes compared with DeviceIdentity.VendorCode.
    /// </summary>
    public enum VENDOR
    {
        VELLEDEX = 31
    }

    /// <summary>
    /// The values of an off/on enumeration item.
    /// </summary>
    public enum OFF_ON
    {
        OFF = 0,
        ON = 1
    }
}

namespace ProLink.Core
{
    /// <summary>
    /// Device type codes compared with DeviceIdentity.DeviceTypeCode. CMFD is type 70; HTG and CMFF
    /// are the two types (76, 79) whose cleared polling slots take NOT_ASSIGNED instead of NOT_USED.
    /// </summary>
    public static class DeviceTypeCodes
    {
        public const int CMFD = 70;
        public const int HTG = 76;
        public const int CMFF = 79;
        // Sensor model codes the well computer's fault action screen compares with: not in the code base, so each
        // holds a number no device reports (100000 and up) until the table joins.
        public const int CMF100 = 100101;
        public const int CMF400 = 100102;
        public const int D600 = 100103;
        public const int F200 = 100104;
        public const int F300 = 100105;
        public const int F500 = 100106;
        public const int F600 = 100107;
        public const int H200 = 100108;
        public const int H300 = 100109;
        public const int H700 = 100110;
    }

    /// <summary>
    /// Codes a polled-variable slot holds when it is cleared, and the codes the density temperature source
    /// screen looks for: 53 the external pressure and 55 the external temperature (ProLink.Density's
    /// ExternalInputWidgetMediators). The sensor temperature's code is not in the code base: it holds a
    /// number no device reports until the device code table joins.
    /// </summary>
    public enum PolledVariableCodes
    {
        NOT_ASSIGNED = 250,
        NOT_USED = 251,
        // The external compensation screen's names: pressure as a polled variable (53), and the empty slot (251).
        Pressure = 53,
        None = NOT_USED,
        PVC_PRESSURE = 53,
        PVC_TEMPERATURE = 55,
        PVC_SENSOR_TEMPERATURE = 1016
    }
}
