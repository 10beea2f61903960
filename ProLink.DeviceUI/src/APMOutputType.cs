namespace ProLink.DeviceUI
{
    /// <summary>
    /// Values of the item OutputType that APMConfigPrintSetting compares with: not in the code base, so each holds a
    /// number no device reports (103000 and up, one apiece) until the table joins; their branches are not taken.
    /// </summary>
    public enum OutputType
    {
        Liquid_IP_1980 = 103000,
        Wet_Gas = 103001,
        Liquid_ASTM_2540 = 103002,
        Gas_and_CPL_with_Backward_Legacy_API = 103003
    }
}
