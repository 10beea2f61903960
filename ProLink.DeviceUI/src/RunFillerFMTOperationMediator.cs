/*
 * Drives the enabled state of a filler's run-operation buttons and the visibility of its flash
 * messages from device item values. InitializeSubscription registers the batch, flow-source,
 * output, AOC and fill-mode items. When results arrive, AfterSubscribe first shortens the
 * flow-source unit text, then passes the result collection to EnableControls. EnableControls reads
 * each value into a local with a default, shows or hides the target-time item and two status
 * controls, and then computes one flag per button from the batch state and writes each through
 * SetControlState. The class has no fields of its own besides the logger, so every call recomputes
 * everything from the collection it is given.
 */
using System;

using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

using NLog;


namespace ProLink.DeviceUI
{
    public class RunFillerFMTOperationMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Per-class NLog logger; in this class it only records conversion failures in
        /// EnableControls.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        public RunFillerFMTOperationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {

        }

        /// <summary>
        /// Registers the items whose values EnableControls later reads. The names must match the
        /// keys looked up there, because a name absent from the result collection leaves its flag
        /// at the default.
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
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("PrimaryMAOVariableCode")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("DiscreteBatchNumberOfStages")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("DiscreteBatchEnableDualFill")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("DiscreteBatchEnableTimedFill")));

        }

        /// <summary>
        /// The direct cast throws InvalidCastException if the event is not a
        /// ResultValueItemsEventArgs. SetTargetUnit runs before EnableControls, so the unit text is
        /// already shortened when the controls are refreshed.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            SetTargetUnit();
            EnableControls(((ResultValueItemsEventArgs)eventArgs).ItemValueResultCollection); 
        }

        /// <summary>
        /// Computes every control state from one snapshot of item values. FlowSource starts equal
        /// to FlowDisabledValue (251), so a missing flow source counts as not configured.
        /// BatchStates starts at -1, which skips the state rules below and leaves every button
        /// enabled. Nothing is updated when the collection is null.
        /// </summary>
        private void EnableControls(ItemValueResultCollection itemValueResultCollection)
        {
            int FlowDisabledValue   = 251;
            int FlowSource          = 251;
            int BatchStates         = -1;
            int AOCMethodCode       = 0;
            bool Blowout            = false;
            bool isOutput2NotAssigned = false;
            bool DiscreteBatchReadyToStart = false;
            bool isSamplingFillMode = false;
            bool isContinuousFillMode = false;
            bool isSingleStage      = false;
            bool enableAOCControls  = false;
            bool enablePrimaryAOC   = false;
            bool enableSecondaryAOC = false;
            bool isTimedFill = false;
            bool isPrimaryFillInProgress = false;
            bool isSecondaryFillInProgress = false;
            bool isFillStartNotOkay = false;
            if (itemValueResultCollection != null)
            {
                // One try covers all the reads. A conversion failure, such as Convert.ToInt32
                // throwing FormatException on a non-numeric string, stops reading the remaining
                // items, which keep their defaults. The control updates after the catch still run
                // with whatever was read.
                try
                {

                    // Each read is guarded by Contains and a null check, so a missing or null
                    // entry keeps the default set above.
                    if (itemValueResultCollection.Contains("DiscreteBatchState") && (itemValueResultCollection["DiscreteBatchState"].Value!=null))
                    {
                            BatchStates = Convert.ToInt32(itemValueResultCollection["DiscreteBatchState"].Value);
                    }

                    if (itemValueResultCollection.Contains("DiscreteBatchFlowSource") && (itemValueResultCollection["DiscreteBatchFlowSource"].Value!=null))
                    {
                        FlowSource = Convert.ToInt32(itemValueResultCollection["DiscreteBatchFlowSource"].Value);
                    } 

                    if (itemValueResultCollection.Contains("EnableBlowout") && itemValueResultCollection["EnableBlowout"].Value!=null)
                      Blowout = Convert.ToBoolean(itemValueResultCollection["EnableBlowout"].Value);

                    if (itemValueResultCollection.Contains("DiscreteOutput2Assignment") && (itemValueResultCollection["DiscreteOutput2Assignment"].Value !=null) )
                    {
                        // Output 2 counts as not assigned when its code is 109, 110 or 111. Any
                        // other code, or a null value, leaves the flag false.
                        if((Convert.ToInt32(itemValueResultCollection["DiscreteOutput2Assignment"].Value) == 111 ) ||
                            (Convert.ToInt32(itemValueResultCollection["DiscreteOutput2Assignment"].Value) == 110 ) ||
                            (Convert.ToInt32(itemValueResultCollection["DiscreteOutput2Assignment"].Value) == 109 ))
                            isOutput2NotAssigned = true;
                    }

                    if (itemValueResultCollection.Contains("DiscreteBatchReadyToStart") && itemValueResultCollection["DiscreteBatchReadyToStart"].Value!=null)
                        DiscreteBatchReadyToStart = Convert.ToBoolean(itemValueResultCollection["DiscreteBatchReadyToStart"].Value);

                    if (itemValueResultCollection.Contains("ClearCycleMode") && itemValueResultCollection["ClearCycleMode"].Value!=null)
                     isSamplingFillMode= Convert.ToBoolean(itemValueResultCollection["ClearCycleMode"].Value);

                    if (itemValueResultCollection.Contains("DiscreteBatchNumberOfStages") && (itemValueResultCollection["DiscreteBatchNumberOfStages"].Value!=null) )
                     Convert.ToInt32(itemValueResultCollection["DiscreteBatchNumberOfStages"].Value);

                    if (itemValueResultCollection.Contains("AOCMethodCode") && itemValueResultCollection["AOCMethodCode"].Value!=null)
                        AOCMethodCode = Convert.ToInt32(itemValueResultCollection["AOCMethodCode"].Value);

                    if (itemValueResultCollection.Contains("EnableDiscreteBatchAOC") && itemValueResultCollection["EnableDiscreteBatchAOC"].Value!=null)
                        enableAOCControls = Convert.ToBoolean(itemValueResultCollection["EnableDiscreteBatchAOC"].Value);

                    // Keys with numeric prefixes, such as 9_PrimaryAOCTraining, are read the same
                    // way. Absent entries leave the AOC training, fill-start and fill-progress
                    // flags false.
                    if (itemValueResultCollection.Contains("9_PrimaryAOCTraining") && itemValueResultCollection["9_PrimaryAOCTraining"].Value!=null)
                        enablePrimaryAOC = Convert.ToBoolean(itemValueResultCollection["9_PrimaryAOCTraining"].Value);

                    if (itemValueResultCollection.Contains("0_FillStartNotOkay") && (itemValueResultCollection["0_FillStartNotOkay"].Value !=null))
                        isFillStartNotOkay = Convert.ToBoolean(itemValueResultCollection["0_FillStartNotOkay"].Value);
                
                    if (itemValueResultCollection.Contains("10_SecondaryAOCTraining") && itemValueResultCollection["10_SecondaryAOCTraining"].Value!=null)
                        enableSecondaryAOC = Convert.ToBoolean(itemValueResultCollection["10_SecondaryAOCTraining"].Value);

                    // isSingleStage becomes true only when the stage count's string form is
                    // exactly "2". A value of 1 or a null value leaves it false.
                    if (itemValueResultCollection.Contains("DiscreteBatchNumberOfStages"))
                    {
                        if (itemValueResultCollection["DiscreteBatchNumberOfStages"].Value != null)
                        {
                            if (itemValueResultCollection["DiscreteBatchNumberOfStages"].Value.ToString() == "2")
                                isSingleStage = true;
                        }
                        else
                        {
                            isSingleStage = false;
                        }
                    }

                    // A dual-fill value of 1 enables the secondary AOC value item and sets
                    // continuous fill mode, and any other value disables that item. A null value
                    // calls neither, so the item keeps its current state and continuous mode stays
                    // false.
                    if (itemValueResultCollection.Contains("DiscreteBatchEnableDualFill"))
                    {
                        if(itemValueResultCollection["DiscreteBatchEnableDualFill"].Value != null)
                        {
                             if( Convert.ToInt32(itemValueResultCollection["DiscreteBatchEnableDualFill"].Value) == 1 )
                            {
                                EnableorDisableDualFillControls(true);
                                isContinuousFillMode = true;                  
                            }
                            else
                            {
                                EnableorDisableDualFillControls(false);
                                isContinuousFillMode = false;
                             }                        
                        }
                    }
                
                    // Timed fill is on only when the value converts to 1. Other values and null
                    // leave it false, which hides the target-time item below.
                    if (itemValueResultCollection.Contains("DiscreteBatchEnableTimedFill"))
                    {
                     if(itemValueResultCollection["DiscreteBatchEnableTimedFill"].Value!=null)
                        {
                            if (Convert.ToInt32(itemValueResultCollection["DiscreteBatchEnableTimedFill"].Value)  == 1)
                            {
                                isTimedFill = true;
                            } 
                     }
                     else 
                     { 
                         isTimedFill = false; 
                     }
                    }
                    if (itemValueResultCollection.Contains("0_PrimaryFillInProgress") && (itemValueResultCollection["0_PrimaryFillInProgress"].Value != null))
                        isPrimaryFillInProgress = Convert.ToBoolean(itemValueResultCollection["0_PrimaryFillInProgress"].Value);
                    
                    if (itemValueResultCollection.Contains("1_SecondaryFillInProgress") && (itemValueResultCollection["1_SecondaryFillInProgress"].Value!=null))
                        isSecondaryFillInProgress = Convert.ToBoolean(itemValueResultCollection["1_SecondaryFillInProgress"].Value);
                }
                catch (Exception ex)
                {
                    // The failure is logged and not rethrown, so the UI still refreshes with the
                    // values read so far.
                    log.Error("Exception Captured", ex);
                }


// enable disable target time control
                if (isTimedFill)
                {
                    _DeviceWidget.ShowItem("DiscreteBatcherTargetTime");
                }
                else
                {
                    _DeviceWidget.HideItem("DiscreteBatcherTargetTime");
                }

// flash error messages
                string strFlowSourcenotconfigured = "FlowSourcenotconfigured";
                string strDOnotconfigured = "DOnotconfigured";
                // The flow message shows when the flow source still equals 251, whether that value
                // was read or defaulted. On devices whose type code is 57 or 59 it is always
                // hidden.
                if (FlowSource == FlowDisabledValue && ((Device).Identity.DeviceTypeCode != 57)
                    && ((Device).Identity.DeviceTypeCode != 59))
                    ShoworHideDisplayStatus("RunFillerFlowFlashMessage", strFlowSourcenotconfigured, true);
                else
                    ShoworHideDisplayStatus("RunFillerFlowFlashMessage", strFlowSourcenotconfigured, false);
 
                // The DO message shows only when the flow source is configured, output 2 is not
                // 109–111, isSingleStage is true, and the type code is neither 57 nor 59. Example:
                // FlowSource 0, assignment 5, stages "2" and type code 20 give true.
                if((FlowSource != FlowDisabledValue) && !isOutput2NotAssigned && isSingleStage && ((Device).Identity.DeviceTypeCode != 57)
                    && ((Device).Identity.DeviceTypeCode != 59))
                    ShoworHideDisplayStatus("RunFillerDOFlashMessage", strDOnotconfigured, true);
                else
                    ShoworHideDisplayStatus("RunFillerDOFlashMessage", strDOnotconfigured, false);

// check whether commands are to be enabled
                if (!isSecondaryFillInProgress && isContinuousFillMode && !isFillStartNotOkay)
                {
                    EnableDisableButton("BeginFilling", true);
                    EnableDisableButton("ResumeFilling", true);
                    EnableDisableButton("BeginCleaning", true);
                }
                if (isSecondaryFillInProgress || (isPrimaryFillInProgress && isContinuousFillMode && !isFillStartNotOkay ))
                {
                    EnableDisableButton("EndFilling", true);
                }
                if (!isPrimaryFillInProgress && isContinuousFillMode && !isFillStartNotOkay)
                {
                    EnableDisableButton("BeginSecondaryFilling", true);
                    EnableDisableButton("EndSecondaryFilling", true);
                }
                // Each flag defaults to true, so if BatchStates was never read, every button below
                // ends up enabled.
                bool bBeginFilling = true;
                bool bPauseFilling = true;
                bool bResumeFilling = true;
                bool bEndFilling = true;
                bool bBeginPurge = true;
                bool bEndPurge = true;
                bool bOverrideBlockedStart = true;
                bool bBeginCleaning = true;
                bool bEndCleaning = true;
                bool bResetAOCCal = true;
                bool bStartAOCCal = true;
                bool bSaveAOCCal = true;
                bool bStartSecondaryAOCCal = true;
                bool bSaveSecondaryAOCCal = true;
                bool bEndSecondaryFilling = true;
                bool bBeginSecondaryFilling = true;

                // These are the batch state codes compared with DiscreteBatchState. iIdle (0) is
                // compared with AOCMethodCode instead. A state with no name here, such as 4,
                // disables every state-based button, while the AOC buttons still follow their own
                // flags.
                int iBatchOpened = 1,iAOCTraining=2,iOverrideBlockedStart=3, iSamplingPurge=5,iCleaning=6,iIdle=0,iGeneralError=8,iNoResponse=7,iClosed=9, iSamplingFillTraining = 10;
                
                if (BatchStates != -1)
                {
                    // Example: state 1 (iBatchOpened) with DiscreteBatchReadyToStart true enables
                    // BeginFilling, OverrideBlockedStart and BeginCleaning. It also enables
                    // BeginPurge if blowout is on and continuous mode is off.
                    bBeginFilling = BatchStates == iBatchOpened && DiscreteBatchReadyToStart;
                    // PauseFilling is enabled in state 3 only when neither timed nor continuous
                    // fill is on, and in state 8 regardless of mode.
                    bPauseFilling = ((BatchStates == iOverrideBlockedStart && !isTimedFill) && !isContinuousFillMode)  || BatchStates == iGeneralError;
                    bResumeFilling = BatchStates == iAOCTraining;
                    // EndFilling is enabled in states 2, 3, 8 and 7, independent of fill mode.
                    bEndFilling = BatchStates == iOverrideBlockedStart || BatchStates == iAOCTraining || BatchStates == iGeneralError || BatchStates == iNoResponse;
                    bBeginPurge = BatchStates == iBatchOpened && Blowout && !isContinuousFillMode;
                    bEndPurge = BatchStates == iSamplingPurge && isSamplingFillMode && !isContinuousFillMode;
                    bOverrideBlockedStart = BatchStates == iBatchOpened;
                    bBeginCleaning = BatchStates == iBatchOpened;
                    bEndCleaning = BatchStates == iCleaning;
                    // The AOC buttons ignore the batch state. Reset needs method code 0 with AOC
                    // enabled. Start and Save are mutually exclusive on the primary training flag,
                    // and the secondary pair also requires continuous mode.
                    bResetAOCCal = (AOCMethodCode == iIdle) && enableAOCControls;
                    bStartAOCCal = enableAOCControls && !enablePrimaryAOC;
                    bSaveAOCCal = enableAOCControls && enablePrimaryAOC;
                    bStartSecondaryAOCCal = enableAOCControls && !enableSecondaryAOC && isContinuousFillMode;
                    bSaveSecondaryAOCCal = enableAOCControls && enableSecondaryAOC && isContinuousFillMode;
                    bBeginSecondaryFilling = BatchStates == iBatchOpened && DiscreteBatchReadyToStart && isContinuousFillMode;
                    // && binds tighter than ||, so state 9 enables EndSecondaryFilling in any
                    // mode, while state 10 needs continuous mode.
                    bEndSecondaryFilling = BatchStates == iClosed ||   BatchStates == iSamplingFillTraining && isContinuousFillMode;
                }
// enable disable primary and secondary fill controls
                EnableDisableButton("BeginFilling", bBeginFilling);
                EnableDisableButton("PauseFilling", bPauseFilling);
                EnableDisableButton("ResumeFilling", bResumeFilling);
                EnableDisableButton("EndFilling", bEndFilling);
                EnableDisableButton("BeginPurge", bBeginPurge);
                EnableDisableButton("EndPurge", bEndPurge);
                EnableDisableButton("OverrideBlockedStart", bOverrideBlockedStart);
                EnableDisableButton("BeginCleaning", bBeginCleaning);
                EnableDisableButton("EndCleaning", bEndCleaning);
                EnableDisableButton("ResetAOCCal", bResetAOCCal);
                EnableDisableButton("StartAOCCal", bStartAOCCal);
                EnableDisableButton("SaveAOCCal",bSaveAOCCal);
                EnableDisableButton("BeginSecondaryFilling", bBeginSecondaryFilling);
                EnableDisableButton("EndSecondaryFilling", bEndSecondaryFilling);
                EnableDisableButton("BeginPurge", bBeginPurge);
                EnableDisableButton("EndPurge", bEndPurge);
// enable disable secondary AOC controls                 
                EnableDisableButton("StartAOCSecCal", bStartSecondaryAOCCal);
                EnableDisableButton("SaveAOCSecCal", bSaveSecondaryAOCCal);
            }
        }

        /// <summary>
        /// Toggles only the dual-fill secondary AOC value item. EnableControls calls it whenever
        /// the dual-fill value is non-null.
        /// </summary>
        private void EnableorDisableDualFillControls(bool isEnable)
        {
            _DeviceWidget.EnableOrDisableItems(isEnable, "DiscreteBatcher2ndryAOCValueForDualFill");
        }

        /// <summary>
        /// Routes every button update through SetControlState, with the item name used as the
        /// control key.
        /// </summary>
        private void EnableDisableButton(string dataItem,bool enable)
        {
            _DeviceWidget.SetControlState(dataItem, enable);
        }

        /// <summary>
        /// Looks up the status control by name. If it is missing or is not an
        /// IProLinkStatusControl, the call does nothing. Showing sets the status key passed in
        /// itemName; hiding only clears visibility and leaves the last status in place.
        /// </summary>
        private void ShoworHideDisplayStatus(string StatusControl, string itemName, bool isEnable)
        {
            IProLinkStatusControl control = _DeviceWidget.GetControl(StatusControl) as IProLinkStatusControl;

            if (control != null)
            {
                if (isEnable)
                {
                    control.Visible = true;                
                    control.SetStatus(itemName);
                }
                else
                {
                    control.Visible = false;               
                }
            }
        }
        
        /// <summary>
        /// Replaces the flow-source unit text with its first non-empty piece after splitting on
        /// "/". For example, "kg/min" becomes "kg" and "/min" becomes "min". Text without a slash
        /// is written back unchanged.
        /// </summary>
        private void SetTargetUnit()
        {
            DataItem nItem = _DeviceWidget.GetItem("DiscreteBatchFlowSourceUnit");
            if ((nItem != null) && !string.IsNullOrWhiteSpace(nItem.Text))
            {
                string[] units = nItem.Text.Split(new string[] { "/" }, System.StringSplitOptions.RemoveEmptyEntries);
                if (!string.IsNullOrWhiteSpace(units[0]))
                {
                    nItem.SetValue(units[0]);
                }
            }
        }

       
    }
}
