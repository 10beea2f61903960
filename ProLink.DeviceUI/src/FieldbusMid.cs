namespace ProLink.DeviceUI
{
    /// <summary>
    /// Device type codes the Gen5 licence screen picks its layout by, as the transmitter table
    /// (ProLink.Core.GALRAVIOTransmitter) gives them: TYPE_Gen5 70, TYPE_5700IS 71, TYPE_5700F 73, TYPE_4200 75, TYPE_4700 76,
    /// TYPE_1600C 79 (the licence write operation's Modbus device type) and TYPE_4700IS 82; the field-mount transmitter is
    /// 72, the 5700E (TYPE_5700E), whose Modbus software revisions 266 and 280-282 the code base singles out
    /// (DeviceRegistryConfiguration, ClientNDDADevice) as this screen does. The code base gives no code for the 5700 FF Gen1
    /// identity (e5700FFGen1) or for HRT: each holds a number no device reports, so their branches are not taken until
    /// the device type table joins.
    /// </summary>
    public static class FieldbusMid
    {
        public const int Gen5 = 70;
        public const int e5700IS = 71;
        public const int FieldMountTransmitter = 72;
        public const int e5700FF = 73;
        public const int t4200SingleIO = 75;
        public const int t4700SingleIO = 76;
        public const int t1600C = 79;
        public const int e4700IS = 82;
        public const int e5700FFGen1 = 102021;
        public const int HRT = 102022;
    }
}
