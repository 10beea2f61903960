/*
 * Drives the filler operation widget for one device family by subscribing to batch state, flow
 * source, discrete-output assignment and AOC items. It then uses the values returned at
 * subscription to set button enablement and two warning messages. AfterSubscribe calls base first,
 * then shortens the unit text, sets the calibration buttons from secure mode, and finally runs
 * EnableControls. EnableControls sets those same calibration buttons again, so its result is the
 * one that remains. DeviceValueChanged reacts only to the lockout item, and only on certain device
 * type codes. All work goes through the _DeviceWidget and Device members inherited from the base
 * class.
 */
namespace ProLink.DeviceUI
{
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.UI;
    using System;

    public class RunFiller5700OperationMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        /// <summary>
        /// DeviceValueChanged compares the lockout value with this constant; EnableControls
        /// declares a local of the same name set to 251, which hides it inside that method.
        /// </summary>
        private const int DISABLEDISCRETEBATCHER = 0;
        public RunFiller5700OperationMediator(
            string name,
            IDeviceWidget dataConfiguration,
            WidgetDefinition widgetDefinition
            ) : base(name, dataConfiguration, widgetDefinition) { }

        /// <summary>
        /// EnableControls looks these names up in the collection passed to AfterSubscribe; a name
        /// not found there falls back to that method's default value.
        /// </summary>
        public override void InitializeSubscription()
        {
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("DiscreteBatchState")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("DiscreteBatchFlowSource")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("DiscreteOutput1Assignment")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("DiscreteOutput2Assignment")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("DiscreteOutput3Assignment")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("AOCMethodCode")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("9_PrimaryAOCTrainning")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("PrimaryMAOVariableCode")));
        }

        /// <summary>
        /// Base handling runs first. Events with null arguments, a null item or an empty name are
        /// ignored, and only the lockout item is acted on.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            if (eventArgs != null && eventArgs.Item != null && !string.IsNullOrEmpty(eventArgs.Item.Name))
            {
                if (eventArgs.Item.Name == "EnableDiscreteBatchLockoutTarget")
                {
                    // The lockout rule applies only to device type codes 72, 70, 78, 71 and 79; on
                    // any other device the target control is left as it is.
                    if (Device.Identity.DeviceTypeCode == 72 || Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 78 ||
                                                Device.Identity.DeviceTypeCode == 71 || Device.Identity.DeviceTypeCode == 79)
                    {
                        // The widget receives the item name, 0 and the single dependent control,
                        // and enables or disables DiscreteBatchCurrentTarget according to whether
                        // the lockout value equals 0.
                        _DeviceWidget.EnableOrDisableIfValueEqualsTo("EnableDiscreteBatchLockoutTarget", DISABLEDISCRETEBATCHER, new string[] { "DiscreteBatchCurrentTarget" });
                    }
                }
            }
        }

        /// <summary>
        /// The cast assumes the event is a ResultValueItemsEventArgs; any other event type throws
        /// InvalidCastException here before EnableControls runs.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            SetTargetUnit();
            EnableDisbaleAOCCalibrationButton();
            EnableControls(((ResultValueItemsEventArgs)eventArgs).ItemValueResultCollection);
        }

        /// <summary>
        /// Enable/Disable buttons on run filler 5700 device if device is in secure mode.
        /// </summary>
        private void EnableDisbaleAOCCalibrationButton()
        {
            IProLinkControl startConfigAOC = _DeviceWidget.GetControl("StartAOCCal");
            IProLinkControl stopConfigAOC = _DeviceWidget.GetControl("SaveAOCCal");
            // Both controls must exist; if either one is missing, neither is changed.
            if (startConfigAOC != null && stopConfigAOC != null)
            {
                if (Device.IsFeatureEnabled("IsSecureModeEnabled"))
                {
                    startConfigAOC.Enabled = false;
                    stopConfigAOC.Enabled = false;
                }
                else
                {
                    startConfigAOC.Enabled = true;
                    stopConfigAOC.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Set display text for unit item
        /// </summary>
        private void SetTargetUnit()
        {
            // Keeps only the first non-empty piece before a slash: "kg/min" becomes "kg", and "/s"
            // becomes "s" because empty pieces are dropped. Text without a slash is written back
            // unchanged.
            DataItem pUnit = _DeviceWidget.GetItem("DiscreteBatchFlowSourceUnit");
            if ( pUnit != null && !string.IsNullOrWhiteSpace(pUnit.Text))
            {
                string[] data = pUnit.Text.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                if (!string.IsNullOrWhiteSpace(data[0]))
                {
                    pUnit.SetValue(data[0]);
                }
            }
        }

        private void EnableControls(ItemValueResultCollection itemValueResultCollection)
        {
            // These defaults stand for missing items: -1 marks an unknown state, and the flow
            // source starts at 251 so an absent item counts as not configured. An item that is
            // present but holds a null value converts to 0, not to these defaults.
            int currentState = -1;
            // Every flow-source comparison in this method uses 251, not the class constant of 0.
            int DISABLEDISCRETEBATCHER = 251;
            int flowSource = DISABLEDISCRETEBATCHER;
            bool isAnyDOConfigureToAOC = false;
            int AOCMethodCode = 0;
            bool aocTraining = false;
            bool readyToStart = false;

            if (itemValueResultCollection != null)
            {
                if (itemValueResultCollection.Contains("DiscreteBatchState"))
                {
                    currentState = Convert.ToInt32(itemValueResultCollection["DiscreteBatchState"].Value);
                }
                if (itemValueResultCollection.Contains("DiscreteBatchFlowSource"))
                {
                    flowSource = Convert.ToInt32(itemValueResultCollection["DiscreteBatchFlowSource"].Value);
                }
                // If any of the three outputs is assigned code 110, the flag is set. Each check
                // can only set it to true, so the order of the checks does not matter.
                if (itemValueResultCollection.Contains("DiscreteOutput2Assignment") && Convert.ToInt32(itemValueResultCollection["DiscreteOutput2Assignment"].Value) == 110)
                {
                    isAnyDOConfigureToAOC = true;
                }
                if (itemValueResultCollection.Contains("DiscreteOutput1Assignment") && Convert.ToInt32(itemValueResultCollection["DiscreteOutput1Assignment"].Value) == 110)
                {
                    isAnyDOConfigureToAOC = true;
                }
                if (itemValueResultCollection.Contains("DiscreteOutput3Assignment") && Convert.ToInt32(itemValueResultCollection["DiscreteOutput3Assignment"].Value) == 110)
                {
                    isAnyDOConfigureToAOC = true;
                }
                if (itemValueResultCollection.Contains("AOCMethodCode"))
                {
                    AOCMethodCode = Convert.ToInt32(itemValueResultCollection["AOCMethodCode"].Value);
                }
                if (itemValueResultCollection.Contains("9_PrimaryAOCTrainning"))
                {
                    aocTraining = Convert.ToBoolean(itemValueResultCollection["9_PrimaryAOCTrainning"].Value);
                }
                if (itemValueResultCollection.Contains("DiscreteBatchReadyToStart"))
                {
                    readyToStart = Convert.ToBoolean(itemValueResultCollection["DiscreteBatchReadyToStart"].Value);
                }
            }
            // The flow warning shows exactly when the flow source is 251, and that includes the
            // case where the item was missing.
            if (flowSource == DISABLEDISCRETEBATCHER)
            {
                ShoworHideDisplayStatus("RunFillerFlowFlashMessage", "FlowSourcenotconfigured", true);
            }
            else
            {
                ShoworHideDisplayStatus("RunFillerFlowFlashMessage", "FlowSourcenotconfigured", false);
            }
            // This warning needs a configured flow source and no output at code 110, so it never
            // shows together with the flow warning. The hide branch passes a different status
            // name, but ShoworHideDisplayStatus ignores the name when hiding.
            if (flowSource != DISABLEDISCRETEBATCHER && !isAnyDOConfigureToAOC)
            {
                ShoworHideDisplayStatus("RunFillerDOFlashMessage", "DOnotconfigured", true);
            }
            else
            {
                ShoworHideDisplayStatus("RunFillerDOFlashMessage", "DOnotconfiguredText", false);
            }

            // Every button starts enabled, so with an unknown state only the calibration buttons,
            // in secure mode, are disabled.
            bool _BeginFillingEnable = true;
            bool _ResumeFillingEnable = true;
            bool _PauseFillingEnable = true;
            bool _EndFillingEnable = true;
            // In secure mode both calibration buttons stay disabled, as
            // EnableDisbaleAOCCalibrationButton set them, whatever the state.
            bool _StartAOCCalEnable = !Device.IsFeatureEnabled("IsSecureModeEnabled");
            bool _SaveAOCCalEnable = _StartAOCCalEnable;
            bool _ResetFillTotalEnable = true;
            bool _ResetFillCountEnable = true;
            int CURRENT_STATE_READY = 1;
            int CURRENT_STATE_FILLING = 2;
            int CURRENT_STATE_STOPPED = 3;
            int CURRENT_STATE_COMPLETED = 4;

            // On a Modbus device with type code 71 and software revision 164 or later, the raw
            // state is also stored on the device. This includes -1 when no state was read.
            if (Device.Identity.DeviceTypeCode == 71 && Device.IsFeatureEnabled("IsModbus") && Device.Identity.SoftwareRevision >= 164)
            {
                Device.AOCfillingState = currentState;
            }

            // Worked example for state 3 (stopped): Resume and End are on, while Begin, Pause,
            // ResetFillTotal and ResetFillCount are off. For state 1 (ready), Begin and both
            // resets are on and the rest are off. For a value outside 1 to 4, only ResetFillTotal
            // stays on.
            if (currentState != -1)
            {
                _BeginFillingEnable = (currentState == CURRENT_STATE_READY);
                _ResumeFillingEnable = (currentState == CURRENT_STATE_STOPPED);
                _EndFillingEnable = ((currentState == CURRENT_STATE_STOPPED) || (currentState == CURRENT_STATE_FILLING) || (currentState == CURRENT_STATE_COMPLETED));
                _ResetFillTotalEnable = (currentState != CURRENT_STATE_STOPPED);
                _ResetFillCountEnable = (currentState == CURRENT_STATE_READY);
                _PauseFillingEnable = (currentState == CURRENT_STATE_FILLING);
                // Outside secure mode the AOC buttons change only on the Modbus type-71 path at
                // revision 164 or later; other devices keep them enabled. In secure mode both stay
                // disabled.
                if (!Device.IsFeatureEnabled("IsSecureModeEnabled"))
                {
                    if (Device.Identity.DeviceTypeCode == 71 && Device.IsFeatureEnabled("IsModbus") && Device.Identity.SoftwareRevision >= 164)
                    {
                        // On that path, both calibration buttons are off while filling or stopped
                        // and on in every other state, including ready and completed.
                        _StartAOCCalEnable = !((currentState == CURRENT_STATE_STOPPED) || (currentState == CURRENT_STATE_FILLING));
                        _SaveAOCCalEnable = !((currentState == CURRENT_STATE_STOPPED) || (currentState == CURRENT_STATE_FILLING));
                    }
                }
                else
                {   
                    _StartAOCCalEnable = false;
                    _SaveAOCCalEnable = false;
                }
            }
            // All eight buttons are written on every call, so each result replaces whatever state
            // a control had before.
            EnableDisableButton("BeginFilling", _BeginFillingEnable);
            EnableDisableButton("ResumeFilling", _ResumeFillingEnable);
            EnableDisableButton("EndFilling", _EndFillingEnable);
            EnableDisableButton("StartAOCCal", _StartAOCCalEnable);
            EnableDisableButton("SaveAOCCal", _SaveAOCCalEnable);
            EnableDisableButton("ResetFillTotal", _ResetFillTotalEnable);
            EnableDisableButton("ResetFillCount", _ResetFillCountEnable);
            EnableDisableButton("PauseFilling", _PauseFillingEnable);
        }
    
        private void EnableDisableButton(string dataItem, bool enable)
        {
            _DeviceWidget.SetControlState(dataItem, enable);
        }

        /// <summary>
        /// A missing control, or one that is not a status control, is skipped without error.
        /// Showing a control sets its status name; hiding it only clears Visible and leaves the
        /// last status in place.
        /// </summary>
        private void ShoworHideDisplayStatus(string StatusControl, string itemName, bool isEnable)
        {
            IProLinkStatusControl messageControl = _DeviceWidget.GetControl(StatusControl) as IProLinkStatusControl;
            if (messageControl != null)
            {
                if (isEnable)
                {
                    messageControl.Visible = true;
                    messageControl.SetStatus(itemName);
                }
                else
                {
                    messageControl.Visible = false;
                }
            }
        }
    }
}
