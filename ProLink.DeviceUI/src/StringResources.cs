namespace ProLink.DeviceUI
{
    /// <summary>
    /// Keys of the resource strings the viscosity range and SGM density mediators show; each value is the
    /// key.
    /// </summary>
    public static class StringResources
    {
        public const string MolecularWeight = "MolecularWeight";
        public const string RelativeDensity = "RelativeDensity";
        public const string SpecificGravity = "SpecificGravity";
        public const string VicosityRangescale0 = "VicosityRangescale0";
        public const string VicosityRangescale1 = "VicosityRangescale1";
        public const string VicosityRangescale2 = "VicosityRangescale2";
        public const string VicosityRangescale3 = "VicosityRangescale3";
    }
}
