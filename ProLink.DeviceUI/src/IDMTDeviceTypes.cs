namespace ProLink.DeviceUI
{
    /// <summary>
    /// Device type codes of RestoreConfigPCtoDeviceButtonOperation's file name limits, from its twin
    /// LoadDeviceConfigurationDataOperation: 78 (the 1600 Ethernet, Enums.DeviceType) takes the 1600 description; 76, 79
    /// and 82 take the 4700C limits. 82 (GalravioTransmitter.TYPE_4700IS) is the one of them IsJFileDevice does not
    /// cover, hence IFT470xxx (the caller tests it beside IsJFileDevice); FCPBS and FCDBS take 76 and 79, which of the
    /// two is which the code base does not say (both stand in the same branches).
    /// </summary>
    public static class IDMTDeviceTypes
    {
        public const int IFT1600 = 78;
        public const int FCPBS = 76;
        public const int FCDBS = 79;
        public const int IFT470xxx = 82;
    }
}
