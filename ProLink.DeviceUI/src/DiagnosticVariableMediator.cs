/*
 * Controls the diagnostic screen for one device: it sets which algorithm status fields are visible
 * and reads the transmitter software revision as a number. After a subscription, AfterSubscribe
 * runs the base handling and then, for a fixed list of device types, shows or hides the TMR, TBR
 * and PVR fields from the device's feature flags. GetCPRevision picks a revision item and a
 * formatter from the HART flag and the device type code, reads the item, and converts the
 * formatted text to a double. The class holds no state of its own, so both methods read the device
 * afresh on every call.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Widget Mediator handling the events for diagnostic screen
    /// </summary>
    internal class DiagnosticVariableMediator : WidgetMediatorBase
    {
        #region Constructor
        /// <summary>
        /// All arguments pass straight to WidgetMediatorBase, which supplies Device and
        /// ShoworHideitem used below.
        /// </summary>
        public DiagnosticVariableMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion

        #region Widget Mediator Overrides
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {

            // The base handling runs first, so the visibility set below is applied after it within
            // this call.
            base.AfterSubscribe(sender, eventArgs);
            // TMR, TBR and PVR fields are toggled only for these device types; on other types they
            // keep whatever visibility they already had.
            if ((this.Device.Identity.DeviceTypeCode == DeviceUniqueType.Enhanced1600
                || this.Device.Identity.DeviceTypeCode == DeviceUniqueType.Enhanced1600_SER ||
                this.Device.Identity.DeviceTypeCode == DeviceUniqueType.CoriolisBaseSeriesBasic ||
                this.Device.Identity.DeviceTypeCode == DeviceUniqueType.Model7821 ||
                this.Device.Identity.DeviceTypeCode == DeviceUniqueType.BaseGALRAVIO ||
                this.Device.Identity.DeviceTypeCode == DeviceUniqueType.Analog1000 ||
                this.Device.Identity.DeviceTypeCode == DeviceUniqueType.Enhanced5700 ||
                this.Device.Identity.DeviceTypeCode == DeviceUniqueType.Enhanced1500_SEC ||
                this.Device.Identity.DeviceTypeCode == DeviceUniqueType.CoriolisEnhanced2500))
            {
                // Any one of these features is enough to show both TMR fields.
                if ((this.Device.IsFeatureEnabled("IsTMRETO18922") || this.Device.IsFeatureEnabled("IsTMREnabled") || this.Device.IsFeatureEnabled("IsTMRCoilEnabled")
                    || this.Device.IsFeatureEnabled("Is22706TMRAndSMV")))

                {
                    ShoworHideitem("TMRAlgorithmActive", true);
                    ShoworHideitem("TotalTimeMist", true);
                }
                else
                {
                    // Each field is hidden explicitly in the else branch, so a field shown on an
                    // earlier subscription goes away once its features are off.
                    ShoworHideitem("TMRAlgorithmActive", false);
                    ShoworHideitem("TotalTimeMist", false);
                }

                // TBR depends only on these two flags; the combined Is22706TMRAndSMV flag has no
                // effect on it.
                if (this.Device.IsFeatureEnabled("IsTBRETOEnabled") || this.Device.IsFeatureEnabled("IsTBRCoilEnabled"))
                {
                    ShoworHideitem("TBRAlgorithmActive", true);
                }
                else
                {
                    ShoworHideitem("TBRAlgorithmActive", false);
                }

                // Is22706TMRAndSMV turns on both the TMR fields and the PVR status.
                if ((this.Device.IsFeatureEnabled("IsPVRETO22166") || this.Device.IsFeatureEnabled("IsPVREnabled") || this.Device.IsFeatureEnabled("IsPVRCoilEnabled")
                    || this.Device.IsFeatureEnabled("Is22706TMRAndSMV")))

                {
                    ShoworHideitem("PVR_StatusString", true);
                }
                else
                {
                    ShoworHideitem("PVR_StatusString", false);
                }
            }

        }

        /// <summary>
        /// Returns the software revision as a double, or 0 for frequency-input-only and 97XX
        /// devices or when the read fails.
        /// </summary>
        public double GetCPRevision()
        {
            // Every path that skips a read or gets a bad status returns this starting 0.
            double CPRevision = 0;
            string modelRead = string.Empty;
            // A 0 from here can also mean the revision was never read.
            if (this.Device.IsFeatureEnabled("FrequencyInputOnly") || this.Device.IsFeatureEnabled("Is97XX")) { return CPRevision; }
            // Every path that reaches a Format call assigns fmt first: the HART branch, the 5700
            // branch, the listed types and the final fallback.
            IValueFormatter fmt = null;
            // HART is checked before the type code, so a HART device always reads the two-decimal
            // Model700 revision, whatever its type.
            if (this.Device.IsFeatureEnabled("IsHart"))
            {
                modelRead = "Model700SoftwareRevision";
                fmt = this.Device.GetFormatter("TwoDecimalSoftwareVersionFormatter");
            }
            else
            {
                if (this.Device.Identity.DeviceTypeCode == DeviceUniqueType.Enhanced5700)
                {
                    modelRead = "TransmitterSoftwareRevision";
                    fmt = this.Device.GetFormatter("TwoDecimalVersionFormatter");
                    // A 5700 first reads the two-decimal revision; at 3.100 or above it reads the
                    // three-decimal version number in its place.
                    var outB = new ItemValueResult();
                    DiagnosticInfo diagInfo;
                    var item = new Item(modelRead);
                    // The value is taken only when the status is good and a result object came
                    // back; otherwise CPRevision stays 0 and fails the 3.100 test below.
                    if (StatusCode.IsGood(this.Device.Read(new OperationContext(), item, out outB, out diagInfo)) && outB != null)
                        CPRevision = Convert.ToDouble(fmt.Format(outB.Value, String.Empty).Trim('x'));
                    // For example, formatted text "3.10" gives 3.1, which passes the test and
                    // starts the second read, while "3.09" gives 3.09 and keeps the two-decimal
                    // value.
                    if (CPRevision >= Convert.ToDouble(3.100))
                    {
                        modelRead = "TransmitterSoftwareVersionNumber";
                        fmt = this.Device.GetFormatter("ThreeDecimalVersionFormatter");
                        var outB1 = new ItemValueResult();
                        DiagnosticInfo diagInfo1;
                        var item1 = new Item(modelRead);
                        // If this second read fails, CPRevision keeps the two-decimal value from
                        // the first read instead of falling back to 0.
                        if (StatusCode.IsGood(this.Device.Read(new OperationContext(), item1, out outB1, out diagInfo1)) && outB1 != null)
                            CPRevision = Convert.ToDouble(fmt.Format(outB1.Value, String.Empty).Trim('x'));

                    }
                    // The 5700 branch returns here, so it never reaches the common read below.
                    return CPRevision;
                }
                else if (this.Device.Identity.DeviceTypeCode == DeviceUniqueType.Analog1000
                    || this.Device.Identity.DeviceTypeCode == DeviceUniqueType.Analog3700
                    || this.Device.Identity.DeviceTypeCode == DeviceUniqueType.MultiVariable3700
                    || this.Device.Identity.DeviceTypeCode == DeviceUniqueType.MultiFrequency3700
                    || this.Device.Identity.DeviceTypeCode == DeviceUniqueType.PressureDensityTemperature
                    || this.Device.Identity.DeviceTypeCode == DeviceUniqueType.CoriolisEnhancedSeriesBasic
                    || this.Device.Identity.DeviceTypeCode == DeviceUniqueType.CoriolisRHEnhancedSeriesBasic
                    || this.Device.Identity.DeviceTypeCode == DeviceUniqueType.Enhanced1500
                    || this.Device.Identity.DeviceTypeCode == DeviceUniqueType.Model9F
                    || this.Device.Identity.DeviceTypeCode == DeviceUniqueType.Analog1700
                    || this.Device.Identity.DeviceTypeCode == DeviceUniqueType.Enhanced1700
                    || this.Device.Identity.DeviceTypeCode == DeviceUniqueType.Analog2000
                    || this.Device.Identity.DeviceTypeCode == DeviceUniqueType.Enhanced1500_RHCT)
                {
                    // The types in this list read the three-decimal version number in place of the
                    // two-decimal Model700 revision.
                    modelRead = "TransmitterSoftwareVersionNumber";
                    fmt = this.Device.GetFormatter("ThreeDecimalVersionFormatter");
                }
                else
                {
                    // Any non-HART type not named above uses the same item and formatter as HART
                    // devices.
                    modelRead = "Model700SoftwareRevision";
                    fmt = this.Device.GetFormatter("TwoDecimalSoftwareVersionFormatter");
                }
            }
            // This shared read serves the HART path, the listed types and the fallback; the 5700
            // branch has already returned by this point.
            ItemValueResult outA = new ItemValueResult();
            DiagnosticInfo diagnosticInfo;
            var itemSoftRev = new Item(modelRead);

            // Here, as in the 5700 branch, a bad read status leaves the revision at 0.
            if (StatusCode.IsGood(this.Device.Read(new OperationContext(), itemSoftRev, out outA, out diagnosticInfo)))
            {
                if (outA != null)
                    CPRevision = Convert.ToDouble(fmt.Format(outA.Value, String.Empty).Trim('x'));
            }
            return CPRevision;

        }

        #endregion

    }
}
