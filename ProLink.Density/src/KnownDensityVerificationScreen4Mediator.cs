/*
 * Controls the results page of the known density verification wizard. It reacts to the
 * DEN_HealthCheckResult item by publishing AbortState or StartState, setting the buttons of the
 * KnownDensityWizard widget and hiding or showing four out-of-range indicators. Before each read
 * it enables the previous-report preview button only when stored KDV data exists for the device's
 * model, HART device ID, sensor serial number and final assembly number. The Device.IsKDVStarted
 * flag is shared with other code: Initialize clears it, and BeforeReadItems uses it to decide
 * whether the indicators are visible. A change of TemperatureUnitCode appends the unit label to
 * three temperature text controls.
 */
using System;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using NLog;
using System.Data;
using System.Linq;
using System.Windows;
using System.Reflection;
namespace ProLink.Density
{
    class KnownDensityVerificationScreen4Mediator : WidgetMediatorBase
    {
        /// <summary>
        /// Receives errors from Initialize, AfterReadItems and DeviceValueChanged, which all catch
        /// exceptions and only log them.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Public constructor for use with for UnityContainer
        /// </summary>
        /// <param name="name">Name of the mediator</param>
        /// <param name="dataConfiguration">DeviceDataConfiguration of the mediator</param>
        /// <param name="widgetDefinition">The definition object for the Device Widget this mediator will be associated with.</param>
        public KnownDensityVerificationScreen4Mediator(string name,IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void BeforeReadItems(ProLink.Core.ItemCollection itemsToReadCollection)
        {
            KDVDataContext datacontext = new KDVDataContext();
            IProLinkControl control = _DeviceWidget.GetControl("PreviewPreviousReport");
            if (control != null)
            {
                KDVPreviousReportDataTable previewrpt = control as KDVPreviousReportDataTable;
                string FAN = Device.ReadValue<string>("FinalAssemblyNumber");
                string DeviceID = Device.ReadValue<string>("700HartDevID_700");
                string SensorSerialNumber = Device.ReadValue<string>("SensorSerialNumber");

                // The preview button is enabled only when a stored report exists for this exact
                // device, so there is something to show.
                if (datacontext.ISKDVDataExist(Device.Identity.DeviceModel,DeviceID, SensorSerialNumber, FAN))
                    {
                    previewrpt.EnableorDisableButton(true);
                }
                else
                {
                    previewrpt.EnableorDisableButton(false);
                }
            }
            // These four indicator control names are the same set that UpdateKDVButtonState hides
            // while a measurement is running.
            string[] items = new string[]{  "CorrectedTimePeriodSignalOutofRange",
                                            "2_TemperatureStabilityAverageOutofRange",
                                            "4_CaseTempStabilityAverageOutofRange",
                                            "3_DriveGainStabilityAverageOutofRange"
            };
            // When no verification has been started in this session, the indicators are hidden so
            // no out-of-range result from an earlier state is shown. Once IsKDVStarted is true,
            // they are shown. Names that have no control, or that resolve to a control of another
            // type, are skipped.
            if (!Device.IsKDVStarted)
            {
                {
                    foreach (var item in items)
                    {
                        ProlinkImageHyperlinkData indicator = _DeviceWidget.GetControl(item) as ProlinkImageHyperlinkData;
                        if (indicator != null)
                        {
                            indicator.Visible = false;
                        }

                    }
                }
            }
            else
            {
                foreach (var item in items)
                {
                    ProlinkImageHyperlinkData indicator = _DeviceWidget.GetControl(item) as ProlinkImageHyperlinkData;
                    if (indicator != null)
                    {
                        indicator.Visible = true;
                    }
                }


            }
        }

        public override void Initialize()
        {
            try
            {
                base.Initialize();
                // Resets the shared started flag so that every fresh initialization of this page
                // begins with hidden indicators. If base.Initialize throws, this line is skipped
                // and the exception is only logged.
                Device.IsKDVStarted = false;
            }
            catch (Exception ex)
            {
                this.log.Error("Failed to Initialize() in KnownDensityVerificationScreen4Mediator", ex);
            }
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            try
            {
                DataItem item = _DeviceWidget.GetItem("DEN_HealthCheckResult");
                if (item != null && item.Value != null)
                {
                    // The raw value is converted to Int16 before it is compared with the enum
                    // values. A value outside the Int16 range throws, and the exception is caught
                    // and logged below.
                    if (Convert.ToInt16(item.Value) == (int)HealthCheckResultValues.Failed
                            || Convert.ToInt16(item.Value) == (int)HealthCheckResultValues.Aborted)
                    {
                        _DeviceWidget.PublishState("AbortState");
                        var wizardWidget = Device.Context.GetWidget("KnownDensityWizard");
                        if (wizardWidget != null)
                        {
                            var widget = wizardWidget.Widget as WizardWidget;
                            // Unlike ApplyWizardButtonState, this call does not check whether this
                            // page is the wizard's active widget.
                            if (widget != null) widget.SetButtonState(true, false, true);
                        }
                    }
                }
                KDVDataContext datacontext = new KDVDataContext();
                string FAN = Device.ReadValue<string>("FinalAssemblyNumber");
                string DeviceID = Device.ReadValue<string>("700HartDevID_700");
                string SensorSerialNumber = Device.ReadValue<string>("SensorSerialNumber");
                // This check runs after the result check, so when no stored data exists, the
                // button state (true, false, false) set here replaces the state set above for a
                // failed or aborted result.
                if (!datacontext.ISKDVDataExist(Device.Identity.DeviceModel, DeviceID, SensorSerialNumber, FAN))
                {
                    var wizardWidget = Device.Context.GetWidget("KnownDensityWizard");
                    if (wizardWidget != null)
                    {
                        var widget = wizardWidget.Widget as WizardWidget;
                        if (widget != null) widget.SetButtonState(true, false, false);
                    }
                }

            }
            catch (Exception ex)
            {
                this.log.Error("Failed in Mediator KnownDensityVerificationScreen4Mediator - AfterReadItems()", ex);
            }
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            try
            {
                // Each change of the health-check result first updates the page and wizard state,
                // then disables the finish button when no stored KDV data exists for the device.
                if (eventArgs.Item.Name == "DEN_HealthCheckResult")
                {
                    if ((eventArgs.Item).Value != null)
                    {
                        UpdateKDVButtonState(Convert.ToInt16(eventArgs.Item.Value));
                        KDVDataContext datacontext = new KDVDataContext();
                        string FAN = Device.ReadValue<string>("FinalAssemblyNumber");
                        string DeviceID = Device.ReadValue<string>("700HartDevID_700");
                        string SensorSerialNumber = Device.ReadValue<string>("SensorSerialNumber");
                        if (!datacontext.ISKDVDataExist(Device.Identity.DeviceModel, DeviceID, SensorSerialNumber, FAN))
                        {
                            var wizardWidget = Device.Context.GetWidget("KnownDensityWizard");
                            if (wizardWidget != null)
                            {
                                var widget = wizardWidget.Widget as WizardWidget;
                                if (widget != null)
                                    widget.SetFinishButtonState(false);
                            }
                        }
                    }
                }
                // A change of the temperature unit relabels all three temperature displays so that
                // their unit suffix matches the new unit code.
                if (eventArgs.Item.Name == "TemperatureUnitCode" && (eventArgs.Item).Value != null)
                {


                    SetLabelTextfortemperature("Temperature", eventArgs);
                    SetLabelTextfortemperature("CaseTemperature", eventArgs);
                    SetLabelTextfortemperature("TemperatureDifference", eventArgs);
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed on DevicevalueChanged() " + MethodBase.GetCurrentMethod().ReflectedType.Name, ex);
            }
        }

        /// <summary>
        /// Builds the label as "&lt;localized label&gt; (&lt;localized unit&gt;)". The unit item is
        /// looked up in TemperatureUnitCodeEnumeration by the changed value. For example, if the
        /// label resolves to "Temperature" and the unit item's label resolves to "degC", the text
        /// becomes "Temperature (degC)". The label is skipped when the control is missing or not a
        /// static text block, or when the enumeration is not defined.
        /// </summary>
        private void SetLabelTextfortemperature(string name, DataItemEventArgs eventArgs)
        {
            IProLinkControl control = _DeviceWidget.GetControl(name);
            if (control != null)
            {
                ProLinkStaticTextBlock datatable = control as ProLinkStaticTextBlock;
                if (datatable != null)
                {
                    EnumerationDefinition enums = Device.NDDADeviceConfiguration.GetEnumeration("TemperatureUnitCodeEnumeration");
                    if (enums != null)
                    {
                        EnumItemDefinition enumItem = enums.GetItemMatchingValue(eventArgs.Item.Value);
                        datatable.SetLabelText(_DeviceWidget.ResourceProvider.GetString(datatable.Definition.Label) + " (" +  _DeviceWidget.ResourceProvider.GetString(enumItem.Label) + ")");

                    }

                }

            }
        }

        /// <summary>
        /// The value is mapped to wizard behavior. NotRun and Passed only publish AbortState.
        /// Failed and Aborted also set the wizard buttons to (true, false, true). Running publishes
        /// StartState, sets all three buttons to false and hides the indicators. Any other value
        /// changes nothing.
        /// </summary>
        private void UpdateKDVButtonState(int value)
        {
            switch (value)
            {
                case (int)HealthCheckResultValues.NotRun:
                case (int)HealthCheckResultValues.Passed:
                    _DeviceWidget.PublishState("AbortState");
                    break;
                case (int)HealthCheckResultValues.Failed:
                case (int)HealthCheckResultValues.Aborted:
                    _DeviceWidget.PublishState("AbortState");
                    ApplyWizardButtonState(false);
                    break;
                case (int)HealthCheckResultValues.Running:
                    _DeviceWidget.PublishState("StartState");
                    ApplyWizardButtonState(true);
                    //Hiding Parameter Indicator during measurement
                    string[] Kdvindicators = new string[]
            {  "CorrectedTimePeriodSignalOutofRange",
                "2_TemperatureStabilityAverageOutofRange",
                "4_CaseTempStabilityAverageOutofRange",
                "3_DriveGainStabilityAverageOutofRange"
            };

                    // Hidden while the measurement runs, so indicators from a previous run are not
                    // shown next to live values. BeforeReadItems shows them again when
                    // IsKDVStarted is true.
                    foreach (var kdvIndicator in Kdvindicators)
                    {
                        ProlinkImageHyperlinkData indicator = _DeviceWidget.GetControl(kdvIndicator) as ProlinkImageHyperlinkData;
                        if (indicator != null)
                        {
                            indicator.Visible = false;
                        }
                    }
                    break;
            }
        }

        private void ApplyWizardButtonState(bool inProgress)
        {
            var wizardWidget = Device.Context.GetWidget("KnownDensityWizard");
            if (wizardWidget != null)
            {
                var widget = wizardWidget.Widget as WizardWidget; //have to cast from Widget to WizardWidget in order to call SetButtonState
                // Button states are changed only when this page is the wizard's current page, so a
                // result change does not alter the buttons of another step.
                if (widget != null && widget.GetActiveWidegt() == _DeviceWidget.Definition.Name)
                {
                    if (inProgress)
                    {
                        widget.SetButtonState(false, false, false);
                    }
                    else
                    {
                        widget.SetButtonState(true, false, true);
                    }
                }
            }
        }

    }
}
