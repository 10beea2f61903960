namespace Pelvato.Device
{
    /// <summary>
    /// Names the trim and recall operations pass to the device and the resource provider: data item
    /// names (as the device configuration spells them) and resource keys. Each value is its own name,
    /// as the same names appear written out in the neighbouring operations.
    /// </summary>
    public static class ProLinkDataIds
    {
        // Resource keys.
        public const string ProLinkIII = "ProLinkIII";
        public const string TransmitterRejectedValue = "TransmitterRejectedValue";
        public const string WriteProtect = "WriteProtect";

        // Data items.
        public const string AnalogOutput = "AnalogOutput";
        public const string PVFixedCurrent = "PVFixedCurrent";
        public const string SetScaleOutput = "SetScaleOutput";
        public const string SetLowOutput = "SetLowOutput";
        public const string SetHighOutput = "SetHighOutput";
        public const string MEAS_PV_CURR_LEVEL = "MEAS_PV_CURR_LEVEL";
        public const string MEAS_PV_CURR_LEVEL_20mA = "MEAS_PV_CURR_LEVEL_20mA";
        public const string RecallFingerPrintValues = "RecallFingerPrintValues";
    }
}
