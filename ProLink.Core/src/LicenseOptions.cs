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
        // Options the device screens check for: the feature key screens, batching and (advanced) sensor
        // simulation. A licence service grants them; nothing here does.
        FeatureKey,
        Batch,
        SensorSimulation,
        AdvancedSimulation,
        EDM,
        DAC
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
