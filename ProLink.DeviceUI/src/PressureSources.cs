namespace ProLink.DeviceUI
{
    /// <summary>
    /// PressureSource value of a fixed pressure: 2, as PressureCompensationHandlerConfiguration's EnableDisable_PressureSource
    /// treats "2" (fixed value shown read only).
    /// </summary>
    public enum PressureSources
    {
        Fixed_Value = 2
    }
}
