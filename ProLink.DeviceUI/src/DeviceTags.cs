/*
 * String constants whose values repeat their own identifiers, so code that passes DeviceTags.X
 * uses the item name "X", and a mistyped identifier fails to compile where a mistyped literal
 * would not.
 */
namespace ProLink.DeviceUI
{
    /// <summary>
    /// Names of the device data items the licence, calorific value and water cut print settings read; each
    /// value is the item's name.
    /// </summary>
    public static class DeviceTags
    {
        /// <summary>
        /// Renaming an identifier here leaves its string untouched, while editing the string
        /// changes which device item every user of the constant refers to.
        /// </summary>
        public const string CalorificValueSource = "CalorificValueSource";
        public const string EnableAPI2540 = "EnableAPI2540";
        public const string EnableCustodyTransfer = "EnableCustodyTransfer";
        public const string EnableDisableTBR = "EnableDisableTBR";
        public const string EnableDiscreteBatcher = "EnableDiscreteBatcher";
        public const string EnableEnhancedDensity = "EnableEnhancedDensity";
        public const string EnableFuelEfficiency = "EnableFuelEfficiency";
        public const string EnableMeterVerification = "EnableMeterVerification";
        public const string ExpirationTimeStamp = "ExpirationTimeStamp";
        public const string ExternalWaterCutPollingSlot = "ExternalWaterCutPollingSlot";
        public const string HistorianDownloadFeature = "HistorianDownloadFeature";
        public const string IsFastFillFeatureLicensed = "IsFastFillFeatureLicensed";
        public const string NOCSource = "NOCSource";
        public const string PermanentLicenseDays = "PermanentLicenseDays";
        public const string SILFeature = "SILFeature";
        public const string WaterCutPollingSlot = "WaterCutPollingSlot";
    }
}
