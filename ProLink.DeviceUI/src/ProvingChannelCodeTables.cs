namespace ProLink.DeviceUI
{
    /// <summary>
    /// Proving assignments of output channels B and C (OutputChannelBTypeAssignment, OutputChannelCTypeAssignment) that
    /// Proving2700ChannelMediator writes and compares: not in the code base (Enums.ChannelType gives only 1, 3, 4, 5), so
    /// each holds a number no device reports (103000 and up, one apiece) until the table joins; their branches are not taken.
    /// </summary>
    public enum ChannelAssignmentType
    {
        ProvingPulses = 103020,
        ProvingStart = 103021,
        ProvingStop = 103022,
        MeterVerification = 103023
    }

    /// <summary>
    /// Items of the channel setup choice PWChannelSetUpItems: not in the code base, so each holds a number no device
    /// reports until the table joins.
    /// </summary>
    public enum PWChannelSetupName
    {
        Pulses_4_Digital_On_Off = 103024,
        Pulses_3_Digital_Level = 103025,
        Pulses_2_Digital_Permissive = 103026,
        Pulses_1_Digital_Level = 103027
    }
}
