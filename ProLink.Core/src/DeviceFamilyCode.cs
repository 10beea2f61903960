namespace ProLink.Core
{
    /// <summary>
    /// Device families that ProLink.DA.Modbus's MultipleFileReadFromDeviceHandler compares DeviceIdentity.DeviceTypeCode
    /// with (cast to a byte). The enhanced family's code is not in the code base: it holds a number no device reports
    /// (one that fits a byte), so its branch (web files sent under C:\) is not taken until the table joins.
    /// </summary>
    public enum DeviceFamilyCode
    {
        Enhanced = 254
    }
}
