namespace Pelvato.Device
{
    /// <summary>
    /// Feature names the operations ask the device (ClientNDDADevice.IsFeatureEnabled): the names of the
    /// device configuration's featureSection entries.
    /// </summary>
    public static class DeviceFeature
    {
        public const string IsHart = "IsHart";
        public const string IsModbus = "IsModbus";
        public const string IsOffline = "IsOffline";
        public const string IsSimulation = "IsSimulation";
        public const string IsWriteProtected = "IsWriteProtected";
    }
}
