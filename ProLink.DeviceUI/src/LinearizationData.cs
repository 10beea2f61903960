namespace ProLink.DeviceUI
{
    /// <summary>
    /// Holds a linearization data point.
    /// </summary>
    internal struct LinearizationData
    {
        /// <summary>
        /// As a struct it is copied on assignment, and a default instance has every field zero.
        /// </summary>
        public int TotalData;

        public double FlowRate;

        public double ErrorValue;

        public double Corrections;
    }
}
