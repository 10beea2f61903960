namespace ProLink.DeviceUI
{
    /// <summary>
    /// Names of the device features PressureCompensationHandlerConfiguration tests; each value is the feature's name, as
    /// PressureCompensationConfiguration names them and ProlinkConstants (ISSIMULATION, ISOFFLINE).
    /// </summary>
    public static class FeatureFlags
    {
        public const string IsOrionViscomaster = "IsOrionViscomaster";
        public const string IsOrionViscomasterDynamic = "IsOrionViscomasterDynamic";
        public const string IsOrionViscDradatia = "IsOrionViscDradatia";
        public const string IsSimulation = "IsSimulation";
        public const string IsOffline = "IsOffline";
    }
}
