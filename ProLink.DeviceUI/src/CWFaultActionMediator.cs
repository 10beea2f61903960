/*
 * Drives the fault-action pages of a device configuration widget. Three mediators react to two
 * events from WidgetMediatorBase: AfterReadItems, once values have been read from the device, and
 * UserValueChanged, when the user edits an item. The two frequency-output mediators enable or
 * disable a single fault-setting item from a fault code or option. They also lock the fault-action
 * wizard's buttons on some device types. The mA-output mediator copies one device setting per
 * channel into an up-scale and a down-scale item and shows one of them. It fills in a default
 * level per device type, and writes edits back to the device item, marking it hot when it differs
 * from the device value.
 */
using System;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.Controls;
using GALRAVIO.Device;
using System.Windows.Controls;
using System.Windows;
using ProLink.Infrastructure;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Mediator for the first frequency output's fault page; all state lives in the shared
    /// _DeviceWidget and Device from the base class.
    /// </summary>
    class CWFOFaultActionMediator : WidgetMediatorBase
    {
        public CWFOFaultActionMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name,dataConfiguration,widgetDefinition)
        {
            
        }
        /// <summary>
        /// Lets the base class finish its read handling first, so the items and fault code checked
        /// below already hold the values just read.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // Only the device types listed here, plus any Gen5 device, can have the wizard buttons
            // changed; other devices skip straight to the fault-code check.
            if (Device.IsGen5Device || Device.Identity.DeviceTypeCode == DeviceTypeCodes.F600 || Device.Identity.DeviceTypeCode == DeviceTypeCodes.F500 || Device.Identity.DeviceTypeCode == DeviceTypeCodes.F300 || Device.Identity.DeviceTypeCode == DeviceTypeCodes.F200 )
            {
                // Locks the wizard only on the widget named CWFaultActionFO, and only when none of
                // the three channel feature sets match.
                if (_DeviceWidget.Name == "CWFaultActionFO" && !Device.IsFeatureSetMatch("IsChannelAPrimarymAOutput") && !Device.IsFeatureSetMatch("IsChannelBSecondaryOutput") && !Device.IsFeatureSetMatch("IsChannelCTertiaryOutput"))
                {
                    // Runs again after every read, so the button state is re-applied each time the
                    // page is refreshed from the device.
                    ApplyWizardButtonState();
                }
            }
            // The fault code decides whether FrequencyOutputFault can be edited: codes 1, 3 and 4
            // disable it, and every other value, such as 0 or 2, enables it.
            DataItem item =_DeviceWidget.GetItem("FrequencyOutputFaultCode");
            // Convert.ToInt32 turns a null value into 0, so an item with no value falls into the
            // enable branch.
            if (Convert.ToInt32(item.Value) == 3 || Convert.ToInt32(item.Value) == 4 || Convert.ToInt32(item.Value) == 1)
                _DeviceWidget.DisableItem("FrequencyOutputFault");
            else
                _DeviceWidget.EnableItem("FrequencyOutputFault");
           
        }
        /// <summary>
        /// Finds the wizard widget by name in the device context and passes false, true, false to
        /// its SetButtonState. It quietly does nothing if no widget has that name or if it is not a
        /// WizardWidget.
        /// </summary>
        public void ApplyWizardButtonState()
        {
            //Disable next button
            IDeviceWidget wizardWidget = this.Device.Context.GetWidget("Task4ConfigureFaultActionWizard");
            if (wizardWidget != null)
            {
                WizardWidget wizard = wizardWidget.Widget as WizardWidget;
                if (wizard != null)
                {
                    wizard.SetButtonState(false, true, false);
                }
            }
        }
        /// <summary>
        /// Each branch acts only when the named option turns true. A change to false does nothing,
        /// so when the user moves between options the newly selected one sets the state.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // Selecting Upscale is the only choice that makes FrequencyOutputFault editable; the
            // three branches below all disable it.
            if (eventArgs.Item.Name == "FOUpscale" && Convert.ToBoolean(eventArgs.Item.Value))
            {
                _DeviceWidget.EnableItem("FrequencyOutputFault");
            }
            if (eventArgs.Item.Name == "FODownscale" && Convert.ToBoolean(eventArgs.Item.Value))
            {
                _DeviceWidget.DisableItem("FrequencyOutputFault");
            }
            if (eventArgs.Item.Name == "FOInternalZero" && Convert.ToBoolean(eventArgs.Item.Value))
            {

                _DeviceWidget.DisableItem("FrequencyOutputFault");
            }
            if (eventArgs.Item.Name == "FONone" && Convert.ToBoolean(eventArgs.Item.Value))
            {
                 _DeviceWidget.DisableItem("FrequencyOutputFault");
            }
        }
    }

    /// <summary>
    /// Same logic as the first frequency-output mediator, applied to the second frequency output
    /// with its own item names.
    /// </summary>
    class CWFO2FaultActionMediator : WidgetMediatorBase
    {
        public CWFO2FaultActionMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            if (Device.IsGen5Device || Device.Identity.DeviceTypeCode == DeviceTypeCodes.F600 || Device.Identity.DeviceTypeCode == DeviceTypeCodes.F500 || Device.Identity.DeviceTypeCode == DeviceTypeCodes.F300 || Device.Identity.DeviceTypeCode == DeviceTypeCodes.F200)
            {
                // Adds two frequency-channel features to the three checked by the first mediator.
                // The wizard is locked only on CWFaultActionFO2, and only when all five features
                // fail to match.
                if (_DeviceWidget.Name == "CWFaultActionFO2" && !Device.IsFeatureSetMatch("IsChannelAPrimarymAOutput") && !Device.IsFeatureSetMatch("IsChannelBSecondaryOutput") && !Device.IsFeatureSetMatch("IsChannelCTertiaryOutput") && !Device.IsFeatureSetMatch("IsChannelCFrequency") && !Device.IsFeatureSetMatch("ChannelBFrequencyOutput"))
                {
                    ApplyWizardButtonState();
                }
            }
            // This fault code is held in FO2FaultIndication rather than a FaultCode item.
            DataItem item = _DeviceWidget.GetItem("FO2FaultIndication");
            // A missing item or a null value goes to the enable branch. Otherwise codes 1, 3 and 4
            // disable FO2FaultSetting; for example, code 0 enables it.
            if (item != null && item.Value !=null && (Convert.ToInt32(item.Value) == 3 || Convert.ToInt32(item.Value) == 4 || Convert.ToInt32(item.Value) == 1))
                _DeviceWidget.DisableItem("FO2FaultSetting");
            else
                _DeviceWidget.EnableItem("FO2FaultSetting");
        }
        /// <summary>
        /// Identical to the first mediator's method: it looks up the wizard by name and silently
        /// skips when the wizard is absent or of another type.
        /// </summary>
        public void ApplyWizardButtonState()
        {
            //Disable next button
            IDeviceWidget wizardWidget = this.Device.Context.GetWidget("Task4ConfigureFaultActionWizard");
            if (wizardWidget != null)
            {
                WizardWidget wizard = wizardWidget.Widget as WizardWidget;
                if (wizard != null)
                {
                    wizard.SetButtonState(false, true, false);
                }
            }
        }
        /// <summary>
        /// Maps the four secondary options onto FO2FaultSetting in the same way as the first
        /// mediator: only an option turning true acts, and only SecondaryFOUpscale enables the
        /// setting.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "SecondaryFOUpscale" && Convert.ToBoolean(eventArgs.Item.Value))
            {
                _DeviceWidget.EnableItem("FO2FaultSetting");

            }
            if (eventArgs.Item.Name == "SecondaryFODownscale" && Convert.ToBoolean(eventArgs.Item.Value))
            {
                _DeviceWidget.DisableItem("FO2FaultSetting");
            }
            if (eventArgs.Item.Name == "SecondaryFOInternalZero" && Convert.ToBoolean(eventArgs.Item.Value))
            {

                _DeviceWidget.DisableItem("FO2FaultSetting");
            }
            if (eventArgs.Item.Name == "SecondaryFONone" && Convert.ToBoolean(eventArgs.Item.Value))
            {
                _DeviceWidget.DisableItem("FO2FaultSetting");
            }
        }
    }

    /// <summary>
    /// Mediator for the primary, secondary and tertiary mA outputs. For each channel, the single
    /// device fault setting is shown through an up-scale item and a down-scale item. The fault code
    /// or option chosen decides which of the two is visible.
    /// </summary>
    class CWFaultActionMediator : WidgetMediatorBase
    {
        public CWFaultActionMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name,dataConfiguration,widgetDefinition)
        {
            
        }

      
        /// <summary>
        /// Order matters: copy the device values, clear the hot flags, set visibility from the
        /// fault codes, then show or hide the channel groups.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            DataItem item = _DeviceWidget.GetItem("PrimaryMaOutputFaultSetting");
            // Copies the device's value, not the pending user value, into both the up-scale and
            // the down-scale item. For example, a device setting of 22 makes both items show 22,
            // whichever one is visible.
            if (item!=null  && item.DeviceValue!=null)
            {
                _DeviceWidget.SetUserValue("PrimaryMaOutputUpScaleFaultSetting", item.DeviceValue);
                _DeviceWidget.SetUserValue("PrimaryMaOutputDownScaleFaultSetting", item.DeviceValue);
                // Collapses the status indicator on both copies, because they have just been
                // filled from the device.
                SetStatus("PrimaryMaOutputUpScaleFaultSetting");
                SetStatus("PrimaryMaOutputDownScaleFaultSetting");
            }

            // Same copy for the secondary channel, read from SecondaryMaOutputFaultSetting.
            DataItem secondarymaitem = _DeviceWidget.GetItem("SecondaryMaOutputFaultSetting");
            if (secondarymaitem != null && secondarymaitem.DeviceValue != null)
            {
                _DeviceWidget.SetUserValue("SecondaryMaOutputUpScaleFaultSetting", secondarymaitem.DeviceValue);
                _DeviceWidget.SetUserValue("SecondaryMaOutputDownScaleFaultSetting", secondarymaitem.DeviceValue);
                SetStatus("SecondaryMaOutputUpScaleFaultSetting");
                SetStatus("SecondaryMaOutputDownScaleFaultSetting");
            }

            // The tertiary source item is named TertiaryMAOFaultSetting, unlike the other two
            // channels.
            DataItem tertiarymaitem = _DeviceWidget.GetItem("TertiaryMAOFaultSetting");
            if (tertiarymaitem != null && tertiarymaitem.DeviceValue != null)
            {
                _DeviceWidget.SetUserValue("TertiaryMaOutputUpScaleFaultSetting", tertiarymaitem.DeviceValue);
                _DeviceWidget.SetUserValue("TertiaryMaOutputDownScaleFaultSetting", tertiarymaitem.DeviceValue);
                SetStatus("TertiaryMaOutputUpScaleFaultSetting");
                SetStatus("TertiaryMaOutputDownScaleFaultSetting");
            }
            // Clears the hot flags after the copies, so the page starts with no item marked as
            // differing from the device.
            _DeviceWidget.ClearAllHotItems();
            EnableDisableControls();
            // First decision on the MAO2 group: shown if ChannelBSecondaryOutput is enabled or the
            // device is one of the four listed types.
            if (Device.IsFeatureEnabled("ChannelBSecondaryOutput") || Device.Identity.DeviceTypeCode == DeviceTypeCodes.D600 || Device.Identity.DeviceTypeCode == DeviceTypeCodes.H700 || Device.Identity.DeviceTypeCode == DeviceTypeCodes.H300 || Device.Identity.DeviceTypeCode == DeviceTypeCodes.H200)
            {
                _DeviceWidget.ShowGroup("MAO2");
            }
            else
            {
                _DeviceWidget.HideGroup("MAO2");
            }
            // For Gen5, F600 and F500 devices this block runs after the one above and decides MAO2
            // again from IsChannelBSecondaryOutput, so this later choice is the one that stands.
            // For example, a Gen5 device with only ChannelBSecondaryOutput enabled ends with MAO2
            // hidden. MAO3 is shown or hidden only here; on other devices it is left as it was.
            if (Device.IsGen5Device || Device.Identity.DeviceTypeCode == DeviceTypeCodes.F600 || Device.Identity.DeviceTypeCode == DeviceTypeCodes.F500)
            {
                if (Device.IsFeatureEnabled("IsChannelCTertiaryOutput"))
                {
                    _DeviceWidget.ShowGroup("MAO3");
                }
                else
                {
                    _DeviceWidget.HideGroup("MAO3");
                }

                if (Device.IsFeatureEnabled("IsChannelBSecondaryOutput"))
                {
                    _DeviceWidget.ShowGroup("MAO2");
                }
                else
                {
                    _DeviceWidget.HideGroup("MAO2");
                }
            }
        }
        /// <summary>
        /// Hides the status marker of a text control; controls that are missing or of another type
        /// are skipped.
        /// </summary>
        private void SetStatus(string name)
        {
            TextControl text = _DeviceWidget.GetControl(name) as TextControl;
            if (text != null)
            {
                text.SetStatusVisibility(Visibility.Collapsed);
            }
        }
        /// <summary>
        /// Sets visibility from each channel's fault code. Code 0 shows the up-scale setting and
        /// the MAO2FaultCode item, code 1 shows the down-scale setting and the MAO3FaultCode item,
        /// and any other code hides all four. Item suffixes are none for the primary channel, 1 for
        /// the secondary and 2 for the tertiary.
        /// </summary>
        private void EnableDisableControls()
        {
            DataItem primary = _DeviceWidget.GetItem("PrimaryOutputFaultCode");
            // Only the item is null-checked here; a null value converts to 0 and so takes the
            // upscale branch.
            if (primary != null)
            {
                if (Convert.ToInt32(primary.Value) == 0) // upscale
                {
                    _DeviceWidget.ShoworHideVisibilityItem("PrimaryMaOutputUpScaleFaultSetting", true);
                    _DeviceWidget.ShoworHideVisibilityItem("PrimaryMaOutputDownScaleFaultSetting", false);
                    _DeviceWidget.ShoworHideVisibilityItem("MAO2FaultCode", true);
                    _DeviceWidget.ShoworHideVisibilityItem("MAO3FaultCode", false);
                }
                else if (Convert.ToInt32(primary.Value) == 1) // downscale
                {
                    _DeviceWidget.ShoworHideVisibilityItem("PrimaryMaOutputUpScaleFaultSetting", false);
                    _DeviceWidget.ShoworHideVisibilityItem("PrimaryMaOutputDownScaleFaultSetting", true);
                    _DeviceWidget.ShoworHideVisibilityItem("MAO2FaultCode", false);
                    _DeviceWidget.ShoworHideVisibilityItem("MAO3FaultCode", true);
                }
                else
                {
                    _DeviceWidget.ShoworHideVisibilityItem("PrimaryMaOutputUpScaleFaultSetting", false);
                    _DeviceWidget.ShoworHideVisibilityItem("PrimaryMaOutputDownScaleFaultSetting", false);
                    _DeviceWidget.ShoworHideVisibilityItem("MAO2FaultCode", false);
                    _DeviceWidget.ShoworHideVisibilityItem("MAO3FaultCode", false);
                }
            }
            DataItem secondary = _DeviceWidget.GetItem("SecondaryOutputFaultCode");
            // The secondary and tertiary channels also skip a null value and leave their
            // visibility as it was.
            if (secondary != null && secondary.Value != null)
            {
                if (Convert.ToInt32(secondary.Value) == 0) // upscale
                {
                    _DeviceWidget.ShoworHideVisibilityItem("SecondaryMaOutputUpScaleFaultSetting", true);
                    _DeviceWidget.ShoworHideVisibilityItem("SecondaryMaOutputDownScaleFaultSetting", false);
                    _DeviceWidget.ShoworHideVisibilityItem("MAO2FaultCode1", true);
                    _DeviceWidget.ShoworHideVisibilityItem("MAO3FaultCode1", false);
                }
                else if (Convert.ToInt32(secondary.Value) == 1) // downscale
                {
                    _DeviceWidget.ShoworHideVisibilityItem("SecondaryMaOutputUpScaleFaultSetting", false);
                    _DeviceWidget.ShoworHideVisibilityItem("SecondaryMaOutputDownScaleFaultSetting", true);
                    _DeviceWidget.ShoworHideVisibilityItem("MAO2FaultCode1", false);
                    _DeviceWidget.ShoworHideVisibilityItem("MAO3FaultCode1", true);
                }
                else
                {
                    _DeviceWidget.ShoworHideVisibilityItem("SecondaryMaOutputUpScaleFaultSetting", false);
                    _DeviceWidget.ShoworHideVisibilityItem("SecondaryMaOutputDownScaleFaultSetting", false);
                    _DeviceWidget.ShoworHideVisibilityItem("MAO2FaultCode1", false);
                    _DeviceWidget.ShoworHideVisibilityItem("MAO3FaultCode1", false);
                }
            }
            // The tertiary code is read from TertiaryMAOFaultIndication rather than a FaultCode
            // item.
            DataItem tertiary = _DeviceWidget.GetItem("TertiaryMAOFaultIndication");
            if (tertiary != null && tertiary.Value != null)
            {
                if (Convert.ToInt32(tertiary.Value) == 0) // upscale
                {
                    _DeviceWidget.ShoworHideVisibilityItem("TertiaryMaOutputUpScaleFaultSetting", true);
                    _DeviceWidget.ShoworHideVisibilityItem("TertiaryMaOutputDownScaleFaultSetting", false);
                    _DeviceWidget.ShoworHideVisibilityItem("MAO2FaultCode2", true);
                    _DeviceWidget.ShoworHideVisibilityItem("MAO3FaultCode2", false);
                }
                else if (Convert.ToInt32(tertiary.Value) == 1) // downscale
                {
                    _DeviceWidget.ShoworHideVisibilityItem("TertiaryMaOutputUpScaleFaultSetting", false);
                    _DeviceWidget.ShoworHideVisibilityItem("TertiaryMaOutputDownScaleFaultSetting", true);
                    _DeviceWidget.ShoworHideVisibilityItem("MAO2FaultCode2", false);
                    _DeviceWidget.ShoworHideVisibilityItem("MAO3FaultCode2", true);
                }
                else
                {
                    _DeviceWidget.ShoworHideVisibilityItem("TertiaryMaOutputUpScaleFaultSetting", false);
                    _DeviceWidget.ShoworHideVisibilityItem("TertiaryMaOutputDownScaleFaultSetting", false);
                    _DeviceWidget.ShoworHideVisibilityItem("MAO2FaultCode2", false);
                    _DeviceWidget.ShoworHideVisibilityItem("MAO3FaultCode2", false);
                }
            }
        }

        /// <summary>
        /// Handles the option items for each channel. Each handler shows the same items as
        /// EnableDisableControls would for the matching code, then writes a default level into both
        /// the up-scale and the down-scale setting. Edits to those settings are then written back
        /// to the channel's device item.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            DataItem primupscale = _DeviceWidget.GetItem("Upscale");
            DataItem primdownscale = _DeviceWidget.GetItem("Downscale");

            // Upscale acts only when it turns true; the default level written depends on the
            // device type.
            if (eventArgs.Item.Name == "Upscale" && Convert.ToBoolean(eventArgs.Item.Value))
            {
                _DeviceWidget.ShoworHideVisibilityItem("PrimaryMaOutputUpScaleFaultSetting", true);
                _DeviceWidget.ShoworHideVisibilityItem("PrimaryMaOutputDownScaleFaultSetting", false);
                _DeviceWidget.ShoworHideVisibilityItem("MAO2FaultCode", true);
                _DeviceWidget.ShoworHideVisibilityItem("MAO3FaultCode", false);
                // CMF400 gets 21 and every other type gets 22, written to both copies so they stay
                // equal.
                if (Device.Identity.DeviceTypeCode == DeviceTypeCodes.CMF400)
                {
                    _DeviceWidget.SetValue("PrimaryMaOutputUpScaleFaultSetting", 21);
                    _DeviceWidget.SetValue("PrimaryMaOutputDownScaleFaultSetting", 21);
                }
                else
                {
                    _DeviceWidget.SetValue("PrimaryMaOutputUpScaleFaultSetting", 22);
                    _DeviceWidget.SetValue("PrimaryMaOutputDownScaleFaultSetting", 22);
                }

            }
            // Downscale defaults by type: CMF100 gets 11.5, D600 gets 3.6, and all other types get
            // 3.2.
            if (eventArgs.Item.Name == "Downscale" && Convert.ToBoolean(eventArgs.Item.Value))
            {
                _DeviceWidget.ShoworHideVisibilityItem("PrimaryMaOutputUpScaleFaultSetting", false);
                _DeviceWidget.ShoworHideVisibilityItem("PrimaryMaOutputDownScaleFaultSetting", true);

                _DeviceWidget.ShoworHideVisibilityItem("MAO2FaultCode", false);
                _DeviceWidget.ShoworHideVisibilityItem("MAO3FaultCode", true);
                if (Device.Identity.DeviceTypeCode == DeviceTypeCodes.CMF100)
                {
                    _DeviceWidget.SetValue("PrimaryMaOutputUpScaleFaultSetting", 11.5);
                    _DeviceWidget.SetValue("PrimaryMaOutputDownScaleFaultSetting", 11.5);
                }
                else if (Device.Identity.DeviceTypeCode == DeviceTypeCodes.D600)
                {
                    _DeviceWidget.SetValue("PrimaryMaOutputUpScaleFaultSetting", 3.6);
                    _DeviceWidget.SetValue("PrimaryMaOutputDownScaleFaultSetting", 3.6);
                }
                else
                {
                    _DeviceWidget.SetValue("PrimaryMaOutputUpScaleFaultSetting", 3.2);
                    _DeviceWidget.SetValue("PrimaryMaOutputDownScaleFaultSetting", 3.2);

                }
                           }
            // These three options hide all four primary items on any change, without checking
            // whether the option turned true.
            if (eventArgs.Item.Name == "InternalZero" || eventArgs.Item.Name == "LastMeasuredValue" || eventArgs.Item.Name == "PrimaryNone")
            {

                _DeviceWidget.ShoworHideVisibilityItem("PrimaryMaOutputUpScaleFaultSetting", false);
                _DeviceWidget.ShoworHideVisibilityItem("PrimaryMaOutputDownScaleFaultSetting", false);
                _DeviceWidget.ShoworHideVisibilityItem("MAO2FaultCode", false);
                _DeviceWidget.ShoworHideVisibilityItem("MAO3FaultCode", false);
            }

            DataItem secondaryupscale = _DeviceWidget.GetItem("SecondaryDownscale");
            DataItem secondarydownscale = _DeviceWidget.GetItem("SecondaryUpscale");

            // Writes 22 to both copies first and then overwrites them with 21 on CMF400, so CMF400
            // ends at 21 and every other type at 22.
            if (eventArgs.Item.Name == "SecondaryUpscale" && Convert.ToBoolean(eventArgs.Item.Value))
            {
                _DeviceWidget.ShoworHideVisibilityItem("SecondaryMaOutputUpScaleFaultSetting", true);
                _DeviceWidget.ShoworHideVisibilityItem("SecondaryMaOutputDownScaleFaultSetting", false);
                _DeviceWidget.ShoworHideVisibilityItem("MAO2FaultCode1", true);
                _DeviceWidget.ShoworHideVisibilityItem("MAO3FaultCode1", false);
                //Set Upscale Fault Indication to 22mA
                _DeviceWidget.SetValue("SecondaryMaOutputUpScaleFaultSetting", 22);
                _DeviceWidget.SetValue("SecondaryMaOutputDownScaleFaultSetting", 22);
                if (Device.Identity.DeviceTypeCode == DeviceTypeCodes.CMF400)
                {
                    _DeviceWidget.SetValue("SecondaryMaOutputUpScaleFaultSetting", 21);
                    _DeviceWidget.SetValue("SecondaryMaOutputDownScaleFaultSetting", 21);
                }
            }
            // Same device-type defaults as the primary Downscale branch.
            if (eventArgs.Item.Name == "SecondaryDownscale" && Convert.ToBoolean(eventArgs.Item.Value))
            {
                _DeviceWidget.ShoworHideVisibilityItem("SecondaryMaOutputUpScaleFaultSetting", false);
                _DeviceWidget.ShoworHideVisibilityItem("SecondaryMaOutputDownScaleFaultSetting", true);

                _DeviceWidget.ShoworHideVisibilityItem("MAO2FaultCode1", false);
                _DeviceWidget.ShoworHideVisibilityItem("MAO3FaultCode1", true);
                if (Device.Identity.DeviceTypeCode == DeviceTypeCodes.CMF100)
                {
                    _DeviceWidget.SetValue("SecondaryMaOutputUpScaleFaultSetting", 11.5);
                    _DeviceWidget.SetValue("SecondaryMaOutputDownScaleFaultSetting", 11.5);
                }
                else if (Device.Identity.DeviceTypeCode == DeviceTypeCodes.D600)
                {
                    _DeviceWidget.SetValue("SecondaryMaOutputUpScaleFaultSetting", 3.6);
                    _DeviceWidget.SetValue("SecondaryMaOutputDownScaleFaultSetting", 3.6);

                }
                else
                {
                    _DeviceWidget.SetValue("SecondaryMaOutputUpScaleFaultSetting", 3.2);
                    _DeviceWidget.SetValue("SecondaryMaOutputDownScaleFaultSetting", 3.2);
                }

            }
            // As with the primary channel, these options hide the items without checking the
            // option's value.
            if (eventArgs.Item.Name == "SecondaryLastMeasuredValue" || eventArgs.Item.Name == "SecondaryInternalZero" || eventArgs.Item.Name == "SecondaryNone")
            {

                _DeviceWidget.ShoworHideVisibilityItem("SecondaryMaOutputUpScaleFaultSetting", false);
                _DeviceWidget.ShoworHideVisibilityItem("SecondaryMaOutputDownScaleFaultSetting", false);
                _DeviceWidget.ShoworHideVisibilityItem("MAO2FaultCode1", false);
                _DeviceWidget.ShoworHideVisibilityItem("MAO3FaultCode1", false);
            }


            DataItem tertiaryupscale = _DeviceWidget.GetItem("TertiaryDownscale");
            DataItem tertiarydownscale = _DeviceWidget.GetItem("TertiaryUpscale");

            // Unlike the other two channels, the tertiary defaults do not depend on device type:
            // upscale always writes 22 and downscale always writes 3.2.
            if (eventArgs.Item.Name == "TertiaryUpscale" && Convert.ToBoolean(eventArgs.Item.Value))
            {
                _DeviceWidget.ShoworHideVisibilityItem("TertiaryMaOutputUpScaleFaultSetting", true);
                _DeviceWidget.ShoworHideVisibilityItem("TertiaryMaOutputDownScaleFaultSetting", false);
                _DeviceWidget.ShoworHideVisibilityItem("MAO2FaultCode2", true);
                _DeviceWidget.ShoworHideVisibilityItem("MAO3FaultCode2", false);
                //Set Upscale Fault Indication to 22mA
                _DeviceWidget.SetValue("TertiaryMaOutputUpScaleFaultSetting", 22);
                _DeviceWidget.SetValue("TertiaryMaOutputDownScaleFaultSetting", 22);
            }

            if (eventArgs.Item.Name == "TertiaryDownscale" && Convert.ToBoolean(eventArgs.Item.Value))
            {
                _DeviceWidget.ShoworHideVisibilityItem("TertiaryMaOutputUpScaleFaultSetting", false);
                _DeviceWidget.ShoworHideVisibilityItem("TertiaryMaOutputDownScaleFaultSetting", true);

                _DeviceWidget.ShoworHideVisibilityItem("MAO2FaultCode2", false);
                _DeviceWidget.ShoworHideVisibilityItem("MAO3FaultCode2", true);
                //Set Downscale Fault Indication to 3.2mA
                _DeviceWidget.SetValue("TertiaryMaOutputUpScaleFaultSetting", 3.2);
                _DeviceWidget.SetValue("TertiaryMaOutputDownScaleFaultSetting", 3.2);
            }
            // The tertiary channel has no last-measured option here; only internal zero and none
            // hide its items.
            if (eventArgs.Item.Name == "TertiaryInternalZero" || eventArgs.Item.Name == "TertiaryNone")
            {
                _DeviceWidget.ShoworHideVisibilityItem("TertiaryMaOutputUpScaleFaultSetting", false);
                _DeviceWidget.ShoworHideVisibilityItem("TertiaryMaOutputDownScaleFaultSetting",false);
                _DeviceWidget.ShoworHideVisibilityItem("MAO2FaultCode2", false);
                _DeviceWidget.ShoworHideVisibilityItem("MAO3FaultCode2", false);
            }
            // Writing back: an edit to either primary copy goes to PrimaryMaOutputFaultSetting.
            // This includes the defaults set above if SetValue raises this event.
            if (eventArgs.Item.Name == "PrimaryMaOutputUpScaleFaultSetting" || eventArgs.Item.Name == "PrimaryMaOutputDownScaleFaultSetting")
            {
                DataItem primary = _DeviceWidget.GetItem("PrimaryMaOutputFaultSetting");
                if (primary != null)
                {
                    // If the device value and the edited value differ, the new value is stored and
                    // the item is marked hot. Otherwise only the hot flag is cleared, and Value is
                    // left as it was.
                    if (primary.DeviceValue != eventArgs.Item.Value)
                    {
                        primary.Value = eventArgs.Item.Value;
                        primary.IsHot = true;
                    }
                    else
                    {
                        primary.IsHot = false;
                    }
                    
                }

            }
                // Same write-back for the secondary copies into SecondaryMaOutputFaultSetting.
                if (eventArgs.Item.Name == "SecondaryMaOutputUpScaleFaultSetting" || eventArgs.Item.Name == "SecondaryMaOutputDownScaleFaultSetting")
                {
                    DataItem secondary = _DeviceWidget.GetItem("SecondaryMaOutputFaultSetting");
                    if (secondary != null)
                    {
                        if (secondary.DeviceValue != eventArgs.Item.Value)
                        {
                            secondary.Value = eventArgs.Item.Value;
                            secondary.IsHot = true;
                        }
                        else
                        {
                            secondary.IsHot = false;
                        }
                       
                    }

                }
                    // Same write-back for the tertiary copies; the target is
                    // TertiaryMAOFaultSetting, matching the source used in AfterReadItems.
                    if (eventArgs.Item.Name == "TertiaryMaOutputUpScaleFaultSetting" || eventArgs.Item.Name == "TertiaryMaOutputDownScaleFaultSetting")
                    {
                        DataItem tertiary = _DeviceWidget.GetItem("TertiaryMAOFaultSetting");
                        if (tertiary != null)
                        {
                            if (tertiary.DeviceValue != eventArgs.Item.Value)
                            {
                                tertiary.Value = eventArgs.Item.Value;
                                tertiary.IsHot = true;
                             
                            }
                            else
                            {
                                tertiary.IsHot = false;
                            }
                        }
                        
                    }


                    

                }
    }
}
