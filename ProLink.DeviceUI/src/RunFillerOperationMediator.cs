/*
 * Drives the filler operation widget for a second device family using the same pattern: subscribe
 * to items, then use the values returned at subscription to enable buttons and show warnings.
 * AfterSubscribe calls base, shortens the flow-source unit text, and then passes the subscription
 * results to EnableControls. EnableControls reads batch state, flow source, blowout, clear cycle
 * mode, stage count, output 2 assignment and AOC flags, and enables twelve buttons. The purge and
 * AOC buttons depend on those flags rather than on state alone. Device type codes 57 and 59 never
 * show either warning. All widget and device access goes through members inherited from the base
 * class.
 */
namespace ProLink.DeviceUI
{
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.UI;
    using System;
    using System.Linq;

    public class RunFillerOperationMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public RunFillerOperationMediator(
            string name,
            IDeviceWidget dataConfiguration,
            WidgetDefinition widgetDefinition
            ) : base(name, dataConfiguration, widgetDefinition) { }

        /// <summary>
        /// EnableControls looks these names up in the collection passed to AfterSubscribe; any name
        /// not found there falls back to that method's default.
        /// </summary>
        public override void InitializeSubscription()
        {
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("DiscreteBatchState")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("DiscreteBatchFlowSource")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("EnableBlowout")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("DiscreteOutput2Assignment")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("DiscreteBatchReadyToStart")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("ClearCycleMode")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("DiscreteBatchNumberOfStages")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("AOCMethodCode")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("EnableDiscreteBatchAOC")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("8_AOCTraining")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("PrimaryMAOVariableCode")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("DiscreteBatchNumberOfStages")));
        }

        /// <summary>
        /// The cast assumes a ResultValueItemsEventArgs; any other event type throws
        /// InvalidCastException here before the buttons are set.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            SetTargetUnit();
            EnableControls(((ResultValueItemsEventArgs)eventArgs).ItemValueResultCollection);
        }

        private void EnableControls(ItemValueResultCollection itemValueResultCollection)
        {
            // 251 marks a flow source that is not configured and is also the default, so a missing
            // flow source item counts as not configured. -1 marks an unknown state, and every flag
            // defaults to false.
            int DISABLEDISCRETEBATCHER = 251;
            int flowSource = DISABLEDISCRETEBATCHER;
            int currentState = -1;
            int AOCMethodCode = 0;
            bool blowOutHoseEnable = false;
            bool isAnyDOConfigureToAOC = false;
            bool readyToStart = false;
            bool clearCycleMode = false;
            bool numOfStages = false;
            bool enableAccLog = false;
            bool aocTraining = false;
            bool isGFPressureVarable = false;
            bool startOrResumeFill = false;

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
                if (itemValueResultCollection.Contains("EnableBlowout"))
                {
                    blowOutHoseEnable = Convert.ToBoolean(itemValueResultCollection["EnableBlowout"].Value);
                }
                // Output 2 counts as assigned to AOC when its code is 111, 110 or 109; outputs 1
                // and 3 are not read here.
                if (itemValueResultCollection.Contains("DiscreteOutput2Assignment"))
                {
                    if (Convert.ToInt32(itemValueResultCollection["DiscreteOutput2Assignment"].Value) == 111 ||
                                Convert.ToInt32(itemValueResultCollection["DiscreteOutput2Assignment"].Value) == 110 ||
                                Convert.ToInt32(itemValueResultCollection["DiscreteOutput2Assignment"].Value) == 109)
                    {
                        isAnyDOConfigureToAOC = true;
                    }
                }
                if (itemValueResultCollection.Contains("DiscreteBatchReadyToStart"))
                {
                    readyToStart = Convert.ToBoolean(itemValueResultCollection["DiscreteBatchReadyToStart"].Value);
                }
                if (itemValueResultCollection.Contains("ClearCycleMode"))
                {
                    clearCycleMode = Convert.ToBoolean(itemValueResultCollection["ClearCycleMode"].Value);
                }
                if (itemValueResultCollection.Contains("DiscreteBatchNumberOfStages"))
                {
                    numOfStages = Convert.ToInt32(itemValueResultCollection["DiscreteBatchNumberOfStages"].Value) > 1;
                }
                if (itemValueResultCollection.Contains("AOCMethodCode"))
                {
                    AOCMethodCode = Convert.ToInt32(itemValueResultCollection["AOCMethodCode"].Value);
                }
                if (itemValueResultCollection.Contains("EnableDiscreteBatchAOC"))
                {
                    enableAccLog = Convert.ToBoolean(itemValueResultCollection["EnableDiscreteBatchAOC"].Value);
                }
                if (itemValueResultCollection.Contains("8_AOCTraining"))
                {
                    aocTraining = Convert.ToBoolean(itemValueResultCollection["8_AOCTraining"].Value);
                }
                if (itemValueResultCollection.Contains("PrimaryMAOVariableCode"))
                {
                    // A primary code of 110 is the second way, besides an AOC output, to let
                    // BeginPurge be enabled.
                    if (Convert.ToInt32(itemValueResultCollection["PrimaryMAOVariableCode"].Value) == 110)
                    {
                        isGFPressureVarable = true;
                    }
                }
                if (itemValueResultCollection.Contains("DiscreteBatchNumberOfStages"))
                {
                    // The stage count is compared as text, so only a value whose string form is
                    // exactly "2" sets the flag. Any other count, or a missing item, leaves it
                    // false and keeps the output warning hidden.
                    if (itemValueResultCollection["DiscreteBatchNumberOfStages"].Value.ToString() == "2")
                    {
                        startOrResumeFill = true;
                    }
                    else
                    {
                        startOrResumeFill = false;
                    }
                }
            }

            string FlowSourceStatus = "FlowSourcenotconfigured";
            string DOStatus = "DOnotconfigured";
            // Device type codes 57 and 59 never show the flow warning, even when the flow source
            // is 251.
            if (flowSource == DISABLEDISCRETEBATCHER
                && Device.Identity.DeviceTypeCode != 57 && Device.Identity.DeviceTypeCode != 59)
            {
                ShoworHideDisplayStatus("RunFillerFlowFlashMessage", FlowSourceStatus, true);
            }
            else
            {
                ShoworHideDisplayStatus("RunFillerFlowFlashMessage", FlowSourceStatus, false);
            }
            // This warning needs a configured flow source, output 2 outside 109 to 111, exactly
            // two stages, and a type code other than 57 or 59. Example: flow source 0, output 2 at
            // 0, stages 2 and type 40 shows the warning; stages 1 hides it.
            if (flowSource != DISABLEDISCRETEBATCHER && !isAnyDOConfigureToAOC && startOrResumeFill
                 && Device.Identity.DeviceTypeCode != 57 && Device.Identity.DeviceTypeCode != 59)
            {
                ShoworHideDisplayStatus("RunFillerDOFlashMessage", DOStatus, true);
            }
            else
            {
                ShoworHideDisplayStatus("RunFillerDOFlashMessage", DOStatus, false);
            }

            // All twelve buttons start enabled, so when no state was read, every button stays
            // enabled whatever the other flags say, including the AOC buttons.
            bool beginFillEnable = true;
            bool pauseFillEnable = true;
            bool resumeFillEnable = true;
            bool endFillEnable = true;
            bool beginPurgeEnable = true;
            bool endPurgeEnable = true;
            bool overrideButtonEnable = true;
            bool beginCleaningEnable = true;
            bool endCleaningEnable = true;
            bool AOCReset = true;
            bool AOCStart = true;
            bool AOCSave = true;

            int CURRENT_STATE_READY = 1;
            int CURRENT_STATE_FILLING = 2;
            int CURRENT_STATE_STOPPED = 3;
            int CURRENT_STATE_COMPLETED = 4;
            int CURRENT_STATE_PURGING = 5;
            int CURRENT_STATE_CLEANING = 6;

            if (currentState != -1)
            {
                // Begin also needs the ready-to-start flag; a missing flag reads as false and
                // keeps Begin disabled even in the ready state.
                beginFillEnable = currentState == CURRENT_STATE_READY && readyToStart;
                pauseFillEnable = currentState == CURRENT_STATE_FILLING;
                resumeFillEnable = currentState == CURRENT_STATE_STOPPED;
                // End is allowed while stopped, filling, completed or purging, but not while ready
                // or cleaning.
                endFillEnable = currentState == CURRENT_STATE_STOPPED
                    || currentState == CURRENT_STATE_FILLING
                    || currentState == CURRENT_STATE_COMPLETED
                    || currentState == CURRENT_STATE_PURGING;
                // Purge can begin only in the ready state, with clear cycle mode and blowout both
                // on, and with either output 2 assigned to AOC or the primary code at 110.
                // Example: ready, both modes on, output 2 at 0, primary code 110 gives enabled.
                beginPurgeEnable = currentState != CURRENT_STATE_STOPPED
                    && clearCycleMode
                    && currentState == CURRENT_STATE_READY
                    && blowOutHoseEnable
                    && (isAnyDOConfigureToAOC
                    || isGFPressureVarable);
                // End purge also needs clear cycle mode, so a purge running with that mode off
                // cannot be ended from here.
                endPurgeEnable = currentState == CURRENT_STATE_PURGING
                    && clearCycleMode;
                overrideButtonEnable = currentState == CURRENT_STATE_READY;
                beginCleaningEnable = currentState == CURRENT_STATE_READY;
                endCleaningEnable = currentState == CURRENT_STATE_CLEANING;
                // The AOC buttons ignore the state value. With AOC enabled and training off, Start
                // is on and Save is off; with training on, it is the reverse. Reset also needs
                // method code 0, and with AOC disabled all three are off.
                AOCReset = AOCMethodCode == 0 && enableAccLog;
                AOCStart = enableAccLog && !aocTraining;
                AOCSave = enableAccLog && aocTraining;
            }

            // All twelve buttons are written on every call, so each result replaces the previous
            // control state.
            EnableDisableButton("BeginFilling", beginFillEnable);
            EnableDisableButton("PauseFilling", pauseFillEnable);
            EnableDisableButton("ResumeFilling", resumeFillEnable);
            EnableDisableButton("EndFilling", endFillEnable);
            EnableDisableButton("BeginPurge", beginPurgeEnable);
            EnableDisableButton("EndPurge", endPurgeEnable);
            EnableDisableButton("OverrideBlockedStart", overrideButtonEnable);
            EnableDisableButton("BeginCleaning", beginCleaningEnable);
            EnableDisableButton("EndCleaning", endCleaningEnable);
            EnableDisableButton("ResetAOCCal", AOCReset);
            EnableDisableButton("StartAOCCal", AOCStart);
            EnableDisableButton("SaveAOCCal", AOCSave);
        }

        private void EnableDisableButton(string dataItem, bool enable)
        {
            _DeviceWidget.SetControlState(dataItem, enable);
        }

        private void ShoworHideDisplayStatus(string StatusControl, string itemName, bool isEnable)
        {
            // A missing control, or one that is not a status control, is skipped. Showing a
            // control sets its status name; hiding it only clears Visible and leaves the last
            // status in place.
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

        /// <summary>
        /// Set display text for unit item
        /// </summary>
        private void SetTargetUnit()
        {
            // Keeps only the first non-empty piece before a slash: "kg/min" becomes "kg", and "/s"
            // becomes "s" because empty pieces are dropped. Text without a slash is written back
            // unchanged.
            DataItem pUnit = _DeviceWidget.GetItem("DiscreteBatchFlowSourceUnit");
            if (pUnit != null && !string.IsNullOrWhiteSpace(pUnit.Text))
            {
                string[] data = pUnit.Text.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                if (!string.IsNullOrWhiteSpace(data[0]))
                {
                    pUnit.SetValue(data[0]);
                }
            }
        }
    }
}
