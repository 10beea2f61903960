/*
 * Drives the discrete-output configuration screen from two events. After a read, it picks which
 * output assignments to inspect from feature flags and device type codes, and shows a shared label
 * when a qualifying output is assigned code 101. The same read may set the I/O wizard's buttons
 * and then shows or hides the per-output groups. During editing, it swaps the On/Off polarity
 * labels of three outputs and updates the same shared label when an assignment changes.
 * ApplyWizardButtonState is a private helper called only from the read path.
 */
using System;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.Controls;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// State lives in the base class and the device; this class holds no fields of its own.
    /// </summary>
    public class ConfigDOProcVarMediator : WidgetMediatorBase, IWidgetMediator
    {
        public ConfigDOProcVarMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        { }

        /// <summary>
        /// Overridden with an empty body and no base call, so whatever subscription setup the base
        /// class would do does not run for this screen.
        /// </summary>
        public override void InitializeSubscription()
        { }

        /// <summary>
        /// Each assignment variable stays null unless its output applies to this device, and a null
        /// assignment never counts toward the shared label.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            DataItem do1Assignment = null;
            DataItem do2Assignment = null;
            DataItem do3Assignment = null;

            // Discrete Output 1 handling 
            if (Device.IsFeatureEnabled("ChannelBDiscreteOutput") || ((Device)Device).Identity.DeviceTypeCode == 65 || ((Device)Device).Identity.DeviceTypeCode == 38 || ((Device)Device).Identity.DeviceTypeCode == 57 || ((Device)Device).Identity.DeviceTypeCode == 59
                || ((Device)Device).Identity.DeviceTypeCode == 22){ 
                // DO1 is read when the ChannelBDiscreteOutput feature is on, or for type codes 65,
                // 38, 57, 59 and 22 regardless of features.
                do1Assignment = _DeviceWidget.GetItem("DiscreteOutput1Assignment");
            }
            // Discrete Output 2 handling 
            if (Device.IsFeatureEnabled("ChannelCDiscreteOutput") || ((Device)Device).Identity.DeviceTypeCode == 65 || ((Device)Device).Identity.DeviceTypeCode == 38 || ((Device)Device).Identity.DeviceTypeCode == 57 || ((Device)Device).Identity.DeviceTypeCode == 59) { 
                // DO2 uses the same type codes without 22, plus the ChannelCDiscreteOutput
                // feature.
                do2Assignment = _DeviceWidget.GetItem("DiscreteOutput2Assignment");
            }
            // Discrete Output 3 handling 
            if (((Device)Device).Identity.DeviceTypeCode == 65)
            {
                // DO3 is read only for type code 65.
                do3Assignment = _DeviceWidget.GetItem("DiscreteOutput3Assignment");
            }

            // Flags default to false, so an output that was not read or has a null value leaves
            // the label hidden.
            bool do1NOC = false;
            bool do2NOC = false;
            bool do3NOC = false;

            // DO1 counts when its assignment is 101 whatever the NOC feature says; DO2 and DO3
            // count only while NOC is off. Example: with NOC enabled, DO1 at 101 shows the label,
            // but DO2 at 101 alone leaves it hidden.
            if (do1Assignment != null && do1Assignment.Value != null && Convert.ToInt32(do1Assignment.Value) == 101) { do1NOC = true; }
            if (!Device.IsFeatureEnabled("NOC") && do2Assignment != null && do2Assignment.Value != null && Convert.ToInt32(do2Assignment.Value) == 101) { do2NOC = true; } // if not NOC feature and assignment value = 101 
            if (!Device.IsFeatureEnabled("NOC") && do3Assignment != null && do3Assignment.Value != null && Convert.ToInt32(do3Assignment.Value) == 101) { do3NOC = true; } // if not NOC feature and assignment value = 101 
            // One shared label covers all three outputs; it is hidden unless at least one flag is
            // set, so a label left from an earlier read is cleared.
            IProLinkControl do3NOCandDO2NOCLabel = _DeviceWidget.GetControl("ConfigIODiscreteOutputsLabel3");
            if (do1NOC || do2NOC || do3NOC) 
                _DeviceWidget.ShowControl(do3NOCandDO2NOCLabel);
            else 
                _DeviceWidget.HideControl(do3NOCandDO2NOCLabel);

            // The three wizard checks use disjoint type codes, so ApplyWizardButtonState runs at
            // most once per read, and only when the named feature set does not match.
            if (((Device)Device).Identity.DeviceTypeCode == 36 ||
                ((Device)Device).Identity.DeviceTypeCode == 38 ||
                ((Device)Device).Identity.DeviceTypeCode == 39 ||
                ((Device)Device).Identity.DeviceTypeCode == 361 ||
                ((Device)Device).Identity.DeviceTypeCode == 41 ||
                ((Device)Device).Identity.DeviceTypeCode == 42)
            {
                // Add Wizard System 
                if (!Device.IsFeatureSetMatch("ChannelCDiscreteInput")) 
                    ApplyWizardButtonState();
            }

            // Add Wizard System 
            if (((Device)Device).Identity.DeviceTypeCode == 52)
            {
                // Type 52 is gated on ChannelBDiscreteInput instead.
                if (!Device.IsFeatureSetMatch("ChannelBDiscreteInput"))
                    ApplyWizardButtonState();
            }

            // Add Wizard System 
            if (((Device)Device).Identity.DeviceTypeCode == 23)
            {
                // Type 23 needs both feature sets to be unmatched.
                if (!Device.IsFeatureSetMatch("ChannelBSecondaryOutput") 
                    && !Device.IsFeatureSetMatch("ChannelBFrequency"))
                    ApplyWizardButtonState();
            }

            // Types 65 and 22 skip the feature-driven DO1/DO2 visibility; 65 gets its own block
            // below, while 22 keeps whatever visibility the widget already has.
            if (((Device)Device).Identity.DeviceTypeCode != 65 
                && ((Device)Device).Identity.DeviceTypeCode != 22)
            {
                // The group and its assignment item are toggled together, so a hidden output never
                // leaves its assignment field visible.
                if (Device.IsFeatureEnabled("ChannelBDiscreteOutput"))
                {
                    _DeviceWidget.ShowGroup("ConfigDO1ProcVarScreenWidget");
                    _DeviceWidget.ShowItem("DiscreteOutput1Assignment");
                }
                else
                {
                    _DeviceWidget.HideGroup("ConfigDO1ProcVarScreenWidget");
                    _DeviceWidget.HideItem("DiscreteOutput1Assignment");
                }
                // DO2 follows ChannelCDiscreteOutput in the same way, independently of DO1.
                if (Device.IsFeatureEnabled("ChannelCDiscreteOutput"))
                {
                    _DeviceWidget.ShowGroup("ConfigDO2ProcVarScreenWidget");
                    _DeviceWidget.ShowItem("DiscreteOutput2Assignment");
                }
                else
                {
                    _DeviceWidget.HideGroup("ConfigDO2ProcVarScreenWidget");
                    _DeviceWidget.HideItem("DiscreteOutput2Assignment");
                }
            }

            if (((Device)Device).Identity.DeviceTypeCode == 65)
            {
                // For type 65, NOC on hides the DO2 and DO3 groups and assignments and shows their
                // flash messages; NOC off reverses all three calls. DO1 is not touched here.
                if (Device.IsFeatureEnabled("NOC"))
                {
                    // ShowOrHideGroups and ShowOrHideItems take the visibility flag first, then
                    // the names it applies to.
                    _DeviceWidget.ShowOrHideGroups(false, "ConfigDO2ProcVarScreenWidget", "ConfigDO3ProcVarScreenWidget");
                    _DeviceWidget.ShowOrHideGroups(true, "DiscreteOutput2FlashMessage", "DiscreteOutput3FlashMessage");
                    _DeviceWidget.ShowOrHideItems(false, "DiscreteOutput2Assignment", "DiscreteOutput3Assignment");
                }
                else
                {
                    _DeviceWidget.ShowOrHideGroups(true, "ConfigDO2ProcVarScreenWidget", "ConfigDO3ProcVarScreenWidget");
                    _DeviceWidget.ShowOrHideGroups(false, "DiscreteOutput2FlashMessage", "DiscreteOutput3FlashMessage");
                    _DeviceWidget.ShowOrHideItems(true, "DiscreteOutput2Assignment", "DiscreteOutput3Assignment");
                }
            }

            // Runs at the end of every read, after all visibility changes, and clears hot items
            // tagged with the source "Screen".
            _DeviceWidget.ClearHotItemsBySource("Screen");
        }

        #region WIZARD SYSTEM METHODS 

        /// <summary>
        /// Looks up the Task2ConfigureIOWizard widget in the device context and sets its buttons.
        /// It does nothing if the widget is missing or is not a WizardWidget.
        /// </summary>
        void ApplyWizardButtonState()
        {
            IDeviceWidget widget = Device.Context.GetWidget("Task2ConfigureIOWizard"); // the widget 
            if (widget != null)
            {
                WizardWidget wizardWidget = widget.Widget as WizardWidget;
                if (wizardWidget != null)
                {
                    // now set the button state 
                    // Please Enter bool nextEnabled, bool backEnabled, bool finishEnabled
                    wizardWidget.SetButtonState(true, false, true);
                }
            }
        }

        #endregion

        /// <summary>
        /// Handles one edited item per call. For each output, the ActiveHigh and ActiveLow items
        /// drive the same DOnPolarityOn/DOnPolarityOff pair in opposite senses, and null values are
        /// ignored. Example: DO2ActiveLow set to true shows DO2PolarityOff and hides DO2PolarityOn.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            if (eventArgs.Item.Name == "DO1ActiveHigh" && eventArgs.Item.Value != null)
            {
                // Convert.ToBoolean throws on a value it cannot convert, before either label
                // changes.
                if (Convert.ToBoolean(eventArgs.Item.Value))
                {
                    IProLinkControl polarityLabel = _DeviceWidget.GetControl("DO1PolarityOff");
                    _DeviceWidget.HideControl(polarityLabel);
                    polarityLabel = _DeviceWidget.GetControl("DO1PolarityOn");
                    _DeviceWidget.ShowControl(polarityLabel);
                }
                else
                {
                    IProLinkControl polarityLabel = _DeviceWidget.GetControl("DO1PolarityOff");
                    _DeviceWidget.ShowControl(polarityLabel);
                    polarityLabel = _DeviceWidget.GetControl("DO1PolarityOn");
                    _DeviceWidget.HideControl(polarityLabel);
                }
            }
            //******************Discrete Output 1:Active low***********************
            if (eventArgs.Item.Name == "DO1ActiveLow" && eventArgs.Item.Value != null)
            {
                if (Convert.ToBoolean(eventArgs.Item.Value))
                {
                    IProLinkControl polarityLabel = _DeviceWidget.GetControl("DO1PolarityOff");
                    _DeviceWidget.ShowControl(polarityLabel);
                    polarityLabel = _DeviceWidget.GetControl("DO1PolarityOn");
                    _DeviceWidget.HideControl(polarityLabel);
                }
                else
                {
                    IProLinkControl polarityLabel = _DeviceWidget.GetControl("DO1PolarityOff");
                    _DeviceWidget.HideControl(polarityLabel);
                    polarityLabel = _DeviceWidget.GetControl("DO1PolarityOn");
                    _DeviceWidget.ShowControl(polarityLabel);
                }
            }

            //******************Discrete Output 2:Active high***********************
            if (eventArgs.Item.Name == "DO2ActiveHigh" && eventArgs.Item.Value != null)
            {
                if (Convert.ToBoolean(eventArgs.Item.Value))
                {
                    IProLinkControl polarityLabel = _DeviceWidget.GetControl("DO2PolarityOff");
                    _DeviceWidget.HideControl(polarityLabel);
                    polarityLabel = _DeviceWidget.GetControl("DO2PolarityOn");
                    _DeviceWidget.ShowControl(polarityLabel);
                }
                else
                {
                    IProLinkControl polarityLabel = _DeviceWidget.GetControl("DO2PolarityOff");
                    _DeviceWidget.ShowControl(polarityLabel);
                    polarityLabel = _DeviceWidget.GetControl("DO2PolarityOn");
                    _DeviceWidget.HideControl(polarityLabel);
                }
            }
            //******************Discrete Output 2:Active low***********************
            if (eventArgs.Item.Name == "DO2ActiveLow" && eventArgs.Item.Value != null)
            {
                if (Convert.ToBoolean(eventArgs.Item.Value))
                {
                    IProLinkControl polarityLabel = _DeviceWidget.GetControl("DO2PolarityOff");
                    _DeviceWidget.ShowControl(polarityLabel);
                    polarityLabel = _DeviceWidget.GetControl("DO2PolarityOn");
                    _DeviceWidget.HideControl(polarityLabel);
                }
                else
                {
                    IProLinkControl polarityLabel = _DeviceWidget.GetControl("DO2PolarityOff");
                    _DeviceWidget.HideControl(polarityLabel);
                    polarityLabel = _DeviceWidget.GetControl("DO2PolarityOn");
                    _DeviceWidget.ShowControl(polarityLabel);
                }
            }

            //******************Discrete Output 3:Active high***********************
            if (eventArgs.Item.Name == "DO3ActiveHigh" && eventArgs.Item.Value != null)
            {
                // Output 3 follows the same pattern with the DO3 label pair.
                if (Convert.ToBoolean(eventArgs.Item.Value))
                {
                    IProLinkControl polarityLabel = _DeviceWidget.GetControl("DO3PolarityOff");
                    _DeviceWidget.HideControl(polarityLabel);
                    polarityLabel = _DeviceWidget.GetControl("DO3PolarityOn");
                    _DeviceWidget.ShowControl(polarityLabel);
                }
                else
                {
                    IProLinkControl polarityLabel = _DeviceWidget.GetControl("DO3PolarityOff");
                    _DeviceWidget.ShowControl(polarityLabel);
                    polarityLabel = _DeviceWidget.GetControl("DO3PolarityOn");
                    _DeviceWidget.HideControl(polarityLabel);
                }
            }
            //******************Discrete Output 3:Active low***********************
            if (eventArgs.Item.Name == "DO3ActiveLow" && eventArgs.Item.Value != null)
            {
                if (Convert.ToBoolean(eventArgs.Item.Value))
                {
                    IProLinkControl polarityLabel = _DeviceWidget.GetControl("DO3PolarityOff");
                    _DeviceWidget.ShowControl(polarityLabel);
                    polarityLabel = _DeviceWidget.GetControl("DO3PolarityOn");
                    _DeviceWidget.HideControl(polarityLabel);
                }
                else
                {
                    IProLinkControl polarityLabel = _DeviceWidget.GetControl("DO3PolarityOff");
                    _DeviceWidget.HideControl(polarityLabel);
                    polarityLabel = _DeviceWidget.GetControl("DO3PolarityOn");
                    _DeviceWidget.ShowControl(polarityLabel);
                }
            }
            #region diffrent channels add pop up
            // If any of the three assignments is set to 101, the shared label is shown; any other
            // value hides it, without the NOC check the read path applies. There is no null guard
            // here: Convert.ToInt32 turns null into 0, which hides the label.
            if (eventArgs.Item.Name == "DiscreteOutput1Assignment" || eventArgs.Item.Name == "DiscreteOutput2Assignment" || eventArgs.Item.Name == "DiscreteOutput3Assignment")
            {
                
                IProLinkControl NOC_OCPopup = _DeviceWidget.GetControl("ConfigIODiscreteOutputsLabel3");
                // Example: changing DiscreteOutput3Assignment from 101 to any other code hides the
                // label even if DO1 is still at 101, since only the edited item is checked.
                if (Convert.ToInt32(eventArgs.Item.Value) == 101)
                {
                    _DeviceWidget.ShowControl(NOC_OCPopup);
                }
                else
                {
                    _DeviceWidget.HideControl(NOC_OCPopup);
                }
            }
            #endregion
        }
    }
}
