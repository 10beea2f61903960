namespace ProLink.DeviceUI
{
    /// <summary>
    /// Temperature source codes (TemparatureSource, TemparatureSource_Gen5) the Gen5 external temperature print compares
    /// with. PollingSourceGen5ReadCommand gives the codes: 0 no external source (the sensor's own temperature), 1 a
    /// polling slot, 2 external temperature off, 3 the milliamp input. The print splits PA_Port_153 by
    /// TemperaturePollingSlot as ExternalPressureCompensationPrint splits its polled source 1.
    /// </summary>
    public enum DataExchange
    {
        Internal_Temprature_Sensor = 0,
        PA_Port_153 = 1
    }
}
