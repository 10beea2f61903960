namespace ProLink.DeviceUI
{
    /// <summary>
    /// Values of the shared discrete input action variables (DIAStartSensorZero, DIAResetMassTotal, ...): 98 the action
    /// is assigned to the first discrete input, 99 to the second (the values ConfigDI1SetupOperation and
    /// ConfigDI2SetupOperation write for a checked box).
    /// </summary>
    public enum DIAState
    {
        B = 98,
        C = 99
    }
}
