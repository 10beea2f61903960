/*
 * Builds the licence section of the printout, listing features held on a temporary licence first
 * and then permanently licensed features. Capability checks decide which feature tags go into two
 * lists. Each list is then turned into print entries through the tag's NDDADataItemDefinition,
 * labelled under a localized heading and shown as Enabled or Disabled from the feature's own tag.
 * The temporary part ends with the expiration time stamp, and the permanent part ends with the
 * licence days count.
 */
using System.Collections.Generic;
using ProLink.Core.Configuration;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class TransmitterLicensePrintContainterType : PrintScreenItemBase
    {
        /// <summary>
        /// Feature tags gathered by ShowTemporaryFeatureList before it prints them.
        /// </summary>
        private readonly List<string> TemporaryFeatureCollection = new List<string>();
        /// <summary>
        /// Feature tags gathered by ShowPermanentFeatureList from the permanent licence
        /// capabilities plus the basic meter verification case.
        /// </summary>
        private readonly List<string> PermanentFeatureCollection = new List<string>();
        /// <summary>
        /// Set while the permanent list is gathered and read later in the same method to pick the
        /// alternate meter verification label, so it has to be assigned before the print loop runs.
        /// </summary>
        private bool IsBasicMeterVerification = false;
        /// <summary>
        /// Appends the temporary entries and then the permanent ones, so the printed order is:
        /// temporary features, expiration, permanent features, licence days.
        /// </summary>
        public override List<PrintItem> GetlistPrintableItem()
        {
            base.GetlistPrintableItem();

            ShowTemporaryFeatureList();
            ShowPermanentFeatureList();
            return ListPrintItem;
        }

        private void ShowTemporaryFeatureList()
        {
            // Each check pairs a temporary capability with its permanent counterpart, so a feature
            // holding both licences is left to the permanent section.
            if (Context.Device.IsFeatureEnabled(CapabilityKeys.IsAPITemporarlyLicensed)
                && !Context.Device.IsFeatureEnabled(CapabilityKeys.IsAPIPermanentlyLicensed))
            {
                TemporaryFeatureCollection.Add(DeviceTags.EnableAPI2540);
            }
            if (Context.Device.IsFeatureEnabled(CapabilityKeys.IsDiscreteBatchTemporarlyLicensed)
                && !Context.Device.IsFeatureEnabled(CapabilityKeys.IsDiscreteBatchPermanentlyLicensed))
            {
                TemporaryFeatureCollection.Add(DeviceTags.EnableDiscreteBatcher);
            }
            if (Context.Device.IsFeatureEnabled(CapabilityKeys.IsCMTemporarlyLicensed)
                            && !Context.Device.IsFeatureEnabled(CapabilityKeys.IsCMPermanentlyLicensed))
            {
                TemporaryFeatureCollection.Add(DeviceTags.EnableEnhancedDensity);
            }
            if (Context.Device.IsFeatureEnabled(CapabilityKeys.IsFuelEfficiencyTemporarlyLicensed)
                && !Context.Device.IsFeatureEnabled(CapabilityKeys.IsFuelEfficiencyPermanentlyLicensed))
            {
                TemporaryFeatureCollection.Add(DeviceTags.EnableFuelEfficiency);
            }
            if (Context.Device.IsFeatureEnabled(CapabilityKeys.IsHistorianDownloadTemporarlyLicensed)
                && !Context.Device.IsFeatureEnabled(CapabilityKeys.IsHistorianDownloadPermanentlyLicensed))
            {
                TemporaryFeatureCollection.Add(DeviceTags.HistorianDownloadFeature);
            }
            if (Context.Device.IsFeatureEnabled(CapabilityKeys.IsMeterVerificationTemporarlyLicensed)
                && !Context.Device.IsFeatureEnabled(CapabilityKeys.IsMeterVerificationPermanentlyLicensed))
            {
                TemporaryFeatureCollection.Add(DeviceTags.EnableMeterVerification);
            }
            if (Context.Device.IsFeatureEnabled(CapabilityKeys.IsSILTemporarlyLicensed)
                && !Context.Device.IsFeatureEnabled(CapabilityKeys.IsSILPermanentlyLicensed))
            {
                TemporaryFeatureCollection.Add(DeviceTags.SILFeature);
            }
            if (Context.Device.IsFeatureEnabled(CapabilityKeys.IsTBRTemporarlyLicensed)
                && !Context.Device.IsFeatureEnabled(CapabilityKeys.IsTBRPermanentlyLicensed))
            {
                TemporaryFeatureCollection.Add(DeviceTags.EnableDisableTBR);
            }
            if (Context.Device.IsFeatureEnabled(CapabilityKeys.IsCustodyTransferTemporarlyLicensed)
                && !Context.Device.IsFeatureEnabled(CapabilityKeys.IsCustodyTransferPermanentlyLicensed))
            {
                TemporaryFeatureCollection.Add(DeviceTags.EnableCustodyTransfer);
            }
            //Permanent FastFillPointAB feature does not have Temporary or Permanent method of implementation. Just as permanent.
            if (Context.Device.IsFeatureEnabled(CapabilityKeys.IsFastFillFeaturePermanentlyLicensed))
            {
                TemporaryFeatureCollection.Add(DeviceTags.IsFastFillFeatureLicensed);
            }
            // When no temporary feature was gathered, nothing is printed here, not even the
            // expiration time stamp.
            if (TemporaryFeatureCollection.Count > 0)
            {
                foreach (var featureKey in TemporaryFeatureCollection)
                {
                    // Tags whose definition is missing or is not an NDDADataItemDefinition are
                    // skipped without notice; the pattern match also yields the typed definition
                    // used for the name and label.
                    if (Context.Device.GetDataItemDefinition(featureKey) is NDDADataItemDefinition tempFeatureKeyNDDADataItemDefinition)
                    {
                        var item = new PrintItem();
                        item.Name = tempFeatureKeyNDDADataItemDefinition.Name;
                        // The label joins the localized section heading and the tag's own
                        // localized label with " > " between them.
                        item.Label = Context.ResourceProvider.GetString("TemporaryFeatures") + " > " + Context.ResourceProvider.GetString(tempFeatureKeyNDDADataItemDefinition.Label);
                        // The feature tag is read as a short: zero prints the localized Disabled
                        // text, and any other value prints Enabled.
                        item.Value = Context.Device.ReadValue<short>(tempFeatureKeyNDDADataItemDefinition.Name) == 0 ?
                            Context.ResourceProvider.GetString("Disabled") : Context.ResourceProvider.GetString("Enabled");
                        ListPrintItem.Add(item);
                    }
                }

                // The expiration stamp is printed once, after all temporary features, as the raw
                // string read from the device.
                if (Context.Device.GetDataItemDefinition(DeviceTags.ExpirationTimeStamp) is NDDADataItemDefinition expirationTimeStampNDDADataItemDefinition)
                {
                    var expireTimeStamp = new PrintItem();
                    expireTimeStamp.Name = expirationTimeStampNDDADataItemDefinition.Name;
                    expireTimeStamp.Label = Context.ResourceProvider.GetString(expirationTimeStampNDDADataItemDefinition.Label);
                    expireTimeStamp.Value = Context.Device.ReadValue<string>(expirationTimeStampNDDADataItemDefinition.Name);
                    ListPrintItem.Add(expireTimeStamp);
                }
            }
        }

        /// <summary>
        /// Gathers features with a permanent licence, plus meter verification when only the basic
        /// variant is present. It then prints them the same way as the temporary list, followed by
        /// the licence days count.
        /// </summary>
        private void ShowPermanentFeatureList()
        {
            if (Context.Device.IsFeatureEnabled(CapabilityKeys.IsAPIPermanentlyLicensed))
            {
                PermanentFeatureCollection.Add(DeviceTags.EnableAPI2540);
            }
            if (Context.Device.IsFeatureEnabled(CapabilityKeys.IsDiscreteBatchPermanentlyLicensed))
            {
                PermanentFeatureCollection.Add(DeviceTags.EnableDiscreteBatcher);
            }
            if (Context.Device.IsFeatureEnabled(CapabilityKeys.IsCMPermanentlyLicensed))
            {
                PermanentFeatureCollection.Add(DeviceTags.EnableEnhancedDensity);
            }
            if (Context.Device.IsFeatureEnabled(CapabilityKeys.IsFuelEfficiencyPermanentlyLicensed))
            {
                PermanentFeatureCollection.Add(DeviceTags.EnableFuelEfficiency);
            }
            if (Context.Device.IsFeatureEnabled(CapabilityKeys.IsHistorianDownloadPermanentlyLicensed))
            {
                PermanentFeatureCollection.Add(DeviceTags.HistorianDownloadFeature);
            }
            // A permanent meter verification licence takes priority and clears the basic flag, so
            // the normal label is used.
            if (Context.Device.IsFeatureEnabled(CapabilityKeys.IsMeterVerificationPermanentlyLicensed))
            {
                IsBasicMeterVerification = false;
                PermanentFeatureCollection.Add(DeviceTags.EnableMeterVerification);
            }
            else if (Context.Device.IsFeatureEnabled(CapabilityKeys.IsBasicMeterVerification) && !Context.Device.IsFeatureEnabled(CapabilityKeys.IsMeterVerificationTemporarlyLicensed))
            {
                // Basic meter verification counts here only when no temporary meter verification
                // licence exists; the same tag is added but marked for the alternate label.
                IsBasicMeterVerification = true;
                PermanentFeatureCollection.Add(DeviceTags.EnableMeterVerification);
            }
            if (Context.Device.IsFeatureEnabled(CapabilityKeys.IsSILPermanentlyLicensed))
            {
                PermanentFeatureCollection.Add(DeviceTags.SILFeature);
            }
            if (Context.Device.IsFeatureEnabled(CapabilityKeys.IsTBRPermanentlyLicensed))
            {
                PermanentFeatureCollection.Add(DeviceTags.EnableDisableTBR);
            }
            if (Context.Device.IsFeatureEnabled(CapabilityKeys.IsCustodyTransferPermanentlyLicensed))
            {
                PermanentFeatureCollection.Add(DeviceTags.EnableCustodyTransfer);
            }
            //Permanent FastFillPointAB feature does not have Temporary or Permanent method of implementation. Just as permanent.
            if (Context.Device.IsFeatureEnabled(CapabilityKeys.IsFastFillFeaturePermanentlyLicensed))
            {
                PermanentFeatureCollection.Add(DeviceTags.IsFastFillFeatureLicensed);
            }

            // As in the temporary list, an empty collection prints nothing, not even the licence
            // days.
            if (PermanentFeatureCollection.Count > 0)
            {
                foreach (var featureKey in PermanentFeatureCollection)
                {
                    if (Context.Device.GetDataItemDefinition(featureKey) is NDDADataItemDefinition tempFeatureKeyNDDADataItemDefinition)
                    {
                        var item = new PrintItem();
                        item.Name = tempFeatureKeyNDDADataItemDefinition.Name;
                        item.Label = Context.ResourceProvider.GetString("PermanentFeatures") + " > " + Context.ResourceProvider.GetString(tempFeatureKeyNDDADataItemDefinition.Label);
                        // Only the meter verification entry in the basic case swaps to the
                        // definition's AlternateLabel, overwriting the label just set.
                        if (tempFeatureKeyNDDADataItemDefinition.Name == DeviceTags.EnableMeterVerification && IsBasicMeterVerification)
                        {
                            item.Label = Context.ResourceProvider.GetString("PermanentFeatures") + " > " + Context.ResourceProvider.GetString(tempFeatureKeyNDDADataItemDefinition.AlternateLabel);
                        }
                        item.Value = Context.Device.ReadValue<short>(tempFeatureKeyNDDADataItemDefinition.Name) == 0 ?
                            Context.ResourceProvider.GetString("Disabled") : Context.ResourceProvider.GetString("Enabled");
                        ListPrintItem.Add(item);
                    }
                }

                if (Context.Device.GetDataItemDefinition(DeviceTags.PermanentLicenseDays) is NDDADataItemDefinition PermanentLicenseDaysNDDADataItemDefinition)
                {
                    var value = Context.Device.ReadValue<uint>(PermanentLicenseDaysNDDADataItemDefinition.Name);
                    // A reading of 65535 is treated as no valid day count and suppresses the line;
                    // any other value, including 0, is printed as its decimal text.
                    if (value != 65535)//Print only if Valid
                    {
                        var tempLicenseLevel = new PrintItem();
                        tempLicenseLevel.Name = PermanentLicenseDaysNDDADataItemDefinition.Name;
                        tempLicenseLevel.Label = Context.ResourceProvider.GetString(PermanentLicenseDaysNDDADataItemDefinition.Label);
                        tempLicenseLevel.Value = value.ToString();
                        ListPrintItem.Add(tempLicenseLevel);
                    }
                }
            }
        }
    }
}
