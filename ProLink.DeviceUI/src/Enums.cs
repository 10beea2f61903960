namespace ProLink.DeviceUI
{
    /// <summary>
    /// Codes the channel configuration and transmitter software update operations compare with.
    /// </summary>
    public static class Enums
    {
        /// <summary>
        /// Assignments of output channels B and C (OutputChannelBTypeAssignment, OutputChannelCTypeAssignment), as
        /// DeviceConfigurationMediator compares them in the same eight combinations: 1 frequency output, 3 meter
        /// assigned (mA), 4 discrete output, 5 discrete input.
        /// </summary>
        public enum ChannelType
        {
            FrequencyOutput = 1,
            MeterAssigned = 3,
            DOChannelOrPowerOff = 4,
            DIChannel = 5
        }

        /// <summary>
        /// Device type codes of the 5700, 4700 and 1600 transmitters, as the meter verification screens name them
        /// (MCMeterHistory, MVGraphSetting, RunMVOperationFromFieldBaselineOperation): 70 (0x46) the 5700 with
        /// configurable I/O, 71 (0x47) 5700 IS, 72 (0x48) 5700 Ethernet, 73 (0x49) 5700 Fieldbus, 74 (0x4A) 5700
        /// Profibus, 76 (0x4C) the 4700, 78 (0x4E) the 1600 Ethernet and 79 (0x4F) the 1600 C device (the same
        /// 76 and 79 that LoadDeviceConfigurationDataOperation allows longer file names for).
        /// </summary>
        public static class DeviceType
        {
            public const int Transmitter_5700 = 70;
            public const int Transmitter_5700_IS = 71;
            public const int Transmitter_5700_Ethernet = 72;
            public const int Transmitter_5700_Fieldbus = 73;
            public const int Transmitter_5700_Profibus = 74;
            public const int Transmitter_4700_Device = 76;
            public const int Transmitter_1600_Ethernet = 78;
            public const int Transmitter_1600_CDevice = 79;
        }
    }
}
