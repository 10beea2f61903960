/*
 * Drives a curve-setup widget by reacting to subscription setup, completed reads and writes,
 * device value changes and user edits. In response it reads device values, rebuilds enum lists,
 * relabels unit and gas-purity controls, and shows, hides, enables or disables items and controls.
 * The helpers UpdateCurveName, EnableDisableControls, SetTemperatureUnitManually and
 * SetConcentrationUnitManually are shared by several handlers, so what they produce depends on the
 * latest values held by Device and the widget. Most branches are chosen by
 * Identity.DeviceTypeCode, the software revision or feature flags on Device. Most handlers catch
 * exceptions and log them rather than rethrowing them.
 */
using System;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.DA.HART;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// The _DeviceWidget, Device and StringProvider members used by every method are inherited, not
    /// declared here. This class holds no state of its own apart from the logger.
    /// </summary>
    public class CMSetupMediator : WidgetMediatorBase
    {
        /// <summary>
        /// One logger for the class, shared by every catch block below.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Passes all arguments to the base constructor and adds no setup of its own.
        /// </summary>
        public CMSetupMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        
        public override void InitializeSubscription()
        {
            // The base initialization runs first, and only after it are the active curve name and
            // the two curve enum lists refreshed.
            base.InitializeSubscription();
            UpdateCurveName();

            // Because && binds tighter than ||, this reads as IsHart, or type code 61 combined
            // with either simulation or offline mode.
            if (Device.IsFeatureEnabled("IsHart") || ((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 61 && (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline")))
            {
                #region IsHART

                // The CMCurveNames instance is discarded right away, so only what
                // GetIndividualCurveNames does to the device matters here.
                new CMCurveNames(Device).GetIndividualCurveNames();
                #endregion
            }
        }
         
        private void UpdateCurveName()
        {
            try
            {
                // The configuration index is read as stored on the device, and the line below
                // shows it one higher with ++lastIndex. That increment changes the local variable
                // itself, so the checks against 1 to 4 further down see the incremented value.
                int lastIndex = Device.ReadValue<int>("CurveConfigurationIndex");
                string curveName = Device.ReadValue<string>("CurveNName_Str12");
                // Worked example: an index of 0 and a curve name "Brix" set ActiveEDCurveName to
                // "1 Brix", and lastIndex is 1 from this point on.
                _DeviceWidget.SetValue("ActiveEDCurveName", (++lastIndex) + " " + curveName);

                #region set Default curve names 
                // Only with either of these two feature flags is the name also stored in
                // Settings.CurveLabels. Incremented indices 1 to 4 map to Curve1Label through
                // Curve4Label, and any other value leaves every label unchanged.
                if (Device.IsFeatureEnabled("IsOrionSpecificGravity") || Device.IsFeatureEnabled("IsOrionMolecularWeight"))
                {
                    if (lastIndex == 1)
                    {
                        Device.Settings.CurveLabels.Curve1Label = curveName;
                    }
                    else if (lastIndex == 2)
                    {
                        Device.Settings.CurveLabels.Curve2Label = curveName;
                    }
                    else if (lastIndex == 3)
                    {
                        Device.Settings.CurveLabels.Curve3Label = curveName;
                    }
                    else if (lastIndex == 4)
                    {
                        Device.Settings.CurveLabels.Curve4Label = curveName;
                    }
                }
                #endregion

                //get the active curve combox
                var valueItem = _DeviceWidget.GetItem("ActiveCalculationCurve") as EnumDataItem;
                // The as-cast gives null when the item is missing or is not an EnumDataItem, and
                // in that case the rebuild is skipped.
                if (valueItem != null)
                {
                    //remove all the enum items
                    valueItem.RemoveAllEnumItems();

                    //load the enum items of the active curve
                    valueItem.RefreshEnumItems();
                    
                    //set the value of the combo box
                    valueItem.SetValue(Device.ReadValue<int>("ActiveCalculationCurve"));
                }

                //get the curve configured index combox
                var curveIndrx = _DeviceWidget.GetItem("CurveConfigurationIndex") as EnumDataItem;
                // This list is cleared and reloaded only; unlike ActiveCalculationCurve, no value
                // is set on it here.
                if (curveIndrx != null)
                {
                    //remove all the enum items
                    curveIndrx.RemoveAllEnumItems();

                    //load the enum items of the active curve
                    curveIndrx.RefreshEnumItems();
                }

            }
            catch (Exception ex)
            {
                // A failed read or cast stops the method at that point, so steps already done stay
                // applied and later ones are skipped.
                log.Error("Exception Captured", ex);
            }
        }
           
        /// <summary>
        /// Adds nothing to the base behaviour.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
        }

        /// <summary>
        /// Despite the name, this sets Visible: true shows the lower matrix and false hides it. The
        /// change is made only when the control is a ProLinkGridLayout, and a missing control fails
        /// that test.
        /// </summary>
        private void EnableOrDisableLowerMatrix(bool isEnable)
        {
            var dataMatrix = _DeviceWidget.GetControl("LowerMatrix");
            if (dataMatrix is ProLinkGridLayout)
            {
                dataMatrix.Visible = isEnable;
            }
         
        }

        private void EnableDisableCurveSelectionControl()
        {
            //enable or disable the curve selection item 
            var datacurveSelection = _DeviceWidget.GetItem("ConcentrationEquationSelection");
            var enhancedDensityMode = _DeviceWidget.GetItem("EnhancedDensityMode");
            // If either item is missing, the current visibility of the equation selection is left
            // as it is.
            if (enhancedDensityMode != null && datacurveSelection != null)
            {
                // Only mode 2 shows the equation selection, and every other mode hides it.
                // Convert.ToInt16 turns a null value into 0, so a null value hides it too.
                if (Convert.ToInt16(enhancedDensityMode.Value) == 2)
                {
                    _DeviceWidget.ShowItem("ConcentrationEquationSelection");
                }
                else
                {
                    _DeviceWidget.HideItem("ConcentrationEquationSelection");
                }
            }
        }
        
        /// <summary>
        /// When a value has been changed from hardware
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="eventArgs">The <see cref="ProLink.Core.Client.DataItemEventArgs"/> instance containing the event data.</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // The base handler runs before any of the device-specific updates below.
            base.DeviceValueChanged(sender, eventArgs);

            try
            {
                #region Io-Link
                // For type code 44, ExternalTemperatureInput is editable only while
                // CompensationSelect reads 0. This check runs again on every device value change,
                // whichever item changed.
                if (((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 44)
                {
                    if (Device.ReadValue<int>("CompensationSelect") == 0)
                        _DeviceWidget.EnableItem("ExternalTemperatureInput");
                    else
                        _DeviceWidget.DisableItem("ExternalTemperatureInput");
                }
                #endregion

                // A change to the lock flag re-evaluates which curve items and buttons may be
                // edited.
                if (eventArgs.Item.Name == "EnableLockedEDCurves")
                {
                    EnableDisableControls();
                }

                if (eventArgs.Item.Name == "CurveNName_Str12")
                {
                    // A new curve name updates the displayed active name and label settings, and
                    // may then refresh the individual curve names.
                    UpdateCurveName();

                    if (Device.IsFeatureEnabled("IsHart") || ((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 61 && Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
                    {
                        new CMCurveNames(Device).GetIndividualCurveNames();
                    }
                }

                if (eventArgs.Item.Name == "TemperatureUnitCode")
                {
                    // The raw new unit code is passed on, and it picks the unit text for both
                    // reference-temperature headers.
                    SetTemperatureUnitManually(eventArgs.Item.Value);
                }

                if (eventArgs.Item.Name == "CurveNConcUnitsCode" || eventArgs.Item.Name == "CurveNConcUnits_Str8")
                {
                    // The unit code is taken from the widget and not from eventArgs. This way a
                    // change to the custom unit text also re-applies the current code, and a
                    // change to the code updates the headers.
                    var item = _DeviceWidget.GetItem("CurveNConcUnitsCode") as EnumDataItem;
                    if (item != null && item.Value != null)
                    {
                        SetConcentrationUnitManually(item.Value);
                        EnableDisableControls();  
                    }                  
              
                }

                #region Curve Selection Changed
                if (eventArgs.Item.Name == "EnhancedDensityMode")
                {
                    // The value is compared as a string: "1" or "2" hides the lower matrix, and
                    // any other mode shows it.
                    if (eventArgs.Item.Value.ToString() == "1" || eventArgs.Item.Value.ToString() == "2")
                    {
                        EnableOrDisableLowerMatrix(false);
                    }
                    else
                    {
                        EnableOrDisableLowerMatrix(true);
                    }

                    if (Device.IsFeatureEnabled("IsHart"))
                    {
                        new CMCurveNames(Device).GetIndividualCurveNames();
                    }
                }
                #endregion Curve Selection Changed

                #region Curve Management
                // These are the same four feature flags that AfterReadItems checks before calling
                // the same method.
                if (Device.IsFeatureEnabled("OrionCDM") || Device.IsFeatureEnabled("IsOrionForkDensity") || Device.IsFeatureEnabled("IsOrionVisconic") || Device.IsFeatureEnabled("IsOrionConnected"))
                {
                    EnableDisableCurveSelectionControl();
                }

                #endregion

                #region Gas purity label
                // The revision checks here and at the second block are complementary, so for type
                // code 61 at most one labelling path runs. Below revision 17 the gas labels follow
                // feature flags; from revision 17 on they follow GasPurityVariable.
                if (((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 61 && ((ProLink.Core.Device)Device).Identity.SoftwareRevision < 17)
                {
                    if (Device.IsFeatureEnabled("IsOrionSpecificGravity"))
                    {
                        SetLabelUnit("CurveTemperature1Concentration2", "SpecificGravity", "DensityPureGas");
                        SetLabelUnit("CurveTemperature1Concentration1", "SpecificGravity", "SecondaryGas");
                    }
                    else if (Device.IsFeatureEnabled("IsOrionRelativeDensity"))
                    {
                        SetLabelUnit("CurveTemperature1Concentration2", "RelativeDensity", "DensityPureGas");
                        SetLabelUnit("CurveTemperature1Concentration1", "RelativeDensity", "SecondaryGas");
                    }
                    else if (Device.IsFeatureEnabled("IsOrionMolecularWeight"))
                    {
                        SetLabelUnit("CurveTemperature1Concentration2", "MolecularWeight", "DensityPureGas");
                        SetLabelUnit("CurveTemperature1Concentration1", "MolecularWeight", "SecondaryGas");
                    }
                }

    
                if (((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 61 && ((ProLink.Core.Device)Device).Identity.SoftwareRevision >= 17)
                {
                    UpdateGasLabel();
                }
                #endregion
            }
            catch (Exception ex)
            {
                // A failure in any step above skips all the steps after it for this event.
                log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// After writing the items to the device
        /// Will be called with each individual write transaction.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            // The base runs first, and then the result collection is checked by item name.
            base.AfterWriteItems(source, eventArgs);

            if (eventArgs.ItemResultCollection.Contains("CurveNName_Str12"))
            {
                //fixed the curve configuration name.3300 specific solution
                if (((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 61)
                {
                    // The curve-name refresh after writing a name runs only for type code 61 in
                    // simulation or offline mode.
                    if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
                    {
                        new CMCurveNames(Device).GetIndividualCurveNames();
                        var item = _DeviceWidget.GetItem("CurveNName_Str12");

                        if (item != null)
                        {
                            var enumItem = new BindableSpecialEnumDataItem(item.Definition, Device, StringProvider);
                            enumItem.RefreshEnumItems();
                        }
                    }
                }
            }

            // Writing the density mode can change the active curve, so the name and both enum
            // lists are rebuilt.
            if (eventArgs.ItemResultCollection.Contains("EnhancedDensityMode"))
            {
                UpdateCurveName();
            }
        }

        private void UpdateGasLabel()
        {
            var valueItem = _DeviceWidget.GetItem("GasPurityVariable");

            // If the item is missing or its value is null, the gas labels are left unchanged.
            if (valueItem != null && valueItem.Value !=null)
            {
                // 0 selects specific gravity, 1 molecular weight and 2 relative density. Any other
                // value leaves the labels as they were.
                switch (Convert.ToInt16(valueItem.Value))
                {
                    case 0:
                        SetLabelUnit("PrimaryGasPurityCalculations", "SpecificGravity", "DensityPureGas");
                        SetLabelUnit("SecondaryGasPurityCalculations", "SpecificGravity", "SecondaryGas");
                        break;
                    case 1:
                        SetLabelUnit("PrimaryGasPurityCalculations", "MolecularWeight", "DensityPureGas");
                        SetLabelUnit("SecondaryGasPurityCalculations", "MolecularWeight", "SecondaryGas");
                        break;
                    case 2:
                        SetLabelUnit("PrimaryGasPurityCalculations", "RelativeDensity", "DensityPureGas");
                        SetLabelUnit("SecondaryGasPurityCalculations", "RelativeDensity", "SecondaryGas");
                        break;
                   
                }
            }
        }

        private void SetLabelUnit(string Name, string Label, string LocalizedID)
        {
            // Nothing happens when the control is missing or is not a TextControl.
            var dataControl = _DeviceWidget.GetControl(Name);
            if (dataControl != null)
            {
                TextControl controlLabel = dataControl as TextControl;

                if (controlLabel != null)
                {
                    // The resource for LocalizedID is used as a format string, with the resolved
                    // Label resource as its only argument. For example,
                    // ("PrimaryGasPurityCalculations", "MolecularWeight", "DensityPureGas")
                    // formats the DensityPureGas text with the MolecularWeight text.
                    string label = string.Format(_DeviceWidget.ResourceProvider.GetString(LocalizedID),
                        _DeviceWidget.ResourceProvider.GetString(Label));
                    controlLabel.SetLabel(label);
                    // Only molecular weight has a unit (the gPermol resource). Specific gravity
                    // and relative density clear any unit left over from an earlier selection.
                    if (Label == "MolecularWeight")
                    {
                        controlLabel.SetUnitText(_DeviceWidget.ResourceProvider.GetString("gPermol"));
                    }
                    else
                    {
                        controlLabel.SetUnitText(string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Determine the control is visible,enable ,readonly or not.
        /// </summary>
        private string[] LockableItemList()
        {
            // EnableDisableControls passes these item names to the widget's lock handling, so an
            // item added here comes under the EnableLockedEDCurves lock. A new array is built on
            // each call.
            return new string[]{
                                "EnhancedDensityMode",                           //density mode
                                "CurveNName_Str12",                              //Curve name
                                "CurveNConcUnits_Str8",                          //customize unit
                                "Apply",                                         //apply button

                                "CurveNExtrapolationAlarmLimit",                  //Density low and high extrapolation limit
                                "EnableDensityLowExtrapolation",
                                "EnableDensityHighExtrapolation",
                                "EnableTempLowExtrapolation",
                                "EnableTempHighExtrapolation",
                                "CurveNConcUnitsCode",
                                "CurveNSlopeTrim",
                                "CurveNOffsetTrim",
                                      
                                "MaxCurveFitOrder",                               //customize curve fit
                                "CurveNRefTemp",
                                "CMCurveAutoSwitching",

                                "ConcentrationEquationSelection",
                                };
        }

        private void SetTemperatureUnitManually(Object result)
        {
            var dataControl = _DeviceWidget.GetControl("EDRefTempLowerUnit");
            var dataControl1 = _DeviceWidget.GetControl("EDRefTempUpperUnit");

            // Both headers must be ProLinkStaticTextBlock controls; otherwise neither is changed.
            if (dataControl != null && dataControl1 != null && dataControl1 is ProLinkStaticTextBlock && dataControl is ProLinkStaticTextBlock)
            {
                var controlLabel1 = dataControl1 as ProLinkStaticTextBlock;
                var controlLabel = dataControl as ProLinkStaticTextBlock;

                string label = null;
                // Type code 61 looks up its unit text in the LineTemperature table, and every
                // other device uses the Temperature table.
                if (((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 61)
                {
                    label = ((ProLink.Core.Device)Device).NDDADeviceConfiguration.GetUnitText("LineTemperature", Convert.ToInt32(result));
                }
                else
                {
                    label = ((ProLink.Core.Device)Device).NDDADeviceConfiguration.GetUnitText("Temperature", Convert.ToInt32(result));
                }
                 // The unit text is itself a resource key and is resolved through StringProvider,
                 // so both headers get the same text, such as "Temp ( <unit> )".
                 label = StringProvider.GetString("Temp") + " ( " + StringProvider.GetString(label) + " )";
                controlLabel.SetLabelText(label);
                controlLabel1.SetLabelText(label);
            }
        }

        private void SetConcentrationUnitManually(Object result)
        {
            var dataControl = _DeviceWidget.GetControl("CMMatrixLowerUnit");
            var dataControl1 = _DeviceWidget.GetControl("CMMatrixUpperUnit");
            var expectedErrorControl = _DeviceWidget.GetControl("CurveNCurveFitExpectedAccuracy");
            
            // The two matrix headers are required, while the expected-accuracy control is optional
            // and is updated only when it is a TextControl.
            if (dataControl != null && dataControl1 != null && dataControl1 is ProLinkStaticTextBlock && dataControl is ProLinkStaticTextBlock)
            {
                var controlLabel1 = dataControl1 as ProLinkStaticTextBlock;
                var controlLabel = dataControl as ProLinkStaticTextBlock;
                var controlExpectedError = expectedErrorControl as TextControl;
                
                string label = "";
                string expectedErrFinalUnit = "";
                // Codes 253 and 255 mean a custom unit. For them the text comes from the device's
                // CurveNConcUnits_Str8 and is not looked up as a resource.
                if (result.ToString() == "253" || result.ToString() == "255") //Customer Unit with index 253 and 255
                {
                    var customUnitText = Device.ReadValue<string>("CurveNConcUnits_Str8");
                    // The header uses the trimmed custom text, but the expected-accuracy unit
                    // below receives the text untrimmed.
                    label = StringProvider.GetString("Concentration") + " ( " + customUnitText.Trim() + " )";
                    if (controlExpectedError != null)
                        controlExpectedError.SetUnitLabel(customUnitText);
                }
                else
                {
                    // Standard codes are looked up in the EDConcentration unit table, and the
                    // resulting key is resolved for both the headers and the expected-accuracy
                    // unit.
                    var unitText = ((ProLink.Core.Device)Device).NDDADeviceConfiguration.GetUnitText("EDConcentration", Convert.ToInt32(result));
                    label = StringProvider.GetString("Concentration") + " ( " + StringProvider.GetString(unitText) + " )";
                    expectedErrFinalUnit = StringProvider.GetString(unitText);
                    if (controlExpectedError != null)
                        controlExpectedError.SetUnitLabel(expectedErrFinalUnit);
                    
                }
                controlLabel.SetLabelText(label);
                controlLabel1.SetLabelText(label);
            }
        }

        private void SetHelpArea()
        {
            // The help text and label shown are resolved from the resource keys in the
            // EnhancedDensityMode control's definition.
            var dataControl = _DeviceWidget.GetControl("EnhancedDensityMode");
            if (dataControl != null)
            {
                _DeviceWidget.ShowControlHelp(_DeviceWidget.ResourceProvider.GetString(dataControl.Definition.Description));
                _DeviceWidget.ShowControlLabel(_DeviceWidget.ResourceProvider.GetString(dataControl.Definition.Label));
            }
        }
        /// <summary>
        ///  This method will be called after all the data has returned from ND over the communication layer
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            try
            {
                SetHelpArea();
                // After every read, lock-dependent enablement is applied before the unit headers
                // and matrix visibility are updated from the returned values.
                EnableDisableControls();
                
                if (Device.IsFeatureEnabled("OrionCDM") || Device.IsFeatureEnabled("IsOrionForkDensity") || Device.IsFeatureEnabled("IsOrionVisconic") || Device.IsFeatureEnabled("IsOrionConnected"))
                {
                    EnableDisableCurveSelectionControl();
                }          

                // Each header is updated only if its unit code was part of this read.
                if (eventArgs.ItemValueResultCollection.Contains("TemperatureUnitCode"))
                {
                    SetTemperatureUnitManually(eventArgs.ItemValueResultCollection["TemperatureUnitCode"].Value);
                }

                if (eventArgs.ItemValueResultCollection.Contains("CurveNConcUnitsCode"))
                {
                    SetConcentrationUnitManually(eventArgs.ItemValueResultCollection["CurveNConcUnitsCode"].Value);
                }

                if (eventArgs.ItemValueResultCollection.Contains("EnhancedDensityMode"))
                {
                    var densityMode = eventArgs.ItemValueResultCollection["EnhancedDensityMode"].Value.ToString();
                    // These are the same mode rules as in DeviceValueChanged: "1" or "2" hides the
                    // lower matrix, and other modes show it.
                    if (densityMode == "1" || densityMode == "2")
                    {
                        EnableOrDisableLowerMatrix(false);
                    }
                    else
                    {
                        EnableOrDisableLowerMatrix(true);
                    }
                }
                         
                if (Device.IsFeatureEnabled("IsHart"))
                {            
                    UpdateCurveName();
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

            // This block is outside the try, so it still runs after a logged failure above. With
            // IsHart also set, UpdateCurveName can run twice for one read.
            if (((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 61)
            {
                if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
                {
                    UpdateCurveName(); 
                }
            }

            // The base handler runs last, after all the widget updates above.
            base.AfterReadItems(source, eventArgs);
        }
     
        private void EnableDisableControls()
        {
            // Since && binds tighter than ||, type code 43 counts only without IsOrionConnected.
            // IsGen5Device qualifies on its own, whatever the type code.
            if (((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 36  ||
                ((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 38  ||
                ((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 42  ||
                ((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 43 && !Device.IsFeatureEnabled("IsOrionConnected") ||
                ((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 44  ||
                ((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 50  ||
                ((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 53  ||
                ((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 54  ||
                ((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 55  ||
                ((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 59  ||
                ((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 65  || 
                ((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 22  || 
                ((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 361 ||
                ((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 75  ||
                Device.IsGen5Device  ||
                ((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 76  ||
                ((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 78  ||
                ((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 79 ||
                ((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 82
                )
            {

                bool islockedEDCurve = Device.ReadValue<bool>("EnableLockedEDCurves");
                //for cold start, device may not selected yet.it will be false even the actual device boolean value will be true
                //in UI, as is it true)
                var item = _DeviceWidget.GetItem("EnableLockedEDCurves");
                // When the widget has the lock item, its value replaces the device read, which
                // keeps the UI value in use during a cold start.
                if (item != null)
                    islockedEDCurve = Convert.ToBoolean(item.Value);

                // For these type code and VersionText pairs the lock is treated as on, and its
                // checkbox is hidden. This forced value changes only the local flag.
                if (((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 65 && (((ProLink.Core.Device)Device).Identity.VersionText == "6.0x" || ((ProLink.Core.Device)Device).Identity.VersionText == "6.1x") ||
                    ((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 42 && ((ProLink.Core.Device)Device).Identity.VersionText == "3.4x")
                {
                    islockedEDCurve = true;
                    var dataControl = _DeviceWidget.GetControl("EnableLockedEDCurves");
                    if (dataControl != null)
                    {
                        dataControl.Visible = false;
                    }

                }

                // These two calls name the EnableLockedEDCurves item and do not use
                // islockedEDCurve, so the forced lock above has no effect on the lockable items or
                // on the two matrix groups.
                _DeviceWidget.EnableOrDisableIfValueEqualsTo("EnableLockedEDCurves", false, LockableItemList());

                _DeviceWidget.EnableOrDisableGroupsIfValueEqualsTo("EnableLockedEDCurves", false, "LowerMatrix", "UpperMatrix");

                var controlNames = new[] { "DeriveVariableApply", "SaveToDevice", "ConvertFile", "MatrixDataApply",  "RestoreDeviceConfigFile"};
                
                foreach (string controlName in controlNames)
                {
                    var control = _DeviceWidget.GetControl(controlName);
                    if (control != null)
                    {
                        // A locked curve disables each of these buttons that exists, and an
                        // unlocked curve enables it again.
                        if (islockedEDCurve)
                        {
                            _DeviceWidget.DisableControl(control);
                        }
                        else
                            _DeviceWidget.EnableControl(control);
                    }
                }

                // The curve selectors stay enabled on this path whatever the lock state is.
                _DeviceWidget.EnableItems("ActiveCalculationCurve","CurveConfigurationIndex");  
                

                bool enabled = _DeviceWidget.IsValuesEqualsTo("CurveNConcUnitsCode", 255, 253);
                // The custom unit text can be edited only for unit code 255 or 253, and only while
                // unlocked.
                _DeviceWidget.EnableOrDisableItems(enabled && !islockedEDCurve, "CurveNConcUnits_Str8");

                enabled = _DeviceWidget.IsValuesEqualsTo("EnhancedDensityMode", 2, 4, 6, 8);
                // The water reference values can be edited only in density modes 2, 4, 6 or 8, and
                // only while unlocked.
                _DeviceWidget.EnableOrDisableItems(enabled && !islockedEDCurve, "CurveNSGWaterRefTemp", "CurveNSGWaterRefDensity");
            }
            else
            {
                try
                {
                    // Other devices read the unit code straight from the device, and the lock
                    // state is not considered.
                    int concUnitCode = Device.ReadValue<int>("CurveNConcUnitsCode");
                    bool enabled = false;
                    if (concUnitCode == 255 || concUnitCode == 253) //Customer Unit with index 253 and 255
                    {
                        enabled = true;
                    }
                    _DeviceWidget.EnableOrDisableItems(enabled, "CurveNConcUnits_Str8");

                    enabled = _DeviceWidget.IsValuesEqualsTo("EnhancedDensityMode", 2, 4, 6, 8);
                    _DeviceWidget.EnableOrDisableItems(enabled, "CurveNSGWaterRefTemp", "CurveNSGWaterRefDensity");
                }
                catch (Exception ex)
                {
                    log.Error("Exception Captured", ex);
                }
            }

            // This runs after the branch above, so for these devices it overrides the states just
            // set for SaveToDevice, ConvertFile and RestoreDeviceConfigFile.
            if (Device.IsGen5Device || ((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 75 || ((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 76 || ((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 78 || 
                ((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 79 || ((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 82)
            {
                IProLinkControl RestoreDeviceConfigControl = _DeviceWidget.GetControl("SaveToDevice");

                IProLinkControl BackupConfigControl = _DeviceWidget.GetControl("ConvertFile");

                IProLinkControl RestoreConfigControl = _DeviceWidget.GetControl("RestoreDeviceConfigFile");

                IProLinkControl RestoreMatrixConfigurationfromPC = _DeviceWidget.GetControl("RestoreMatrixConfigurationfromPC");
                

                #region Gen 5 Device Package Widget Button Enable/Disable

                // Here the lock is read from the device and not from the widget item.
                var isEnableotecCM = Device.ReadValue<bool>("EnableLockedEDCurves");

                // Secure mode or an active lock disables all four package buttons. Otherwise all
                // four are enabled.
                if (Device.IsFeatureEnabled("IsSecureModeEnabled") | isEnableotecCM)
                {
                    _DeviceWidget.DisableControl(RestoreDeviceConfigControl);
                    _DeviceWidget.DisableControl(BackupConfigControl);
                    _DeviceWidget.DisableControl(RestoreConfigControl);
                    _DeviceWidget.DisableControl(RestoreMatrixConfigurationfromPC);
                }
                else
                {
                    _DeviceWidget.EnableControl(RestoreDeviceConfigControl);
                    _DeviceWidget.EnableControl(BackupConfigControl);
                    _DeviceWidget.EnableControl(RestoreConfigControl);
                    _DeviceWidget.EnableControl(RestoreMatrixConfigurationfromPC);
                }
                #endregion
            }

        }   

        #region UI event handler
        /// <summary>
        /// User Value changed caused by operation of user on UI
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="eventArgs">The <see cref="ProLink.Core.Client.DataItemEventArgs"/> instance containing the event data.</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            try
            {
                // The warning appears only when the changed item is CurveConfigurationIndex and
                // its IsHot flag is set.
                if (eventArgs.Item.Name == "CurveConfigurationIndex" && eventArgs.Item.IsHot)
                {
                    // Dispatcher.Invoke runs the delegate on the UI thread and waits until it
                    // completes before this handler continues.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate
                    {
                        ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("CurveConfiguredIndexChangingWarning"), _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Exclamation);
                    });
                }

                // Every user edit re-evaluates enablement, so choices such as the unit code or
                // density mode update the dependent items right away.
                EnableDisableControls();                
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

            // The base handler runs after the local handling, and it still runs when that handling
            // logged an exception.
            base.UserValueChanged(sender, eventArgs);
        }

      

        #endregion UI event handler
    }
}
