/*
 * Manages the standard and special unit controls on the process measurement configuration screen.
 * After each item read and each user edit, it decides whether the SpecialUnit button is enabled.
 * When the user changes EnableGasStdVolCalcs, it switches between the plain volume flow controls
 * and the gas standard volume controls and enables or disables StdGasWizard.
 */
using System;
using ProLink.MessageBox;

using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public class ProcessMeasurementConfigMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {

        #region Constructor
        public ProcessMeasurementConfigMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {      
        }

        #endregion

        
        #region Overridden Methods

        public override void Initialize()
        {
            base.Initialize();
        }
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            EnableDisableSpecialunitButton();
        }

        /// <summary>
        /// The button is enabled when any relevant unit code equals 253. The mass flow code is
        /// always checked. The volume flow code is checked when EnableGasStdVolCalcs is false, and
        /// the GSV flow code otherwise, including when that item is missing or null. Example: mass
        /// 0, gas calcs true and GSV 253 give enabled; with gas calcs false, only the volume code
        /// counts alongside mass.
        /// </summary>
        private void EnableDisableSpecialunitButton()
        {
            bool enabled = false;
            DataItem item = _DeviceWidget.GetItem("StdOrSpclMassFlowRateUnitCode");
            DataItem item1 = _DeviceWidget.GetItem("EnableGasStdVolCalcs");
            if (item != null && item.Value != null && Convert.ToInt16(item.Value) == 253)
            {
                enabled = true;
            }
            if (item1 != null && item1.Value != null && !Convert.ToBoolean(item1.Value))
            {
                item = _DeviceWidget.GetItem("StdOrSpclVolumeFlowRateUnitCode");
                if (item != null && item.Value != null && Convert.ToInt16(item.Value) == 253)
                {
                    enabled = true;
                }
            }
            else
            {
                item = _DeviceWidget.GetItem("GSVFlowRateUnitCode");
                if (item != null && item.Value != null && Convert.ToInt16(item.Value) == 253)
                {
                    enabled = true;
                }
            }
            // If the SpecialUnit control is missing, the computed state is dropped.
            IProLinkControl itemSpecialunit = _DeviceWidget.GetControl("SpecialUnit");
            if (itemSpecialunit != null)
            {
                if(enabled)
                {
                    _DeviceWidget.EnableControl(itemSpecialunit);
                }
                else
                {
                    _DeviceWidget.DisableControl(itemSpecialunit);
                }               
            }
        }

        /// <summary>
        /// Sets Visible on each named control that is found; unknown names are skipped.
        /// </summary>
        private void ControlVisibility(string[] cntrlList,bool visible)
        {
            foreach (string cntrl in cntrlList)
            {
                IProLinkControl itemSpecialunit = _DeviceWidget.GetControl(cntrl);
                if (itemSpecialunit != null)
                {
                    itemSpecialunit.Visible = visible;
                }
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // The button state is re-evaluated after every user edit, not only for unit code
            // items, because it depends on several items.
            EnableDisableSpecialunitButton();
            if (eventArgs.Item.Name == "EnableGasStdVolCalcs")
            {
                string[] cntrlListToShow = new string[]{                                                
                                            "StdOrSpclVolumeFlowRateUnitCode",                        
                                            "VolumeFlowCutoffForDigitalOutputs"                        
                                           };
                string[] cntrlListToHide = new string[]{
                                                 "GSVDensityForCalculation",                                                
                                                 "GSVFlowRateUnitCode",                         
                                                 "GSVFlowCutOff",                         
                                                 "GasStandardVolume"
                                            };
                IProLinkControl stdGasWizard = _DeviceWidget.GetControl("StdGasWizard");

                // With no StdGasWizard control present, neither the wizard nor any visibility
                // changes.
                if (stdGasWizard != null)
                {
                    // When gas standard volume calculations are turned on, the wizard is enabled,
                    // StdOrSpclVolumeFlowRateUnitCode and VolumeFlowCutoffForDigitalOutputs are
                    // hidden, and the four GSV controls are shown. Turning them off reverses all
                    // three steps.
                    if (Convert.ToBoolean(eventArgs.Item.Value))
                    {
                        stdGasWizard.Enabled = true;
                        // hide show controls
                        ControlVisibility(cntrlListToShow, false);
                        ControlVisibility(cntrlListToHide, true);

                    }
                    else
                    {
                        stdGasWizard.Enabled = false;
                        // hide show controls                        
                        ControlVisibility(cntrlListToShow, true);
                        ControlVisibility(cntrlListToHide, false);

                    }
                }
            }
        }

        #endregion
    }
}
