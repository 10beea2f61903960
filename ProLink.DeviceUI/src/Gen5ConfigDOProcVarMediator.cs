/*
 * Handles the discrete-output configuration screen using feature flags alone, with no device type
 * codes. After a read, it picks which of three output assignments to inspect and shows a shared
 * label when a qualifying one is set to 101. The same read may set the I/O wizard's buttons, and
 * it shows either the DO2/DO3 groups or their flash messages depending on the NOC feature. During
 * editing, it swaps each output's On/Off polarity labels and updates the shared label when an
 * assignment changes.
 */
using System;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.Controls;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Holds no fields; reads and writes go through the inherited Device and _DeviceWidget.
    /// </summary>
    public class Gen5ConfigDOProcVarMediator : WidgetMediatorBase, IWidgetMediator
    {
        public Gen5ConfigDOProcVarMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        { }

        /// <summary>
        /// Base handling runs before this method's own logic. Each assignment variable stays null
        /// unless a matching feature is enabled, and a null assignment never counts toward the
        /// shared label.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            DataItem do1Assignment = null;
            DataItem do2Assignment = null;
            DataItem do3Assignment = null;

            // Discrete Output 1 handling  
            if (Device.IsFeatureEnabled("ChannelBDiscreteOutput")){       
                // DO1 is read only when ChannelBDiscreteOutput is enabled.
                do1Assignment = _DeviceWidget.GetItem("DiscreteOutput1Assignment");
            }
            // Discrete Output 2 handling  
            if (Device.IsFeatureEnabled("ChannelCSecondaryDiscreteOutput")
                || Device.IsFeatureEnabled("IsChannelCDiscreteOutput")
                || Device.IsFeatureEnabled("IsChannelASecondaryDiscreteOutput"))
            {            
                // Any one of three features makes DO2 eligible.
                do2Assignment = _DeviceWidget.GetItem("DiscreteOutput2Assignment");
            }
            // Discrete Output 3 handling  
            if (Device.IsFeatureEnabled("ChannelDTertiaryDiscreteOutput") ||
                Device.IsFeatureEnabled("IsChannelDSecondaryDiscreteOutput"))
            {
                // DO3 needs either of two features.
                do3Assignment = _DeviceWidget.GetItem("DiscreteOutput3Assignment");
            }

            // Flags default to false, so an output that was not read or has a null value leaves
            // the label hidden.
            bool do1NOC = false;
            bool do2NOC = false;
            bool do3NOC = false;

            // DO1 at 101 counts even when NOC is on; DO2 and DO3 count only while NOC is off.
            // Example: with NOC off and DO3 at 101 the label shows; with NOC on and only DO3 at
            // 101 it stays hidden.
            if (do1Assignment != null && do1Assignment.Value != null && Convert.ToInt32(do1Assignment.Value) == 101) { do1NOC = true; }
            if (!Device.IsFeatureEnabled("NOC") && do2Assignment != null && do2Assignment.Value != null && Convert.ToInt32(do2Assignment.Value) == 101) { do2NOC = true; } // if not NOC feature and assignment value = 101 
            if (!Device.IsFeatureEnabled("NOC") && do3Assignment != null && do3Assignment.Value != null && Convert.ToInt32(do3Assignment.Value) == 101) { do3NOC = true; } // if not NOC feature and assignment value = 101 
            // The label is hidden whenever no flag is set, so each read resets it from the current
            // values.
            IProLinkControl do3NOCandDO2NOCLabel = _DeviceWidget.GetControl("ConfigIODiscreteOutputsLabel3");
            if (do1NOC || do2NOC || do3NOC)
                _DeviceWidget.ShowControl(do3NOCandDO2NOCLabel);
            else
                _DeviceWidget.HideControl(do3NOCandDO2NOCLabel); 

            // Add Wizard System 
            if (!Device.IsFeatureSetMatch("IsChannelCDiscreteInput")
                && !Device.IsFeatureSetMatch("IsChannelDSecondaryDiscreteInput") 
                && !Device.IsFeatureSetMatch("IsChannelDPrimaryInput") 
                && !Device.IsFeatureSetMatch("IsChannelDFrequencyInput") 
                && !Device.IsFeatureSetMatch("IsChannelBDiscreteIntput"))
                ApplyWizardButtonState();

            // The wizard check just above runs ApplyWizardButtonState only when none of the five
            // listed feature sets match. Unlike the type-code version, the NOC switch here applies
            // to every device: NOC on hides the DO2/DO3 groups and assignment items and shows
            // their flash messages, and NOC off reverses this. DO1 visibility is never changed.
            if (Device.IsFeatureEnabled("NOC"))
            {
                // ShowOrHideGroups and ShowOrHideItems take the visibility flag first, then the
                // names it applies to.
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

            // Runs last on every read, after all visibility changes, and clears hot items tagged
            // with the source "Screen".
            _DeviceWidget.ClearHotItemsBySource("Screen");
        }

        #region WIZARD SYSTEM METHODS 

        /// <summary>
        /// Finds Task2ConfigureIOWizard in the device context and does nothing if it is missing or
        /// is not a WizardWidget. Otherwise it enables Next and Finish and disables Back.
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
        /// Handles one edited item per call. Each output's ActiveHigh and ActiveLow items drive the
        /// same DOnPolarityOn/DOnPolarityOff pair in opposite senses, and null values are ignored.
        /// Example: DO1ActiveHigh set to false shows DO1PolarityOff and hides DO1PolarityOn.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            if (eventArgs.Item.Name == "DO1ActiveHigh" && eventArgs.Item.Value != null)
            {
                // Convert.ToBoolean throws on an unconvertible value before either label is
                // touched.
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
                // True shows DO1PolarityOff; false shows DO1PolarityOn.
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
                // Output 2 repeats the pattern with the DO2 label pair.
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
                // True shows DO2PolarityOff; false shows DO2PolarityOn.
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
                // Output 3 repeats the pattern with the DO3 label pair.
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
            // Only the edited assignment is checked, without the NOC condition used after a read.
            // A value of 101 shows the shared label and anything else hides it, even if another
            // output is still at 101. A null value converts to 0 and so hides the label.
            if (eventArgs.Item.Name == "DiscreteOutput1Assignment" || eventArgs.Item.Name == "DiscreteOutput2Assignment" || eventArgs.Item.Name == "DiscreteOutput3Assignment")
            {

                // The control is looked up again on each change rather than cached.
                IProLinkControl NOC_OCPopup = _DeviceWidget.GetControl("ConfigIODiscreteOutputsLabel3");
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
