namespace ProLink.DeviceUI
{
    /// <summary>
    /// Values of DefinemAmeasurementpoint: 0 shows both the level-shifted 4-20 mA and the direct 12-20 mA groups,
    /// 1 only the direct group, 2 only the level-shifted group (mATrimMediator compares the same item with 0, 1, 2).
    /// </summary>
    public enum ScalingMethod
    {
        OOR_Low = 0,
        OOR_Direct = 1,
        OOR_None = 2
    }
}
