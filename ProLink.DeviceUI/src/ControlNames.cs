namespace ProLink.DeviceUI
{
    /// <summary>
    /// Names of the controls the batcher run mediator shows and hides; each value is the control's name.
    /// </summary>
    public static class ControlNames
    {
        public const string RunFillerDOFlashMessage = "RunFillerDOFlashMessage";
        public const string RunFillerFlowFlashMessage = "RunFillerFlowFlashMessage";
    }
}
