namespace ProLink.DeviceUI
{
    /// <summary>
    /// A row of the KDV report's four-set coefficient tables (viscosity factory calibration,
    /// density factory calibration, gas limits and time periods): the label and the value of each
    /// set, ultra low to high.
    /// </summary>
    public class ViscosityDataDictionary
    {
        public string DataKey { get; set; }
        public string UltraLow { get; set; }
        public string Low { get; set; }
        public string Medium { get; set; }
        public string High { get; set; }
    }

    /// <summary>
    /// A row of the KDV report's viscosity compensation for density table: the label and the medium
    /// and high values.
    /// </summary>
    public class ViscosityCompDensityDataDictionary
    {
        public string DataKey { get; set; }
        public string Medium { get; set; }
        public string High { get; set; }
    }
}
