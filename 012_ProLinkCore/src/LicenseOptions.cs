namespace ProLink.Core
{
    /// <summary>
    /// None is 3, not 0, so an unset value reads as Standard, not None.
    /// </summary>
    public enum LicenseOptions
    {
        Standard = 0,
        VelledexService = 1,
        Modbus = 2,
        None = 3,
        BufferMonitor,
        DataTrending,
        Recording,
        // Options the device screens test (LicenseConditionCheckMediator, TSeriesConfigurationMediator,
        // CoreProcessorChangeDriveSettingsMediator, SensorSimulationMediator_5700C); no licence service grants them.
        FeatureKey,
        Batch,
        SensorSimulation
    }

    /// <summary>
    /// Values other than the stored ones map to no named option.
    /// </summary>
    public enum IStoreLicenseOptions
    {
        Standard = 1,
        VelledexService = 16
    }
}
