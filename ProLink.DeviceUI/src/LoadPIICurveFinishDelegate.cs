namespace ProLink.DeviceUI
{
    /// <summary>
    /// Delegate defintion for loading PII curve finish event.
    /// </summary>
    /// <param name="transferStatus">LoadPIITransferEventArgs instance.</param>
    public delegate void LoadPIICurveFinishDelegate(LoadPIITransferEventArgs transferStatus);
}
