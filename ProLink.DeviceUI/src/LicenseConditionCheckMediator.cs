/*
 * Shows or hides license-dependent feature items, groups and the FeatureNote control on a device
 * widget, based on the device type code and on whether the license service's options include
 * FeatureKey. BeforeReadItems and AfterReadItems apply nearly the same per-type rules around each
 * read, so visibility is set before values load and set again afterwards. Device type 40 toggles
 * only EnablePulseOutput, while other types fall through to HideShowFeatureControls.
 * BeforeReadItems gives type 70 its own item list, but AfterReadItems sends type 70 through
 * HideShowFeatureControls. DeviceValueChanged re-runs the feature controls when FeatureKeyCode
 * changes on type 65, and on every change runs the meter-verification check that writes True or
 * False into the meter verification items.
 */
using System;
using System.Linq;
using NLog;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public class LicenseConditionCheckMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Receives the error raised inside HideShowFeatureControls, which would otherwise be
        /// swallowed without a trace.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();


        public LicenseConditionCheckMediator(string name, IDeviceWidget dataConfiguration, Core.WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition) { }

     

        /// <summary>
        /// Runs after the base handler has processed the read results. Unlike BeforeReadItems,
        /// there is no separate branch for type 70 here, so that type gets the
        /// HideShowFeatureControls lists after a read.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            if (Device.Identity.DeviceTypeCode == 40)
            {
                if(_DeviceWidget.Context.LicenseService.Options.Contains(Core.LicenseOptions.FeatureKey))
                {
                    _DeviceWidget.ShowItem("EnablePulseOutput");
                }
                else
                {
                    _DeviceWidget.HideItem("EnablePulseOutput");
                }

            }
            //JIRA PLII-15261
            else
            {
                HideShowFeatureControls();
            }

            // The FeatureKeys group and the FeatureNote control follow the FeatureKey license
            // option for every device type except 70 and 61, which leave both as they were.
            if (Device.Identity.DeviceTypeCode != 70 && Device.Identity.DeviceTypeCode != 61)
            {
                var featureNote = _DeviceWidget.GetControl("FeatureNote");
                   
                if (_DeviceWidget.Context.LicenseService.Options.Contains(Core.LicenseOptions.FeatureKey))
                {
                    _DeviceWidget.ShowGroup("FeatureKeys");
                    _DeviceWidget.ShowControl(featureNote);
                }
                else
                {
                    _DeviceWidget.HideGroup("FeatureKeys");
                    _DeviceWidget.HideControl(featureNote);
                }
            }

        }

        /// <summary>
        /// Sets visibility before items are read; AfterReadItems applies its own rules again once
        /// the values arrive, and its final FeatureKeys block repeats this one.
        /// </summary>
        public override void BeforeReadItems(Core.ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);

            //JIRA PLII-15995
            if (Device.Identity.DeviceTypeCode == 40)
            {
                // For type 70 the same FeatureKey test decides a different item set: the six
                // Enable and feature items are shown together or hidden together.
                if (_DeviceWidget.Context.LicenseService.Options.Contains(Core.LicenseOptions.FeatureKey))
                {
                    _DeviceWidget.ShowItem("EnablePulseOutput");
                }
                else
                {
                    _DeviceWidget.HideItem("EnablePulseOutput");
                }

            }
            else if (Device.Identity.DeviceTypeCode == 70)
            {
                //JIRA - PLII-14983
                if (_DeviceWidget.Context.LicenseService.Options.Contains(Core.LicenseOptions.FeatureKey))
                {
                    //JIRA PLII-15261
                    _DeviceWidget.ShowOrHideItems(true, "EnableDiscreteBatcher", "EnableFuelEfficiency", "HistorianDownloadFeature",
                        "EnableMeterVerification", "SILFeature", "EnableCustodyTransfer");
                }
                else
                {
                    //JIRA PLII-15261
                    _DeviceWidget.ShowOrHideItems(false, "EnableDiscreteBatcher", "EnableFuelEfficiency", "HistorianDownloadFeature",
                        "EnableMeterVerification", "SILFeature", "EnableCustodyTransfer");
                }
            }
            //JIRA PLII-15261
            else
            {
                // Every type other than 40 and 70 reaches this point, including 65 and 50.
                HideShowFeatureControls();
            }

            //JIRA - PLII-16482
            if (Device.Identity.DeviceTypeCode != 70 && Device.Identity.DeviceTypeCode != 61)
            {
                var featureNote = _DeviceWidget.GetControl("FeatureNote");

                if (_DeviceWidget.Context.LicenseService.Options.Contains(Core.LicenseOptions.FeatureKey))
                {
                    _DeviceWidget.ShowGroup("FeatureKeys");
                    _DeviceWidget.ShowControl(featureNote);
                }
                else
                {
                    _DeviceWidget.HideGroup("FeatureKeys");
                    _DeviceWidget.HideControl(featureNote);

                }
            }
        }

        /// <summary>
        /// Only a FeatureKeyCode change on type 65 re-runs HideShowFeatureControls. The
        /// meter-verification check runs on every value change but acts only for type 50 below
        /// software revision 44.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            //JIRA PLII-15261
            if (Device.Identity.DeviceTypeCode == 65 && eventArgs.Item.Name == "FeatureKeyCode")
            {
                HideShowFeatureControls();
            }

            //JIRA - PLII-16497
            EnableDisableSmvInTransmitterOptionForEcp();
        }

        /// <summary>
        /// JIRA - PLII-16497
        /// </summary>
        private void MeterFeatureEnabled(bool isEnabled)
        {

            // The plain item and the _ECP item are handled independently, and either one is
            // skipped when the widget lacks it. Enabling makes the item visible and writes "True";
            // disabling writes "False" and leaves visibility as it was.
            var meterEnabledItem = _DeviceWidget.GetItem("MeterVerificationFeature");
            if (meterEnabledItem != null)
            {
                if (isEnabled)
                {
                    _DeviceWidget.ShowItem("MeterVerificationFeature");
                    meterEnabledItem.SetValue("True");
                }
                else
                {
                    meterEnabledItem.SetValue("False");
                }
            }

            var meterEnabledItemEcp = _DeviceWidget.GetItem("MeterVerification_ECP");

            if (meterEnabledItemEcp != null)
            {
                if (isEnabled)
                {
                    meterEnabledItemEcp.Visible = true;
                    meterEnabledItemEcp.SetValue("True");
                }
                else
                {
                    meterEnabledItemEcp.SetValue("False");
                }
            }
        }

        /// <summary>
        /// Acts only on type 50 with a software revision below 44. It reads CEQNumber and sets the
        /// meter flag when that CEQ value's own feature flags are enabled. Unlisted CEQ values, or
        /// listed ones whose flags are off, leave the flag false, so "False" is written. Example:
        /// CEQNumber 22701 with Is22701PVRAndSMV enabled calls MeterFeatureEnabled(true).
        /// </summary>
        private void EnableDisableSmvInTransmitterOptionForEcp()
        {

            if ((Device.Identity.DeviceTypeCode == 50 && Device.Identity.SoftwareRevision < 44))
            {
                bool _IsMeter = false;
                switch (_DeviceWidget.Device.ReadValue<int>("CEQNumber"))
                {
                    case 16483:
                        if (Device.IsFeatureEnabled("Is16483TBRAndSMV") || Device.IsFeatureEnabled("Is16483SMV"))//JIRA PLII-16541
                            _IsMeter = true;

                        break;
                    case 22701:
                        if (Device.IsFeatureEnabled("Is22701PVRAndSMV")) //JIRA PLII-16541
                            _IsMeter = true;
                        break;
                    case 22706:
                        if (Device.IsFeatureEnabled("Is22706TMRAndSMV")) //JIRA PLII-16541
                            _IsMeter = true;

                        break;
                    case 25699:
                        if (Device.IsFeatureEnabled("Is25699TBRAndSMV") || Device.IsFeatureEnabled("Is25699NotTBRAndSMV"))
                            _IsMeter = true;
                        break;
                };
                MeterFeatureEnabled(_IsMeter);
            }
        }


        /// <summary>
        /// Toggles item and group sets in opposite directions. With FeatureKey, the twelve feature
        /// items and the nonLicenseConditions groups are shown and the licenseConditions groups are
        /// hidden. Without it, the twelve items are hidden and the two group sets swap.
        /// EnableAPI2540 and EnableEnhancedDensity are hidden in both branches.
        /// </summary>
        private void HideShowFeatureControls()
        {
            // Groups shown only when the FeatureKey option is absent.
            string[] licenseConditions = { "PetroleumMeasurementFeatureEnableAPI2540", "CMEnableEnhancedDensityFeature" };
            // Groups shown only when the FeatureKey option is present.
            string[] nonLicenseConditions = { "PetroleumMeasurementFeaturePetroleumMeasurement", "CMConcentrationMeasurementFeature"};

            // Any exception from the widget or license service is logged and not rethrown, so the
            // method can stop partway through the show and hide calls.
            try
            {
                if (_DeviceWidget.Context.LicenseService.Options.Contains(Core.LicenseOptions.FeatureKey))
                {
                    _DeviceWidget.ShowOrHideItems(false, "EnableAPI2540", "EnableEnhancedDensity");
                    _DeviceWidget.ShowOrHideItems(true, "DiscreteBatchFeature", "MeterVerificationFeature", "PetroleumMeasurementFeature", "ConcentrationMeasurementFeature",
                        "CustodyTransferFeature", "AdvancedDiagnosticBlockFeature", "PIDFunctionBlock", "FrequencyInputOnlyFeature", "NOCFeature", "TMRFeature",
                        "MarineBunkeringFeature", "GasLinearizationFeature");

                    foreach (var featureSet in licenseConditions)
                    {
                        _DeviceWidget.HideGroup(featureSet);
                    }
                    foreach (var featureSet in nonLicenseConditions)
                    {
                        _DeviceWidget.ShowGroup(featureSet);
                    }
                    return;
                }
                else
                {
                    _DeviceWidget.ShowOrHideItems(false, "DiscreteBatchFeature", "MeterVerificationFeature", "PetroleumMeasurementFeature",
                        "ConcentrationMeasurementFeature", "CustodyTransferFeature", "AdvancedDiagnosticBlockFeature", "PIDFunctionBlock", "FrequencyInputOnlyFeature", "NOCFeature", "TMRFeature",
                        "MarineBunkeringFeature", "GasLinearizationFeature");

                    _DeviceWidget.ShowOrHideItems(false, "EnableAPI2540", "EnableEnhancedDensity");


                    foreach (var featureSet in licenseConditions)
                    {
                        _DeviceWidget.ShowGroup(featureSet);
                    }
                    foreach (var featureSet in nonLicenseConditions)
                    {
                        _DeviceWidget.HideGroup(featureSet);
                    }
                }


            }
            catch (Exception ex)
            {
                log.Error("Couldn't get control in LicenseConditionCheckMediator class", ex);
            }


        }
    }
}
