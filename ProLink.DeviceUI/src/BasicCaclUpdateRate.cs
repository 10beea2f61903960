namespace ProLink.DeviceUI
{
    /// <summary>
    /// Values of DSPBasicCalcUpdateRate: 100 the 100 Hz high-resolution rate and 2 the low-resolution rate HART uses
    /// (MeterPrintableItemsImpl's UPDATE_SPECIAL and UPDATE_HART_SPECIAL; DeviceUpdateRateMediator shows the 100 Hz
    /// variable for 100 or 2).
    /// </summary>
    public enum BasicCaclUpdateRate
    {
        LowRes_2HZ = 2,
        HighRes_100HZ = 100
    }
}
