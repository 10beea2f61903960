namespace ProLink.DeviceUI
{
    /// <summary>
    /// Device type codes the sensor simulation screen compares with DeviceIdentity.DeviceTypeCode (the Pure Flow meter and
    /// the communication module types). They are not in the code base: each holds a number no device reports, so their
    /// branches are not taken until the device type table joins.
    /// </summary>
    public enum DeviceTypeValues
    {
        Pure_Flow = 102031,
        ETherNet_IP = 102032,
        Modbus_RTU = 102033,
        Modbus_ASCII = 102034,
        LON_Module = 102035,
        Modbus_TCP = 102036,
        Profibus_Module = 102037
    }
}
