/*
 * Updates the gas compressibility screen from the device's out-of-range flags and configuration
 * items. After every read and every subscribe the same five steps run. SetStatus sets the status
 * note and each status icon, and CheckMultipleBitConditions shows or hides the % CO2 and % N2
 * warning links. HideorShowTemperature chooses between the line and external temperature layouts,
 * CheckCalculationMethod picks layouts and description texts from DEN_GasCompressibilityCalcType,
 * and HideOrShowGasVariables enables manually entered composition values. The % CO2 and % N2
 * results each combine three flags, and calculation type 0 suppresses the % CO2 warnings.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;

namespace ProLink.Density
{
    /// <summary>
    /// Keeps no fields; all state is read from and written to the widget's items and controls on
    /// each pass, looked up by name.
    /// </summary>
    public class SetCompressibilityStatusMediator : WidgetMediatorBase
    {
        #region ============================== CONSTRUCTORS =================================
        public SetCompressibilityStatusMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #endregion

        #region ============================== METHODS =================================

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // Base handling runs before the revision check and the five update steps.
            base.AfterReadItems(source, eventArgs);

            //For SoftwareRevision17 with IsOrionRelativeDensity, write calculation method number 3 to the device value
            //when simulating or offline
            if (((ProLink.Core.Device)Device).Identity.SoftwareRevision >= 17 && Device.IsFeatureEnabled("IsOrionRelativeDensity") == true)
            {
                if (Device.IsFeatureEnabled("IsSimulation") == true || Device.IsFeatureEnabled("IsOffline") == true)
                {
                    // Forces calculation type 3 while simulating or offline; type 3 is the value
                    // that selects the calorific value and relative density layouts in
                    // CheckCalculationMethod.
                    Device.Write("DEN_GasCompressibilityCalcType", 3);
                }
            }


            // None of the steps keeps fields, so each reads its items afresh; AfterSubscribe runs
            // the same sequence without the revision check and forced write.
            SetStatus();
            CheckMultipleBitConditions();
            HideorShowTemperature();
            CheckCalculationMethod();
            HideOrShowGasVariables();
        }
                
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            SetStatus();
            CheckMultipleBitConditions();
            HideorShowTemperature();
            CheckCalculationMethod();
            HideOrShowGasVariables();

        }

        /// <summary>
        /// Checks multiple bit conditions and sets the visibility and description
        /// </summary>
        void CheckMultipleBitConditions()
        {            
            // Both links depend on the same two combined flags, DEN__N2_CO2_OutOfRange and
            // DEN_PercentH2_N2_CO2_OutOfRange, plus one single flag of their own.
            SetCO2Conditions("DEN_PercentCO2OutOfRange_Screen");
            SetN2Conditions("DEN_PercentN2OutOfRange_Screen");
        }

        /// <summary>
        /// To set when % CO2 out of range has multiple conditions (% CO2 range, N2 % CO2% H2 %)
        /// </summary>
        /// <param name="name">Name of the Control</param>
        void SetCO2Conditions(string name)
        {
            // Nothing happens when the control is absent or is not an image hyperlink.
            ProlinkImageHyperlinkData hyperlinkData = _DeviceWidget.GetControl(name) as ProlinkImageHyperlinkData;
            if (hyperlinkData != null)
            {
                DataItem selectCalcMethod = _DeviceWidget.GetItem("DEN_GasCompressibilityCalcType");
                // The calculation type is read from DeviceValue, not Value; type 0 hides the link
                // and returns before any flag is looked at.
                if (selectCalcMethod != null && selectCalcMethod.DeviceValue != null)
                {
                    //For AGA NX-19
                    if (Convert.ToInt16(selectCalcMethod.DeviceValue) == 0)
                    {
                        hyperlinkData.Visible = false;
                        return;
                    }
                    DataItem DEN_PercentCO2OutOfRangeItem = _DeviceWidget.GetItem("DEN_PercentCO2OutOfRange");
                    DataItem DEN__N2_CO2_OutOfRangItem = _DeviceWidget.GetItem("DEN__N2_CO2_OutOfRange");
                    DataItem DEN_PercentH2_N2_CO2_OutOfRangeItem = _DeviceWidget.GetItem("DEN_PercentH2_N2_CO2_OutOfRange");

                    // If any of the three flag items is missing or unread, the link keeps its
                    // current visibility.
                    if (DEN_PercentCO2OutOfRangeItem != null && DEN_PercentCO2OutOfRangeItem.Value != null
                        && DEN__N2_CO2_OutOfRangItem != null && DEN__N2_CO2_OutOfRangItem.Value != null
                        && DEN_PercentH2_N2_CO2_OutOfRangeItem != null && DEN_PercentH2_N2_CO2_OutOfRangeItem.Value != null)
                    {
                        // The link shows with a Fail status if any one flag equals 1. Example:
                        // flags 0, 1, 0 show it and 0, 0, 0 hide it; a value other than 0 or 1
                        // counts as not raised.
                        if (Convert.ToInt16(DEN_PercentCO2OutOfRangeItem.Value) == 1 || Convert.ToInt16(DEN__N2_CO2_OutOfRangItem.Value) == 1
                           || Convert.ToInt16(DEN_PercentH2_N2_CO2_OutOfRangeItem.Value) == 1)
                        {
                            hyperlinkData.Visible = true;
                            hyperlinkData.SetStatus("Fail");
                        }
                        else
                        {
                            hyperlinkData.Visible = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// To set when % N2 out of range has multiple conditions (% N2 range, N2 % CO2% H2 %)
        /// </summary>
        /// <param name="name"></param>
        void SetN2Conditions(string name)
        {
            // Unlike the % CO2 link, this one is not tied to the calculation type, so it can show
            // under type 0 too.
            ProlinkImageHyperlinkData hyperlinkData = _DeviceWidget.GetControl(name) as ProlinkImageHyperlinkData;
            if (hyperlinkData != null)
            {
                DataItem DEN_PercentN2OutOfRangeItem = _DeviceWidget.GetItem("DEN_PercentN2OutOfRange");
                DataItem DEN__N2_CO2_OutOfRangItem = _DeviceWidget.GetItem("DEN__N2_CO2_OutOfRange");
                DataItem DEN_PercentH2_N2_CO2_OutOfRangeItem = _DeviceWidget.GetItem("DEN_PercentH2_N2_CO2_OutOfRange");

                if (DEN_PercentN2OutOfRangeItem != null && DEN_PercentN2OutOfRangeItem.Value != null
                      && DEN__N2_CO2_OutOfRangItem != null && DEN__N2_CO2_OutOfRangItem.Value != null
                      && DEN_PercentH2_N2_CO2_OutOfRangeItem != null && DEN_PercentH2_N2_CO2_OutOfRangeItem.Value != null)
                {
                    if (Convert.ToInt16(DEN_PercentN2OutOfRangeItem.Value) == 1 || Convert.ToInt16(DEN__N2_CO2_OutOfRangItem.Value) == 1
                       || Convert.ToInt16(DEN_PercentH2_N2_CO2_OutOfRangeItem.Value) == 1)
                    {

                        hyperlinkData.Visible = true;
                        hyperlinkData.SetStatus("Fail");

                    }
                    else
                    {
                        hyperlinkData.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// To set when % CO2 out of range has multiple conditions (% CO2 range, N2 % CO2% H2 %)
        /// </summary>
        /// <param name="controlName">Name of the Control</param>
        void SetCO2DescriptionLabel(string controlName)
        {
            // Only CheckCalculationMethod calls this, and only for calculation type 3.
            ProlinkImageHyperlinkData hyperlinkData = _DeviceWidget.GetControl(controlName) as ProlinkImageHyperlinkData;
            if (hyperlinkData != null)
            {
                DataItem DEN_PercentCO2OutOfRangeItem = _DeviceWidget.GetItem("DEN_PercentCO2OutOfRange");
                DataItem DEN__N2_CO2_OutOfRangItem = _DeviceWidget.GetItem("DEN__N2_CO2_OutOfRange");
                DataItem DEN_PercentH2_N2_CO2_OutOfRangeItem = _DeviceWidget.GetItem("DEN_PercentH2_N2_CO2_OutOfRange");

                if (DEN_PercentCO2OutOfRangeItem != null && DEN_PercentCO2OutOfRangeItem.Value != null
                    && DEN__N2_CO2_OutOfRangItem != null && DEN__N2_CO2_OutOfRangItem.Value != null
                    && DEN_PercentH2_N2_CO2_OutOfRangeItem != null && DEN_PercentH2_N2_CO2_OutOfRangeItem.Value != null)
                {
                    // Builds one bullet line per raised flag, in the fixed order % CO2, N2 and
                    // CO2, then H2. Example: flags 1, 0, 1 give two bullets, the first ending in a
                    // line break and the last without one; with no flag raised the description
                    // becomes empty.
                    StringBuilder descriptionText = new StringBuilder();

                    if (Convert.ToInt16(DEN_PercentCO2OutOfRangeItem.Value) == 1)
                    {
                        descriptionText.Append("• ");
                        descriptionText.Append(_DeviceWidget.ResourceProvider.GetString("DEN_PercentCO2OutOfRangeSGERG88Description"));
                        descriptionText.Append("\r\n");
                    }

                    if (Convert.ToInt16(DEN__N2_CO2_OutOfRangItem.Value) == 1)
                    {
                        descriptionText.Append("• ");
                        descriptionText.Append(_DeviceWidget.ResourceProvider.GetString("N2_CO2_OutOfRangeSGERG88Description"));
                        descriptionText.Append("\r\n");
                    }

                    if (Convert.ToInt16(DEN_PercentH2_N2_CO2_OutOfRangeItem.Value) == 1)
                    {
                        descriptionText.Append("• ");
                        descriptionText.Append(_DeviceWidget.ResourceProvider.GetString("DEN_PercentH2OutOfRangeDescription"));
                    }

                    // Replaces any description set earlier on this link.
                    hyperlinkData.Definition.Description = descriptionText.ToString();

                }
            }
        }

        /// <summary>
        /// To set when % N2 out of range has multiple conditions (% N2 range, N2 % CO2% H2 %)
        /// </summary>
        /// <param name="controlName">Name of the Control</param>
        void SetN2DescriptionLabel(string controlName)
        {
            // Same pattern as SetCO2DescriptionLabel, with the % N2 flag and its text in first
            // place.
            ProlinkImageHyperlinkData hyperlinkData = _DeviceWidget.GetControl(controlName) as ProlinkImageHyperlinkData;
            if (hyperlinkData != null)
            {
                DataItem DEN_PercentN2OutOfRangeItem = _DeviceWidget.GetItem("DEN_PercentN2OutOfRange");
                DataItem DEN__N2_CO2_OutOfRangItem = _DeviceWidget.GetItem("DEN__N2_CO2_OutOfRange");
                DataItem DEN_PercentH2_N2_CO2_OutOfRangeItem = _DeviceWidget.GetItem("DEN_PercentH2_N2_CO2_OutOfRange");

                if (DEN_PercentN2OutOfRangeItem != null && DEN_PercentN2OutOfRangeItem.Value != null
                    && DEN__N2_CO2_OutOfRangItem != null && DEN__N2_CO2_OutOfRangItem.Value != null
                    && DEN_PercentH2_N2_CO2_OutOfRangeItem != null && DEN_PercentH2_N2_CO2_OutOfRangeItem.Value != null)
                {
                    StringBuilder descriptionText = new StringBuilder();

                    if (Convert.ToInt16(DEN_PercentN2OutOfRangeItem.Value) == 1)
                    {
                        descriptionText.Append("• ");
                        descriptionText.Append(_DeviceWidget.ResourceProvider.GetString("DEN_PercentN2OutOfRangeSGERG88Description"));
                        descriptionText.Append("\r\n");
                    }

                    if (Convert.ToInt16(DEN__N2_CO2_OutOfRangItem.Value) == 1)
                    {
                        descriptionText.Append("• ");
                        descriptionText.Append(_DeviceWidget.ResourceProvider.GetString("N2_CO2_OutOfRangeSGERG88Description"));
                        descriptionText.Append("\r\n");
                    }

                    if (Convert.ToInt16(DEN_PercentH2_N2_CO2_OutOfRangeItem.Value) == 1)
                    {
                        descriptionText.Append("• ");
                        descriptionText.Append(_DeviceWidget.ResourceProvider.GetString("DEN_PercentH2OutOfRangeDescription"));
                    }

                    hyperlinkData.Definition.Description = descriptionText.ToString();

                }
            }
        }

        /// <summary>
        /// Shows and hides "This compressibility data is flagged as being out of range" depending on the register value of GasLimits register value       
        /// </summary>
        void SetStatus()
        {
            DataItem registerValue1 = _DeviceWidget.GetItem("Register4702");
            DataItem registerValue2 = _DeviceWidget.GetItem("Register4703");
            IProLinkControl control = _DeviceWidget.GetControl("CompressibilityStatusNote");
            ProLinkStaticTextBlock labelControl = null;
            

            if (control != null)
            {
                labelControl = control as ProLinkStaticTextBlock;
            }

            // The note's visibility changes only when the control is a static text block and both
            // register items hold values.
            if (labelControl != null && registerValue1 != null && registerValue1.Value != null && registerValue2 != null && registerValue2.Value != null)
            {
                // The note is hidden only when both registers read 0; any nonzero value in either
                // one shows it. Example: 0 and 4 show the note.
                if (Convert.ToInt16(registerValue1.Value) == 0 && Convert.ToInt16(registerValue2.Value) == 0)
                {
                    labelControl.Visible = false;
                }
                else
                {
                    labelControl.Visible = true;
                }
            }

            ShowOrHideStatusIcon("SpecificGravityOutOfRange", "DEN_GasSG_StatusControl");
            ShowOrHideStatusIcon("LinePressureOutOfRange", "LinePressureData_StatusControl");
            ShowOrHideStatusIcon("LineTemperatureOutOfRange", "LineTemperature_StatusControl");
            ShowOrHideStatusIcon("DEN_BasePressureOutOfRange", "DEN_BasePressure_StatusControl");
            ShowOrHideStatusIcon("DEN_BaseTemperatureOutOfRange", "DEN_BaseTemperature_StatusControl");
            // % CO2 and % N2 combine several flags, so they use dedicated helpers instead of the
            // single-flag ShowOrHideStatusIcon.
            ShowOrHideCO2StatusIcon();
            ShowOrHideN2StatusIcon();
            ShowOrHideStatusIcon("DEN_SuperiorCalrificValOutOfRange", "DEN_SuperiorCalrificVal_StatusControl");   
            ShowOrHideStatusIcon("DEN_GasRelativeDensityOutOfRange", "DEN_GasRelativeDensity_StatusControl"); //Relative Density
            // The line temperature flag drives both the line and the external temperature icons.
            ShowOrHideStatusIcon("LineTemperatureOutOfRange", "ExternalTemperature_StatusControl");//Horizontal External Temperature
            // The % H2 icon follows the combined H2, N2, CO2 flag alone.
            ShowOrHideStatusIcon("DEN_PercentH2_N2_CO2_OutOfRange", "DEN_PercentH2_StatusControl"); //%H2
        }

        /// <summary>
        /// Shows or hides the Gas Variables like % CO2, % N2, and % H2 based on the source
        /// </summary>
        void HideOrShowGasVariables()
        {
            // Each source item works the same way: 0 makes the matching percentage editable, any
            // other value disables it, and a missing or unread source leaves it as it is.
            DataItem DEN_CO2SourceItem = _DeviceWidget.GetItem("CO2Source");
            if (DEN_CO2SourceItem != null && DEN_CO2SourceItem.Value != null)
            {
                if (Convert.ToInt16(DEN_CO2SourceItem.Value) == 0)//Manual
                {
                    _DeviceWidget.EnableItem("DEN_PercentCO2");
                }
                else
                {
                    _DeviceWidget.DisableItem("DEN_PercentCO2");
                }
            }

            DataItem PercentN2SourceItem = _DeviceWidget.GetItem("PercentN2Source");
            if (PercentN2SourceItem != null && PercentN2SourceItem.Value != null)
            {
                if (Convert.ToInt16(PercentN2SourceItem.Value) == 0)//Manual
                {
                    _DeviceWidget.EnableItem("DEN_PercentN2");
                }
                else
                {
                    _DeviceWidget.DisableItem("DEN_PercentN2");
                }
            }

            DataItem PercentH2SourceItem = _DeviceWidget.GetItem("PercentH2Source");
            if (PercentH2SourceItem != null && PercentH2SourceItem.Value != null)
            {
                if (Convert.ToInt16(PercentH2SourceItem.Value) == 0)//Manual
                {
                    _DeviceWidget.EnableItem("DEN_PercentH2");
                }
                else
                {
                    _DeviceWidget.DisableItem("DEN_PercentH2");
                }
            }
        }

        /// <summary>
        /// Hides or Shows External Temperature and LIne Temperature based on the Enable External Temperature value
        /// </summary>
        void HideorShowTemperature()
        {
            // After this exactly one of the two temperature layouts is visible: 0 shows line
            // temperature, any nonzero value shows external temperature; a missing or unread item
            // changes neither.
            DataItem Item = _DeviceWidget.GetItem("EnableExternalTemperatureforGasCalc");
            if (Item != null && Item.Value != null)
            {
                if (Convert.ToInt16(Item.Value) == 0) //Disabled
                {
                    HideOrShowLayout("ExternalTemperatureLayout", false);
                    HideOrShowLayout("LineTemperatureLayout", true);
                }
                else//Enabled
                {
                    HideOrShowLayout("LineTemperatureLayout", false);
                    HideOrShowLayout("ExternalTemperatureLayout", true);
                }                
              
            }
        }

        /// <summary>
        /// Shows or hides the status icon 
        /// </summary>
        /// <param name="dataItemName">Name of the dataitem where the value is retrieved from</param>
        /// <param name="controlname">Control name</param>
        void ShowOrHideStatusIcon(string dataItemName, string controlname)
        {
            // Nothing changes when the item is missing or unread, or the control is missing or not
            // a VariableStatusControl.
            DataItem item = _DeviceWidget.GetItem(dataItemName);
            if (item != null && item.Value != null)
            {
                IProLinkControl control = _DeviceWidget.GetControl(controlname);
                if (control == null) return;

                VariableStatusControl statusControl = control as VariableStatusControl;

                if (statusControl == null)
                {
                    return;
                }
                else
                {
                    // Convert.ToBoolean treats any nonzero number as true, so a flag of 1 or 2
                    // gives Fail and 0 gives Pass.
                    if (Convert.ToBoolean(item.Value))
                    {
                        statusControl.SetStatus(IOStatus.Fail);
                    }
                    else
                    {
                        statusControl.SetStatus(IOStatus.Pass);
                    }
                }
            }
        }

        /// <summary>
        /// Shows or hides the % CO2 status icon based as it has multiple condition
        /// </summary>
        void ShowOrHideCO2StatusIcon()
        {
            // Depends on the DeviceValue of the calculation type; with no device value the icon is
            // left alone.
            DataItem calcTypeItem = _DeviceWidget.GetItem("DEN_GasCompressibilityCalcType");
            if (calcTypeItem != null && calcTypeItem.DeviceValue != null)
            {
                IProLinkControl control = _DeviceWidget.GetControl("DEN_PercentCO2_StatusControl");
                if (control == null) return;

                VariableStatusControl statusControl = control as VariableStatusControl;
                if (statusControl == null)
                {
                    return;
                }
                else
                {
                    //AGA NX-19
                    if (Convert.ToInt16(calcTypeItem.DeviceValue) == 0)
                    {
                        // Type 0 always shows Pass, whatever the flags say, and returns before
                        // reading them.
                        statusControl.SetStatus(IOStatus.Pass);
                        return;
                    }
                    DataItem DEN_PercentCO2OutOfRangeItem = _DeviceWidget.GetItem("DEN_PercentCO2OutOfRange");
                    DataItem DEN__N2_CO2_OutOfRangItem = _DeviceWidget.GetItem("DEN__N2_CO2_OutOfRange");
                    DataItem DEN_PercentH2_N2_CO2_OutOfRangeItem = _DeviceWidget.GetItem("DEN_PercentH2_N2_CO2_OutOfRange");

                    if (DEN_PercentCO2OutOfRangeItem != null && DEN_PercentCO2OutOfRangeItem.Value != null 
                        && DEN__N2_CO2_OutOfRangItem != null && DEN__N2_CO2_OutOfRangItem.Value != null 
                        && DEN_PercentH2_N2_CO2_OutOfRangeItem != null && DEN_PercentH2_N2_CO2_OutOfRangeItem.Value != null)
                    {
                        // Same rule as SetCO2Conditions: any of the three flags equal to 1 gives
                        // Fail, otherwise Pass; a missing or unread flag item leaves the icon
                        // unchanged.
                        if (Convert.ToInt16(DEN_PercentCO2OutOfRangeItem.Value) == 1 || Convert.ToInt16(DEN__N2_CO2_OutOfRangItem.Value) == 1
                           || Convert.ToInt16(DEN_PercentH2_N2_CO2_OutOfRangeItem.Value) == 1)
                        {                            
                            statusControl.SetStatus(IOStatus.Fail);
                        }
                        else
                        {
                            statusControl.SetStatus(IOStatus.Pass);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows or hides the % N2 status icon based as it has multiple condition
        /// </summary>
        void ShowOrHideN2StatusIcon()
        {
            // No calculation type check here, so under type 0 the % N2 icon still reflects its
            // flags.
            IProLinkControl control = _DeviceWidget.GetControl("DEN_PercentN2_StatusControl");
            if (control == null) return;

            VariableStatusControl statusControl = control as VariableStatusControl;
            if (statusControl == null)
            {
                return;
            }
            else
            {
                DataItem DEN_PercentN2OutOfRangeItem = _DeviceWidget.GetItem("DEN_PercentN2OutOfRange");
                DataItem DEN__N2_CO2_OutOfRangItem = _DeviceWidget.GetItem("DEN__N2_CO2_OutOfRange");
                DataItem DEN_PercentH2_N2_CO2_OutOfRangeItem = _DeviceWidget.GetItem("DEN_PercentH2_N2_CO2_OutOfRange");

                if (DEN_PercentN2OutOfRangeItem != null && DEN_PercentN2OutOfRangeItem.Value != null
                    && DEN__N2_CO2_OutOfRangItem != null && DEN__N2_CO2_OutOfRangItem.Value != null
                    && DEN_PercentH2_N2_CO2_OutOfRangeItem != null && DEN_PercentH2_N2_CO2_OutOfRangeItem.Value != null)
                {
                    if (Convert.ToInt16(DEN_PercentN2OutOfRangeItem.Value) == 1 || Convert.ToInt16(DEN__N2_CO2_OutOfRangItem.Value) == 1
                       || Convert.ToInt16(DEN_PercentH2_N2_CO2_OutOfRangeItem.Value) == 1)
                    {
                        statusControl.SetStatus(IOStatus.Fail);
                    }
                    else
                    {
                        statusControl.SetStatus(IOStatus.Pass);
                    }
                }
            }
        }

        /// <summary>
        /// When the method is changed by the user the labels must be changed and corresponding 
        /// values must be hidden in software revision which does not support GasComputedType
        /// </summary>
        void CheckCalculationMethod()
        {
            DataItem calculationMethodItem = _DeviceWidget.GetItem("DEN_GasCompressibilityCalcType");
            // Reads Value, while the % CO2 checks read DeviceValue of the same item; a value
            // outside 0 to 3 changes no layout or text.
            if (calculationMethodItem != null && calculationMethodItem.Value != null)
            {
                //AGA NX-19
                if (Convert.ToInt16(calculationMethodItem.Value) == 0)
                {
                    // Types 0, 1 and 2 share one layout choice: specific gravity shown, calorific
                    // value and relative density hidden.
                    HideOrShowLayout("DEN_GasSGLayout", true);
                    HideOrShowLayout("CalorificValueLayout", false);
                    HideOrShowLayout("RelativeDensityLayout", false);

                    // Type 0 sets no % CO2 description, so that link keeps whichever text was set
                    // before.
                    SetDescriptionLabel("SpecificGravityOutOfRange", "SpecificGravityOutOfRangeAGANX19Description");
                    SetDescriptionLabel("LinePressureOutOfRange", "LinePressureOutOfRangeAGANX19Description");
                    SetDescriptionLabel("LineTemperatureOutOfRange", "LineTemperatureOutOfRangeAGANX19Description");
                    SetDescriptionLabel("DEN_BasePressureOutOfRange", "DEN_BasePressureOutOfRangeAGANX19Description");
                    SetDescriptionLabel("DEN_BaseTemperatureOutOfRange", "BaseTemperatureOutOfRangeAGANX19Description");
                    SetDescriptionLabel("DEN_PercentN2OutOfRange_Screen", "DEN_PercentN2OutOfRangeAGANX19Description");
                }
                else if (Convert.ToInt16(calculationMethodItem.Value) == 1) //AGA NX-19 Mod
                {
                    HideOrShowLayout("DEN_GasSGLayout", true);
                    HideOrShowLayout("CalorificValueLayout", false);
                    HideOrShowLayout("RelativeDensityLayout", false);

                    SetDescriptionLabel("SpecificGravityOutOfRange", "SpecificGravityOutOfRangeAGANX19ModDescription");
                    SetDescriptionLabel("LinePressureOutOfRange", "LinePressureOutOfRangeAGANX19ModDescription");
                    // Type 1 reuses the plain NX-19 texts for line and base temperature and for %
                    // N2.
                    SetDescriptionLabel("LineTemperatureOutOfRange", "LineTemperatureOutOfRangeAGANX19Description");
                    SetDescriptionLabel("DEN_BasePressureOutOfRange", "DEN_BasePressureOutOfRangeAGANX19ModDescription");
                    SetDescriptionLabel("DEN_BaseTemperatureOutOfRange", "BaseTemperatureOutOfRangeAGANX19Description");
                    SetDescriptionLabel("DEN_PercentCO2OutOfRange_Screen", "DEN_PercentCO2OutOfRangeAGANX19ModDescription");
                    SetDescriptionLabel("DEN_PercentN2OutOfRange_Screen", "DEN_PercentN2OutOfRangeAGANX19Description");
                }

                else if (Convert.ToInt16(calculationMethodItem.Value) == 2) //AGANX19 mod/Net
                {
                    HideOrShowLayout("DEN_GasSGLayout", true);
                    HideOrShowLayout("CalorificValueLayout", false);
                    HideOrShowLayout("RelativeDensityLayout", false);

                    SetDescriptionLabel("SpecificGravityOutOfRange", "SpecificGravityOutOfRangeAGANX19Mod3Description");
                    SetDescriptionLabel("LinePressureOutOfRange", "LinePressureOutOfRangeAGANX19Mod3Description");
                    SetDescriptionLabel("LineTemperatureOutOfRange", "LineTemperatureOutOfRangeAGANX19Mod3Description");
                    SetDescriptionLabel("DEN_BasePressureOutOfRange", "DEN_BasePressureOutOfRangeAGANX19Mod3Description");
                    SetDescriptionLabel("DEN_BaseTemperatureOutOfRange", "BaseTemperatureOutOfRangeAGANX19Mod3Description");
                    SetDescriptionLabel("DEN_PercentCO2OutOfRange_Screen", "DEN_PercentCO2OutOfRangeAGANX19Mod3Description");
                    SetDescriptionLabel("DEN_PercentN2OutOfRange_Screen", "DEN_PercentN2OutOfRangeAGANX19Mod3Description");

                }

                else if (Convert.ToInt16(calculationMethodItem.Value) == 3)
                {

                    // Type 3 reverses the layout choice and sets no specific gravity text, since
                    // that layout is hidden.
                    HideOrShowLayout("DEN_GasSGLayout", false);
                    HideOrShowLayout("CalorificValueLayout", true);
                    HideOrShowLayout("RelativeDensityLayout", true);

                    SetDescriptionLabel("LinePressureOutOfRange", "LinePressureOutOfRangeSGERG88Description");
                    SetDescriptionLabel("LineTemperatureOutOfRange", "LineTemperatureOutOfRangeSGERG88Description");
                    SetDescriptionLabel("DEN_BasePressureOutOfRange", "DEN_BasePressureOutOfRangeSGERG88Description");
                    SetDescriptionLabel("DEN_BaseTemperatureOutOfRange", "BaseTemperatureOutOfRangeSGERG88Description");
                    // For type 3 the % CO2 and % N2 texts list each raised flag instead of using
                    // one fixed string.
                    SetCO2DescriptionLabel("DEN_PercentCO2OutOfRange_Screen");
                    SetN2DescriptionLabel("DEN_PercentN2OutOfRange_Screen");
                }
            }
        }
       
        /// <summary>
        /// To Show or Hide the layout
        /// </summary>
        /// <param name="name">Name of the layout</param>
        /// <param name="status">True if it has to be shown and false if it needs to be hidden</param>
        void HideOrShowLayout(string name, bool status)
        {
            // Only a ProLinkStackLayout is affected; a missing control or one of another type is
            // ignored.
            IProLinkControl control = _DeviceWidget.GetControl(name);
            if (control != null)
            {
                ProLinkStackLayout layout = control as ProLinkStackLayout;
                if (layout != null)
                {
                    if (status)
                    {
                        layout.Visible = true;
                    }
                    else
                    {
                        layout.Visible = false;
                    }
                }
            }
        }
        /// <summary>
        /// To set the Description Value
        /// </summary>
        /// <param name="controlName"></param>
        /// <param name="labelName"></param>
        void SetDescriptionLabel(string controlName, string labelName)
        {
            // Overwrites the hyperlink description with the resource string looked up by
            // labelName; a missing or non-hyperlink control is ignored.
            IProLinkControl control = _DeviceWidget.GetControl(controlName);
            if (control != null)
            {
                ProlinkImageHyperlinkData hyperlink = control as ProlinkImageHyperlinkData;
                if (hyperlink != null)
                {
                    hyperlink.Definition.Description = _DeviceWidget.ResourceProvider.GetString(labelName);
                }
            }
        }


        #endregion            
    }
}
