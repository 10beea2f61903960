/*
 * Holds the string keys passed when asking whether a device feature is on, so callers share one
 * spelling per feature instead of repeating literals. Every value is identical to its constant's
 * name. Because these are const fields, the compiler copies each value into every calling
 * assembly, so callers see a changed value only after they are rebuilt.
 */
namespace ProLink.DeviceUI
{
    /// <summary>
    /// Names of the device features (licences, HART, sensors) the print settings test with
    /// IsFeatureEnabled; each value is the feature's name, as the code names them elsewhere ("IsHart",
    /// "IsAPIPermanentlyLicensed", ...).
    /// </summary>
    public static class CapabilityKeys
    {
        /// <summary>
        /// Most licence features appear as a Permanently/Temporarly pair of separate keys. Each is
        /// a distinct string, so checking one form says nothing about the other.
        /// </summary>
        public const string IsAPIPermanentlyLicensed = "IsAPIPermanentlyLicensed";
        public const string IsAPITemporarlyLicensed = "IsAPITemporarlyLicensed";
        public const string IsBasicMeterVerification = "IsBasicMeterVerification";
        public const string IsCMPermanentlyLicensed = "IsCMPermanentlyLicensed";
        public const string IsCMTemporarlyLicensed = "IsCMTemporarlyLicensed";
        public const string IsCustodyTransferPermanentlyLicensed = "IsCustodyTransferPermanentlyLicensed";
        public const string IsCustodyTransferTemporarlyLicensed = "IsCustodyTransferTemporarlyLicensed";
        public const string IsDiscreteBatchPermanentlyLicensed = "IsDiscreteBatchPermanentlyLicensed";
        public const string IsDiscreteBatchTemporarlyLicensed = "IsDiscreteBatchTemporarlyLicensed";
        /// <summary>
        /// Elapsed time meter and pressure compensation each have a single licence key with no
        /// permanent or temporary form. Fast fill has only a permanent key.
        /// </summary>
        public const string IsElapsedTimeMeterFeatureLicensed = "IsElapsedTimeMeterFeatureLicensed";
        public const string IsFastFillFeaturePermanentlyLicensed = "IsFastFillFeaturePermanentlyLicensed";
        public const string IsFuelEfficiencyPermanentlyLicensed = "IsFuelEfficiencyPermanentlyLicensed";
        public const string IsFuelEfficiencyTemporarlyLicensed = "IsFuelEfficiencyTemporarlyLicensed";
        public const string IsHart = "IsHart";
        public const string IsHistorianDownloadPermanentlyLicensed = "IsHistorianDownloadPermanentlyLicensed";
        public const string IsHistorianDownloadTemporarlyLicensed = "IsHistorianDownloadTemporarlyLicensed";
        public const string IsMeterVerificationPermanentlyLicensed = "IsMeterVerificationPermanentlyLicensed";
        public const string IsMeterVerificationTemporarlyLicensed = "IsMeterVerificationTemporarlyLicensed";
        public const string IsNOCPhaseAdvisorFeature = "IsNOCPhaseAdvisorFeature";
        public const string IsPressureCompensationLicensed = "IsPressureCompensationLicensed";
        public const string IsProcessFluidCompSteam = "IsProcessFluidCompSteam";
        public const string IsSILPermanentlyLicensed = "IsSILPermanentlyLicensed";
        public const string IsSILTemporarlyLicensed = "IsSILTemporarlyLicensed";
        public const string IsTBRPermanentlyLicensed = "IsTBRPermanentlyLicensed";
        public const string IsTBRTemporarlyLicensed = "IsTBRTemporarlyLicensed";
        /// <summary>
        /// IsWetGasMeasurement is a different string from the DD_ItemNames item
        /// EnableWetGasMeasurement, so a feature check and an item lookup on wet gas never share a
        /// key.
        /// </summary>
        public const string IsWetGasMeasurement = "IsWetGasMeasurement";
        public const string IsWithTemperatureSensor = "IsWithTemperatureSensor";
    }
}
