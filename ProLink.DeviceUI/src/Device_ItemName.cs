namespace ProLink.DeviceUI
{
    /// <summary>
    /// Names of the device data items the milliamp input mediator reads; each value is the item's name.
    /// </summary>
    public static class Device_ItemName
    {
        public const string ExternalTemperatureInput = "ExternalTemperatureInput";
        public const string External_PressureInput = "External_PressureInput";
        public const string MilliampInputSource = "MilliampInputSource";
    }
}
