/*
 * Feature names as string constants, each value identical to its identifier, so callers that test
 * a feature by constant get compile-time checking of the name; the class holds no state, and
 * nothing here says which device reports which feature.
 */
namespace ProLink.DeviceUI
{
    /// <summary>
    /// Names of the device features the input screen mediators test with IsFeatureEnabled; each value is
    /// the feature's name (as the code names them elsewhere, e.g. "IsHart", "IsOrionSpecificGravity",
    /// "ChannelBDiscreteOutput").
    /// </summary>
    public static class Feature
    {
        public const string Batcher = "Batcher";
        /// <summary>
        /// ChannelBDiscreteInput and IsChannelBDiscreteInput, and likewise the ChannelC pair, are
        /// different strings and so different feature names, and swapping one for the other tests
        /// another feature.
        /// </summary>
        public const string ChannelBDiscreteInput = "ChannelBDiscreteInput";
        public const string ChannelBDiscreteOutput = "ChannelBDiscreteOutput";
        public const string ChannelCDiscreteInput = "ChannelCDiscreteInput";
        public const string IsAnalogInterface = "IsAnalogInterface";
        public const string IsChannelBDiscreteInput = "IsChannelBDiscreteInput";
        public const string IsChannelCDiscreteInput = "IsChannelCDiscreteInput";
        public const string IsChannelDFrequencyInput = "IsChannelDFrequencyInput";
        public const string IsChannelDPrimaryInput = "IsChannelDPrimaryInput";
        public const string IsChannelDSecondaryDiscreteInput = "IsChannelDSecondaryDiscreteInput";
        public const string IsGasTemperatureInputCoilEnabled = "IsGasTemperatureInputCoilEnabled";
        /// <summary>
        /// FixMilliamp1 tests "IsModbus" and "IsSimulation" as literal strings with no constant
        /// here, so a search of this class does not find every feature name in use.
        /// </summary>
        public const string IsHart = "IsHart";
        public const string IsLineTemperatureInputCoilEnabled = "IsLineTemperatureInputCoilEnabled";
        public const string IsMassInputCoilEnabled = "IsMassInputCoilEnabled";
        public const string IsOrionForkDensity = "IsOrionForkDensity";
        public const string IsOrionGasDensity = "IsOrionGasDensity";
        public const string IsOrionMolecularWeight = "IsOrionMolecularWeight";
        public const string IsOrionRelativeDensity = "IsOrionRelativeDensity";
        public const string IsOrionSpecificGravity = "IsOrionSpecificGravity";
        public const string IsOrionViscomaster = "IsOrionViscomaster";
        public const string IsOrionVisconic = "IsOrionVisconic";
        public const string IsRefViscTemperatureInputCoilEnabled = "IsRefViscTemperatureInputCoilEnabled";
        public const string IsSTPInterface = "IsSTPInterface";
        public const string IsTemperatureInputCoilEnabled = "IsTemperatureInputCoilEnabled";
        public const string IsVolumeInputCoilEnabled = "IsVolumeInputCoilEnabled";
        public const string OrionSGM = "OrionSGM";
    }
}
