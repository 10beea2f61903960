namespace ProLink.DeviceUI
{
    /// <summary>
    /// Holds a user data value together with its register details.
    /// </summary>
    public class UserDataInfo
    {
        /// <summary>
        /// Holds the raw value read from the device; it stays null until a value is assigned.
        /// </summary>
        public object Value;
        /// <summary>
        /// The string fields start empty rather than null, so callers can compare them without null
        /// checks.
        /// </summary>
        public string RegisterAddress = string.Empty;
        public string RegisterName = string.Empty;
        public string SensorBaseModel = string.Empty;
        public string RegisterNameMin = string.Empty;
        public string RegisterNameMax = string.Empty;
    }
}
