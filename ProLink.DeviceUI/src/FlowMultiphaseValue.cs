namespace ProLink.DeviceUI
{
    /// <summary>
    /// Flow range / multiphase states of the process visualisation trend (one nibble each): 0, 1, 2, as
    /// ProLink.Controls' ServiceFilesControl labels them (Optimum/SinglePhase, VerifyZero/ModeratePhase,
    /// FlowToolow/SeverePhase).
    /// </summary>
    public enum FlowMultiphaseValue
    {
        Normal = 0,
        Zero = 1,
        TooLow = 2
    }
}
