namespace ProLink.DeviceUI
{
    /// <summary>
    /// PrimaryProtocol values the Ethernet settings screen compares with. The code base gives 0 EtherNet/IP, 1 Modbus TCP
    /// and 2 PROFINET (GALRAVIO.Device.EthernetConnectionFeature), but no code for CCCP: it holds a number no device
    /// reports, so its branch is not taken until the table joins. The screen casts it to a byte, so the number fits one.
    /// </summary>
    public enum PrimaryProtocol
    {
        CCCP = 200
    }
}
