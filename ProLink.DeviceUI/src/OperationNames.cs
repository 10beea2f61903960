namespace ProLink.DeviceUI
{
    /// <summary>
    /// Names of the operations the frequency output mediators run through ExecuteOperation; each value is
    /// the operation's name in the widget definition.
    /// </summary>
    public static class OperationNames
    {
        public const string FrequencyOutputSettingsReadOnlyOperation = "FrequencyOutputSettingsReadOnlyOperation";
    }
}
