namespace ProLink.DeviceUI
{
    /// <summary>
    /// Names of the device features the totalizer reset, output levels, core processor and ProLink I upload
    /// operations test with IsFeatureEnabled; each value is the feature's name, as the code names them
    /// elsewhere ("IsHart", "Is8XX", "IsModbus", ...).
    /// </summary>
    public static class DeviceFeatures
    {
        public const string FrequencyInputOnly = "FrequencyInputOnly";
        public const string Is8XX = "Is8XX";
        public const string Is97XX = "Is97XX";
        public const string IsAPIFeatureEnabled = "IsAPIFeatureEnabled";
        public const string IsEnhancedCoreConnected = "IsEnhancedCoreConnected";
        public const string IsHart = "IsHart";
        public const string IsModbus = "IsModbus";
    }
}
