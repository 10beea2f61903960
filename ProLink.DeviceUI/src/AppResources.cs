namespace ProLink.DeviceUI
{
    /// <summary>
    /// Keys of the resource strings the frequency output operations and mediators show; each value is the
    /// key.
    /// </summary>
    public static class AppResources
    {
        public const string FrequencyOutput = "FrequencyOutput";
        public const string PrimaryMaOutputNote = "PrimaryMaOutputNote";
        public const string TransmitterRejectedValue = "TransmitterRejectedValue";
    }
}
