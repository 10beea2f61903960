namespace ProLink.DeviceUI
{
    /// <summary>
    /// State of a configuration transfer to the device (LoadDeviceConfigurationDataOperation). A new
    /// operation starts InProgress (the default); a bad item makes it CompletedWithErrors, and on
    /// completion only an InProgress transfer becomes CompletedSuccessfully.
    /// </summary>
    public enum OperationStatus
    {
        InProgress,
        CompletedSuccessfully,
        CompletedWithErrors,
        TransferStopped
    }
}
