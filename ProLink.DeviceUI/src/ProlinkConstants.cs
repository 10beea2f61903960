namespace ProLink.DeviceUI
{
    /// <summary>
    /// Names of the device features the SGM density and external compensation mediators test with
    /// IsFeatureEnabled; the values are the feature names the code uses elsewhere ("IsSimulation",
    /// "IsOffline", "IsOrionSpecificGravity", "IsOrionMolecularWeight", "IsOrionRelativeDensity").
    /// </summary>
    public static class ProlinkConstants
    {
        public const string ISOFFLINE = "IsOffline";
        public const string ISOrionMOLECULARWEIGHT = "IsOrionMolecularWeight";
        public const string ISOrionRelativeDensity = "IsOrionRelativeDensity";
        public const string ISOrionSPECIFICGRAVITY = "IsOrionSpecificGravity";
        public const string ISSIMULATION = "IsSimulation";
    }
}
