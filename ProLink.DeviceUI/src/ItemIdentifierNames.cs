namespace ProLink.DeviceUI
{
    /// <summary>
    /// Names of the device data items the batcher, filler, density and RS-485 mediators read and write;
    /// each value is the item's name.
    /// </summary>
    public static class ItemIdentifierNames
    {
        public const string DensityUnitCode = "DensityUnitCode";
        public const string DiscreteBatchFlowSourceUnit = "DiscreteBatchFlowSourceUnit";
        public const string DiscreteBatchState = "DiscreteBatchState";
        public const string DiscreteOutput1Assignment = "DiscreteOutput1Assignment";
        public const string DiscreteOutput2Assignment = "DiscreteOutput2Assignment";
        public const string DiscreteOutput3Assignment = "DiscreteOutput3Assignment";
        public const string EndBatch = "EndBatch";
        public const string OutputOptionBoard = "OutputOptionBoard";
        public const string PauseBatch = "PauseBatch";
    }
}
