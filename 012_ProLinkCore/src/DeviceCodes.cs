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
        PVC_PRESSURE = 53,
        PVC_TEMPERATURE = 55,
        PVC_SENSOR_TEMPERATURE = 1016
    }
}
