/*
 * Runs a wizard page for flow simulation. Each read rebuilds the page in one of two layouts: a
 * fixed-flow layout with one desired-rate entry, or a ramped layout with minimum, maximum and
 * ramp-time entries. It then fills in the unit labels, prompts and default values. BeforeReadItems
 * sets the wizard buttons, and AfterReadItems reads the user's selections from sibling
 * configuration widgets, preferring the standard widget over the Task7 one. UserValueChanged
 * refreshes the maximum-rate prompt when the minimum changes, and OnNext sets the next screen's
 * header. The two DataItem fields are shared: AfterReadItems fetches PVDigitalUnit before calling
 * UpdateUnit, because UpdateUnit may write into it and also sets PrimaryVariableUnit.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.DeviceUI;
using ProLink.Core.UI;
using System;

namespace Pelvato.Device
{
    /// <summary>
    /// Mediator for the flow-rate entry page. Its only state is the two unit items below, which
    /// AfterReadItems and UpdateUnit refresh on every read.
    /// </summary>
    internal class SimulationFlowRateMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Set only by UpdateUnit while the IsSimulation feature is on. Its Text is used as a
        /// resource key for unit labels, so it is null until UpdateUnit has run with that feature
        /// on.
        /// </summary>
        DataItem PrimaryVariableUnit;
        /// <summary>
        /// The PVUnitsCode item, fetched again on each AfterReadItems. Its Value is compared with
        /// "253" and written to simulation_units as an Int16.
        /// </summary>
        DataItem PVDigitalUnit;
        public SimulationFlowRateMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        
        /// <summary>
        /// Starts with the access-restricted note hidden. AfterReadItems shows it when the read of
        /// simUpperLimitPV reports AccessRestricted.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            IProLinkControl accessNote = this._DeviceWidget.GetControl("AcessResctrictedNote");
            if (accessNote != null)
            {
                this._DeviceWidget.HideControl(accessNote);
            }
        }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            // Passing true gives the (true, true, false) button pattern, and only when this page
            // is the wizard's active page.
            this.SetButtonState(true);
        }

        

        /// <summary>
        /// Rebuilds the page after each read. The FixedFlow selection picks the layout, and within
        /// each layout the PercentageUnit selection returns early with percent values. Otherwise
        /// the units come from a special unit, the output unit (under IsSimulation) or the PV unit
        /// code.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            DataItem di = null;
            DataItem fromConfig = null;
            // Clears the hot items that came from the screen before the SetValue calls below fill
            // them again.
            this._DeviceWidget.ClearHotItemsBySource("Screen");
            // di receives PercentageUnit from whichever unit-type widget exists. If both exist,
            // the standard one wins; if neither exists, di stays null.
            var conGuiFixwidget = this.Device.Context.GetWidget("SimulationUnitType_CW");
            var task7ConfigGUIFixwidget = this.Device.Context.GetWidget("Task7SimulationUnitType_CW");
            if (conGuiFixwidget != null)
            {
                di = conGuiFixwidget.GetItem("PercentageUnit");
            }
            else if (task7ConfigGUIFixwidget != null)
            {
                di = task7ConfigGUIFixwidget.GetItem("PercentageUnit");
            }
            // fromConfig comes from the simulation-type widget in the same order: standard first,
            // then Task7.
            var flowControlview = this.Device.Context.GetWidget("SimulationType_CW");
            var task7FlowControlview = this.Device.Context.GetWidget("Task7SimulationType_CW");
            if (flowControlview != null)
            {
                fromConfig = flowControlview.GetItem("FixedFlow");
            }
            else if (task7FlowControlview != null)
            {
                fromConfig = task7FlowControlview.GetItem("FixedFlow");
            }
            object ret;
            
            // Only the returned status is checked here. It decides whether the access-restricted
            // note is shown.
            StatusCode status = base.Device.Read("simUpperLimitPV", out ret);
            IProLinkControl accessNote = this._DeviceWidget.GetControl("AcessResctrictedNote");
            // This method only shows the note and never hides it again.
            if (status.Message == "AccessRestricted")
            {

                this._DeviceWidget.ShowControl(accessNote);
            }
            // A FixedFlow value that converts to true selects the fixed-flow layout. A null item
            // or a false value falls through to the ramped layout.
            if ((fromConfig != null) && Convert.ToBoolean(fromConfig.Value))
            {
                // Fixed flow hides the maximum, minimum, ramp unit and ramp time controls and
                // shows only the desired-rate entry.
                this.HideControl("EnterMaximumFlowRate", true);
                this.HideControl("EnterMinimumFlowRate", true);
                this.HideControl("UnitMaximum", true);
                this.HideControl("RampUnit", true);
                this.HideControl("EnterDesiredFlowRate", false);
                this.HideControl("SimulationFlowmax_Screen", true);
                this.HideControl("EnterMaximumFlowRate", true);
                this.HideControl("EnterRampedTime", true);
                this.HideControl("SimulationRampTime_Screen", true);
                ProLinkStaticTextBlock unitMinimum = this._DeviceWidget.GetControl("UnitMininmun") as ProLinkStaticTextBlock;
                IProLinkControl desiredFlow = this._DeviceWidget.GetControl("EnterDesiredFlowRate");
                DataItem sensorUpperLimit = this._DeviceWidget.GetItem("SensorUpperLimit");
                ProLinkStaticTextBlock desiredFlowLabel = desiredFlow as ProLinkStaticTextBlock;

                // Percentage mode writes a fixed 100.0 and unit code 57. The prompt argument is
                // SensorUpperLimit to five decimals followed by the Percent text; for example,
                // 12.5 becomes "12.50000" plus a space and that text.
                if (Convert.ToBoolean(di.Value))
                {
                    this._DeviceWidget.SetValue("SimulationFlowmin_Screen", 100.0);
                    this._DeviceWidget.SetValue("simulation_units", 57);
                    unitMinimum.SetLabelText(this.Device.ResourceProvider.GetString("Percent"));
                    string message = string.Format(this.Device.ResourceProvider.GetString("EnterDesiredFlowRate"), Convert.ToDouble(sensorUpperLimit.Value).ToString("0.00000") + " " + this.Device.ResourceProvider.GetString("Percent"));
                    desiredFlowLabel.SetLabelText(message);
                    return;
                }

                bool useSpecialUnit = false;
                string special = string.Empty;
                PVDigitalUnit = this._DeviceWidget.GetItem("PVUnitsCode");
                // Without a PVUnitsCode item, the labels and prompt are left as they were.
                if (PVDigitalUnit == null)
                {
                    return;
                }
                // Must follow the PVUnitsCode fetch, because UpdateUnit may write a new value into
                // that item and sets the PrimaryVariableUnit used below.
                UpdateUnit();

                string msg = string.Empty;
                // A special unit is used only when the unit code reads "253" and the device
                // matches. Because && binds tighter than ||, the match is type 0x3f, type 0x73, or
                // type 0x3a with field revision above 2. For example, type 0x3a at revision 2
                // fails, while type 0x73 at revision 1 passes.
                if (Convert.ToString(PVDigitalUnit.Value) == "253")
                {
                    if (this.Device.Identity.DeviceTypeCode == 0x3f || (this.Device.Identity.FieldDeviceRevision > 2 && this.Device.Identity.DeviceTypeCode == 0x3a || this.Device.Identity.DeviceTypeCode == 0x73))
                    {
                        useSpecialUnit = true;
                        special = this.GetSpecialunit();

                    }
                }

                DataItem fixedFlowPV = this._DeviceWidget.GetItem("PrimaryVariableAt20mA");
                // The desired value starts at PrimaryVariableAt20mA, converted to double.
                this._DeviceWidget.SetValue("SimulationFlowmin_Screen", Convert.ToDouble(fixedFlowPV.Value));
                               
                // The special unit string serves as the label text, as the simulation_units value
                // and as the resource key for the prompt's unit suffix.
                if (useSpecialUnit)
                {
                    unitMinimum.SetLabelText(special);
                    this._DeviceWidget.SetValue("simulation_units", special);
                    sensorUpperLimit = this._DeviceWidget.GetItem("simUpperLimitPV");
                    string message = string.Format(this.Device.ResourceProvider.GetString("EnterDesiredFlowRate"), Convert.ToDouble(sensorUpperLimit.Value).ToString("0.00000"))
                        + " " + this.Device.ResourceProvider.GetString(special);
                    msg = message;
                }
                else
                {
                    // Under IsSimulation, the unit text comes from PrimaryMAOutputUnit through
                    // UpdateUnit; otherwise it comes from PVUnitsCode. The numeric prompt uses
                    // simUpperLimitPV in both cases.
                    if (this.Device.IsFeatureEnabled("IsSimulation"))
                    {
                        unitMinimum.SetLabelText(this.Device.ResourceProvider.GetString(PrimaryVariableUnit.Text));
                        sensorUpperLimit = this._DeviceWidget.GetItem("simUpperLimitPV");
                        string message = string.Format(this.Device.ResourceProvider.GetString("EnterDesiredFlowRate"), Convert.ToDouble(sensorUpperLimit.Value).ToString("0.00000"))
                            + " " + this.Device.ResourceProvider.GetString(this.PrimaryVariableUnit.Text);
                        msg = message;
                    }
                    else
                    {
                        unitMinimum.SetLabelText(this.Device.ResourceProvider.GetString(this.PVDigitalUnit.Text));
                        sensorUpperLimit = this._DeviceWidget.GetItem("simUpperLimitPV");
                        string message = string.Format(this.Device.ResourceProvider.GetString("EnterDesiredFlowRate"), Convert.ToDouble(sensorUpperLimit.Value).ToString("0.00000"))
                            + " " + this.Device.ResourceProvider.GetString(this.PVDigitalUnit.Text);
                        msg = message;
                    }

                    // Writes the unit code, which is the enumeration value if UpdateUnit replaced
                    // it. Convert.ToInt16 throws if the value cannot convert or falls outside the
                    // Int16 range.
                    this._DeviceWidget.SetValue("simulation_units", Convert.ToInt16(PVDigitalUnit.Value));

                }
                desiredFlowLabel.SetLabelText(msg);
                return;
                
            }

            // The ramped layout reverses the fixed-flow visibility. The ramp time is reset to 60.0
            // on every read.
            this.HideControl("EnterMaximumFlowRate", false);
            this.HideControl("EnterMinimumFlowRate", false);
            this.HideControl("UnitMaximum", false);
            this.HideControl("RampUnit", false);
            this.HideControl("EnterDesiredFlowRate", true);
            this.HideControl("SimulationFlowmax_Screen", false);
            this.HideControl("EnterMaximumFlowRate", false);
            this.HideControl("EnterRampedTime", false);
            this.HideControl("SimulationRampTime_Screen", false);
            this._DeviceWidget.SetValue("SimulationRampTime_Screen", 60.0);
            DataItem sensorUpperLimit1 = this._DeviceWidget.GetItem("SensorUpperLimit");
            DataItem simFlowMin = this._DeviceWidget.GetItem("SimulationFlowmin");
            ProLinkStaticTextBlock enterMaximumFlowRateLabel = this._DeviceWidget.GetControl("EnterMaximumFlowRate") as ProLinkStaticTextBlock;
            ProLinkStaticTextBlock enterMinimumFlowRateLabel = this._DeviceWidget.GetControl("EnterMinimumFlowRate") as ProLinkStaticTextBlock;
            ProLinkStaticTextBlock unitMinimum1 = this._DeviceWidget.GetControl("UnitMininmun") as ProLinkStaticTextBlock;
            ProLinkStaticTextBlock unitMaximum = this._DeviceWidget.GetControl("UnitMaximum") as ProLinkStaticTextBlock;
            DataItem simUpperLimitPPV = this._DeviceWidget.GetItem("simUpperLimitPV");
            // Percentage mode sets a 0 to 100 range with unit code 57. The maximum prompt takes
            // SimulationFlowmin and SensorUpperLimit as arguments, and the minimum prompt takes
            // SensorUpperLimit.
            if (Convert.ToBoolean(di.Value))
            {
                this._DeviceWidget.SetValue("SimulationFlowmin_Screen", 0.0);
                this._DeviceWidget.SetValue("simulation_units", 57);
                this._DeviceWidget.SetValue("SimulationFlowmax_Screen", 100.0);

                unitMinimum1.SetLabelText(this.Device.ResourceProvider.GetString("Percent"));
                unitMaximum.SetLabelText(this.Device.ResourceProvider.GetString("Percent"));

                string enterMaximumFlowRate = string.Format(this.Device.ResourceProvider.GetString("EnterMaximumFlowRate"), Convert.ToDouble(simFlowMin.Value).ToString("0.00000"), Convert.ToDouble(sensorUpperLimit1.Value).ToString("0.00000"))
                    + " " + this.Device.ResourceProvider.GetString("Percent");
                string enterMinimumFlowRate = string.Format(this.Device.ResourceProvider.GetString("EnterMinimumFlowRate"), Convert.ToDouble(sensorUpperLimit1.Value).ToString("0.00000"))
                     + " " + this.Device.ResourceProvider.GetString("Percent");
                enterMaximumFlowRateLabel.SetLabelText(enterMaximumFlowRate);
                enterMinimumFlowRateLabel.SetLabelText(enterMinimumFlowRate);
                return;
            }
            string special1 = string.Empty;
            PVDigitalUnit = this._DeviceWidget.GetItem("PVUnitsCode");
            DataItem fixedFlowPV2 = this._DeviceWidget.GetItem("PrimaryVariableAt4mA");
            DataItem fixedFlowPV3 = this._DeviceWidget.GetItem("PrimaryVariableAt20mA");
            // If the unit item, either range item or their values are missing, the method returns
            // and leaves the labels as they were.
            if (PVDigitalUnit == null || fixedFlowPV2 == null || fixedFlowPV3 == null || PVDigitalUnit.Value == null || fixedFlowPV2.Value == null || fixedFlowPV3 == null || PVDigitalUnit.Value == null)
            {
                return;
            }
            UpdateUnit();
            // The range bounds are written as five-decimal strings, whereas the fixed layout
            // writes a double. For example, a 4 mA value of 0.5 is written as "0.50000".
            this._DeviceWidget.SetValue("SimulationFlowmin_Screen", Convert.ToDouble(fixedFlowPV2.Value).ToString("0.00000"));
            this._DeviceWidget.SetValue("SimulationFlowmax_Screen", Convert.ToDouble(fixedFlowPV3.Value).ToString("0.00000"));
            string msg1 = string.Empty;
            string msg2 = string.Empty;

            // Same device check as the fixed layout. Here the special unit text is appended to the
            // prompts as it is, not looked up as a resource key.
            if (Convert.ToString(PVDigitalUnit.Value) == "253")
            {
                if (this.Device.Identity.DeviceTypeCode == 0x3f || (this.Device.Identity.FieldDeviceRevision > 2 && this.Device.Identity.DeviceTypeCode == 0x3a || this.Device.Identity.DeviceTypeCode == 0x73))
                {
                    special1 = this.GetSpecialunit();
                    unitMinimum1.SetLabelText(special1);
                    unitMaximum.SetLabelText(special1);
                    this._DeviceWidget.SetValue("simulation_units", special1);
                    string enterMaximumFlowRateUOM = string.Format(this.Device.ResourceProvider.GetString("EnterMaximumFlowRate"), Convert.ToDouble(fixedFlowPV2.Value).ToString("0.00000"), Convert.ToDouble(simUpperLimitPPV.Value).ToString("0.00000"))
                        + " " + special1;
                    string enterMinimumFlowRateUOM = string.Format(this.Device.ResourceProvider.GetString("EnterMinimumFlowRate"), Convert.ToDouble(simUpperLimitPPV.Value).ToString("0.00000"))
                        + " " + special1;
                    enterMaximumFlowRateLabel.SetLabelText(enterMaximumFlowRateUOM);
                    enterMinimumFlowRateLabel.SetLabelText(enterMinimumFlowRateUOM);
                    return;
                }
            }
            // product receives the maximum-rate prompt and uomMax the minimum-rate prompt. Both
            // are applied to the labels at the end.
            string product = string.Empty;
            string uomMax = string.Empty;
            // The maximum prompt takes the 4 mA value and simUpperLimitPV as arguments, and the
            // minimum prompt takes simUpperLimitPV. Only the unit source differs between the two
            // branches.
            if (this.Device.IsFeatureEnabled("IsSimulation"))
            {
                unitMinimum1.SetLabelText(this.Device.ResourceProvider.GetString(PrimaryVariableUnit.Text));
                unitMaximum.SetLabelText(this.Device.ResourceProvider.GetString(PrimaryVariableUnit.Text));
                string enterMaximumFlowRate = string.Format(this.Device.ResourceProvider.GetString("EnterMaximumFlowRate"), Convert.ToDouble(fixedFlowPV2.Value).ToString("0.00000"), Convert.ToDouble(simUpperLimitPPV.Value).ToString("0.00000"))
                    + " " + this.Device.ResourceProvider.GetString(this.PrimaryVariableUnit.Text);
                product = enterMaximumFlowRate;
                string enterMinimumFlowRate = string.Format(this.Device.ResourceProvider.GetString("EnterMinimumFlowRate"), Convert.ToDouble(simUpperLimitPPV.Value).ToString("0.00000"))
                   + " " + this.Device.ResourceProvider.GetString(this.PrimaryVariableUnit.Text);
                uomMax = enterMinimumFlowRate;
            }
            else
            {
                unitMinimum1.SetLabelText(this.Device.ResourceProvider.GetString(this.PVDigitalUnit.Text));
                unitMaximum.SetLabelText(this.Device.ResourceProvider.GetString(this.PVDigitalUnit.Text));
                string enterMaximumFlowRate = string.Format(this.Device.ResourceProvider.GetString("EnterMaximumFlowRate"), Convert.ToDouble(fixedFlowPV2.Value).ToString("0.00000"), Convert.ToDouble(simUpperLimitPPV.Value).ToString("0.00000"))
                    + " " + this.Device.ResourceProvider.GetString(this.PVDigitalUnit.Text);
                product = enterMaximumFlowRate;
                string enterMinimumFlowRate = string.Format(this.Device.ResourceProvider.GetString("EnterMinimumFlowRate"), Convert.ToDouble(simUpperLimitPPV.Value).ToString("0.00000"))
                    + " " + this.Device.ResourceProvider.GetString(this.PVDigitalUnit.Text);
                uomMax = enterMinimumFlowRate;
            }
            // Writes the PVUnitsCode value, which may have been replaced by UpdateUnit, as an
            // Int16 unit code.
            this._DeviceWidget.SetValue("simulation_units", Convert.ToInt16(PVDigitalUnit.Value));
            enterMaximumFlowRateLabel.SetLabelText(product);
            enterMinimumFlowRateLabel.SetLabelText(uomMax);
            
        }

        /// <summary>
        /// Maps PrimaryMAOVariableCode 0, 5 or 12 to one of three special flow-rate unit
        /// definitions and reads that definition's string from the device. Any other code returns
        /// an empty string.
        /// </summary>
        private string GetSpecialunit()
        {
            DataItem specialUnitpv = this._DeviceWidget.GetItem("PrimaryMAOVariableCode");
            string special = string.Empty;
            DataItemDefinition dataItem = null;
            switch (Convert.ToInt16(specialUnitpv.Value))
            {
                case 0:
                    dataItem = this.Device.GetDataItemDefinition("specialFlowRateUnit_VF");
                    special = this.Device.ReadValue<string>(dataItem.Name);
                    break;

                case 5:
                    dataItem = this.Device.GetDataItemDefinition("specialFlowRateUnit_MF");
                    special = this.Device.ReadValue<string>(dataItem.Name);
                    break;

                case 12:
                    dataItem = this.Device.GetDataItemDefinition("specialFlowRateUnit_CVF");
                    special = this.Device.ReadValue<string>(dataItem.Name);
                    break;

            }
            return special;
        }

        /// <summary>
        /// A true hideValue hides the named control and false shows it. The control is looked up by
        /// name on each call.
        /// </summary>
        public void HideControl(string controlName, bool hideValue)
        {
            IProLinkControl eventControl = this._DeviceWidget.GetControl(controlName);
            if (hideValue)
            {
                this._DeviceWidget.HideControl(eventControl);
            }
            else
            {
                this._DeviceWidget.ShowControl(eventControl);
            }
        }

        /// <summary>
        /// Targets the Task3 wizard if it exists, otherwise the Task7 wizard. If neither exists,
        /// nothing happens.
        /// </summary>
        public void SetButtonState(bool value)
        {

            IDeviceWidget operatingModeWidget = this.Device.Context.GetWidget("Task3SimulateFlowWizard");
            IDeviceWidget task7OperatingModeWidget = this.Device.Context.GetWidget("Task7FlowSimulationWizard");
            if (operatingModeWidget != null)
            {
                this.SetWizardButtonState(operatingModeWidget, value);
            }
            else if (task7OperatingModeWidget != null)
            {
                this.SetWizardButtonState(task7OperatingModeWidget, value);
            }
        }

        /// <summary>
        /// Acts only when the wizard's active page is this page's definition name. True applies
        /// (true, true, false) and false applies (true, false, true).
        /// </summary>
        public void SetWizardButtonState(IDeviceWidget operatingModeWidget, bool value)
        {
            WizardWidget wizardWidget = operatingModeWidget.Widget as WizardWidget;
            if ((wizardWidget != null) && (wizardWidget.GetActiveWidegt() == this._DeviceWidget.Definition.Name))
            {
                if (value)
                {
                    wizardWidget.SetButtonState(true, true, false);
                }
                else
                {
                    wizardWidget.SetButtonState(true, false, true);
                }
            }
        }

        /// <summary>
        /// Rebuilds the maximum-rate prompt when the user changes the minimum in ramped mode, using
        /// the new minimum as the first argument. The upper limit and unit come from
        /// simUpperLimitPV with the PV unit, or the output unit under IsSimulation. When
        /// PercentageUnit is set, SensorUpperLimit and Percent override both.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            DataItem eventSource = null;
            DataItem eventSourceFromConfig = null;
            var conGUIFlowviewConfig = this.Device.Context.GetWidget("SimulationType_CW");
            var task7ConGUIFLowviewConfig = this.Device.Context.GetWidget("Task7SimulationType_CW");
            if (conGUIFlowviewConfig != null)
            {
                eventSource = conGUIFlowviewConfig.GetItem("RampedFlow");
            }
            else if (task7ConGUIFLowviewConfig != null)
            {
                eventSource = task7ConGUIFLowviewConfig.GetItem("RampedFlow");
            }
            // Because && short-circuits, RampedFlow is read only for the minimum item. Changes to
            // any other item leave the label untouched.
            if ((eventArgs.Item.Name == "SimulationFlowmin_Screen") && Convert.ToBoolean(eventSource.Value))
            {
                var conGUIViewWidget = this.Device.Context.GetWidget("SimulationUnitType_CW");
                var task7ConGUIViewWidget = this.Device.Context.GetWidget("Task7SimulationUnitType_CW");
                if (conGUIViewWidget != null)
                {
                    eventSourceFromConfig = conGUIViewWidget.GetItem("PercentageUnit");
                }
                else if (task7ConGUIViewWidget != null)
                {
                    eventSourceFromConfig = task7ConGUIViewWidget.GetItem("PercentageUnit");
                }
                DataItem upperLimit = this._DeviceWidget.GetItem("simUpperLimitPV");
                DataItem desiredFlowUnit = this._DeviceWidget.GetItem("PVUnitsCode");
                string productUnit = this.Device.ResourceProvider.GetString(desiredFlowUnit.Text);
                DataItem unitgui = this._DeviceWidget.GetItem("PrimaryMAOutputUnit");
                if (this.Device.IsFeatureEnabled("IsSimulation"))
                {
                    productUnit = this.Device.ResourceProvider.GetString(unitgui.Text);
                }
                // The percentage check runs last, so Percent overrides the unit chosen above.
                if (Convert.ToBoolean(eventSourceFromConfig.Value))
                {
                    upperLimit = this._DeviceWidget.GetItem("SensorUpperLimit");
                    productUnit = this.Device.ResourceProvider.GetString("Percent");
                }
                DataItem simulationFlowMinimum = this._DeviceWidget.GetItem("SimulationFlowmin_Screen");
                ProLinkStaticTextBlock enterMaximumFlowRateLabel = this._DeviceWidget.GetControl("EnterMaximumFlowRate") as ProLinkStaticTextBlock;
                // A minimum of 2 and an upper limit of 150 give the format arguments "2.00000" and
                // "150.00000", followed by a space and the unit text.
                string enterMaximumFlowRate = string.Format(this.Device.ResourceProvider.GetString("EnterMaximumFlowRate"),
                     Convert.ToDouble(simulationFlowMinimum.Value).ToString("0.00000"), Convert.ToDouble(upperLimit.Value).ToString("0.00000"))
                    + " " + productUnit;
                enterMaximumFlowRateLabel.SetLabelText(enterMaximumFlowRate);
            }
        }

        /// <summary>
        /// Sets the header of the standard flow screen if it exists, otherwise that of the Task7
        /// flow screen.
        /// </summary>
        public override void OnNext()
        {

            var conGUisimulationFlowWidget = this.Device.Context.GetWidget("SimulationFlowScreen");
            var task7FlowSimulationScreenWidget = this.Device.Context.GetWidget("Task7SimulationFlowScreen");
            if (conGUisimulationFlowWidget != null)
            {
                this.SetWidgetHeader(conGUisimulationFlowWidget);
            }
            else if (task7FlowSimulationScreenWidget != null)
            {
                this.SetWidgetHeader(task7FlowSimulationScreenWidget);
            }
        }

        /// <summary>
        /// The header key depends on the internal-simulation feature and on whether this page's own
        /// label, not the target's, contains "Task7". Only a Widget target gets the header.
        /// </summary>
        public void SetWidgetHeader(IDeviceWidget simulationFlowScreenWidget)
        {
            string DescriptionPage = string.Empty;
            if (simulationFlowScreenWidget != null)
            {
                Widget wizardWidget = simulationFlowScreenWidget.Widget as Widget;
                if (wizardWidget != null)
                {
                    if (this.Device.IsFeatureEnabled("IsInteralSimulationSelected"))
                    {
                        DescriptionPage = this._DeviceWidget.Definition.Label.Contains("Task7") ? "Task7SimulationFlowWidget_label" : "SimulationFlowWidget_label";
                    }
                    else
                    {
                        DescriptionPage = this._DeviceWidget.Definition.Label.Contains("Task7") ? "Task7ExternalFlowSimulationScreenLastScreen" : "ExternalSimulationFlowWidget_label";
                    }
                    wizardWidget.SetHeaderLabel(DescriptionPage);
                }
            }
        }

        /// <summary>
        /// Acts only under IsSimulation. It looks up the PrimaryMAOutputUnit text in
        /// PrimaryVariableUnitsEnumeration and, on a match, overwrites PVDigitalUnit's value with
        /// the enumeration value. PVDigitalUnit must therefore already be fetched when a match is
        /// found.
        /// </summary>
        public void UpdateUnit()
        {
            if (this.Device.IsFeatureEnabled("IsSimulation"))
            {
                PrimaryVariableUnit = this._DeviceWidget.GetItem("PrimaryMAOutputUnit");
                EnumerationDefinition flowunit = this.Device.NDDADeviceConfiguration.GetEnumeration("PrimaryVariableUnitsEnumeration");
                if (PrimaryVariableUnit != null && flowunit != null)
                {
                    var item = flowunit.GetItemMatchingName(this.PrimaryVariableUnit.Text);
                    if (item != null)
                    {
                        PVDigitalUnit.Value = item.Value; ;
                    }
                }
            }
        }
    }
}
