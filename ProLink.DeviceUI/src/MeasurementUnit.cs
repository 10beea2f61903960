namespace ProLink.DeviceUI
{
    /// <summary>
    /// Measurement variable codes an output channel assignment takes, as the mA trim step compares
    /// OutputChannelBTypeAssignment with them. The code for density at reference temperature is not in the code base: it
    /// holds a number no device reports (cast to a byte by the caller, so it fits one), and its branch is not taken until
    /// the table joins.
    /// </summary>
    public static class MeasurementUnit
    {
        public enum MeasurementVariable
        {
            DensityAtReferenceTemperature = 220
        }
    }
}
