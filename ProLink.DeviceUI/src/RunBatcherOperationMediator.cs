/*
 * Drives the run-batcher screen. It subscribes to batch state, flow source, end-batch,
 * reset-on-start, ready-to-start, three discrete output assignments and the stage count. After
 * subscription it trims the flow source unit text and sets the reset, start, stop, resume and end
 * buttons and two flash messages from those values. On Modbus devices it writes the current preset
 * number to DiscreteBatchPresetConfigIndex after reads and when the preset index or name changes.
 * The nested RunBatcherStatusMediator turns on each status control whose item value is true after
 * subscription.
 */
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ProLink.DeviceUI
{
	public class RunBatcherOperationMediator : WidgetMediatorBase
	{
        #region Constructors

        /// <summary>
        /// Names subscribed in InitializeSubscription; the list is rebuilt on each call, so entries
        /// do not pile up across calls.
        /// </summary>
        private ArrayList _subscriptionItems;

        /// <summary>
        /// Initializes a new instance of the <see cref="RunBatcherOperationMediator"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dataConfiguration">The data configuration.</param>
        /// <param name="widgetDefinition">The widget definition.</param>
        public RunBatcherOperationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition) { }

		#endregion

		#region Public Methods
		
		public override void InitializeSubscription()
		{
			// A fresh list on each call means a second initialization subscribes the same nine
			// names again rather than adding to the old list.
			_subscriptionItems = new ArrayList();
            _subscriptionItems.Add(ItemIdentifierNames.DiscreteBatchState);
			_subscriptionItems.Add("DiscreteBatchFlowSource");
			_subscriptionItems.Add(ItemIdentifierNames.EndBatch);
            _subscriptionItems.Add("EnableDiscreteBatchResetOnStart");
            _subscriptionItems.Add("DiscreteBatchReadyToStart");
            _subscriptionItems.Add(ItemIdentifierNames.DiscreteOutput1Assignment);
            _subscriptionItems.Add(ItemIdentifierNames.DiscreteOutput2Assignment);
            _subscriptionItems.Add(ItemIdentifierNames.DiscreteOutput3Assignment);
            _subscriptionItems.Add("DiscreteBatchNumberOfStages");

            // Subscribe the widget's items to the item provider
            foreach (string str in _subscriptionItems)
            {
                // Each name is wrapped in an Item and subscribed on the widget; EnableControls
                // later looks up these same names in the subscription results.
                _DeviceWidget.SubscribeItem(new Core.Item(new ItemIdentifier(str)));
            }
        }

        /// <summary>
        /// Afters the subscribe.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="SubscriptionEvent"/> instance containing the event data.</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // The base handling runs before the unit text is trimmed and the buttons are set.
            base.AfterSubscribe(sender, eventArgs);
            this.SetTargetUnit();
            // Button and message states come only from the values in this subscription result; a
            // missing value keeps its default in EnableControls.
            EnableControls(eventArgs.ItemValueResultCollection);
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // With no result collection there is nothing to inspect after the base handling.
            if (eventArgs.ItemValueResultCollection == null) return;

            // Runs only on Modbus devices and only when this read returned
            // DiscreteBatchCurrentPresetNumber; that value is written as text to
            // DiscreteBatchPresetConfigIndex.
            if(Device.IsFeatureEnabled("IsModbus") && eventArgs.ItemValueResultCollection.Contains("DiscreteBatchCurrentPresetNumber"))
            {
                string PresetCurrentIndex = eventArgs.ItemValueResultCollection["DiscreteBatchCurrentPresetNumber"].Value.ToString();
                
                // Here we need to process the write operation on device.
                // when the deviceWidget reads all the DiscreteBatchPresetConfigIndex value will be populated based on CurrentPresetNumber
                // Once all the DiscreteBatchPresetConfigIndex value is populated. we need to write to the Configuration Values.
                Device.Write("DiscreteBatchPresetConfigIndex", PresetCurrentIndex);
            }
        }

        /// <summary>
        /// Devices the value changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="DataItemEventArgs"/> instance containing the event data.</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // Changes without an item or item name are ignored after the base handling.
            if (eventArgs.Item == null || eventArgs.Item.Name == null) return;

            if (Device.IsFeatureEnabled("IsModbus"))
            {

                //  When the preset index or the preset name changes,
                //  write back the value of Current Preset number to configuration.
                if(eventArgs.Item.Name == "DiscreteBatchPresetConfigIndex" || eventArgs.Item.Name == "DiscreteBatchPresetXName_Str22")
                {
                    DataItem dataItem = _DeviceWidget.GetItem("DiscreteBatchCurrentPresetNumber");
                    // The value written is the widget's current preset number, not the value of
                    // the item that changed.
                    Device.Write("DiscreteBatchPresetConfigIndex", dataItem.Value);

                }
            }
            // When the lockout target is enabled the current target control is disabled.

            if (Device.Identity.DeviceTypeCode == 65 && eventArgs.Item.Name == "EnableDiscreteBatchLockoutTarget")
            {
                // For device type code 65, a true lockout-target value disables the
                // DiscreteBatchCurrentTarget control and a false value enables it; nothing happens
                // when the control is missing.
                IProLinkControl currentTarget = _DeviceWidget.GetControl("DiscreteBatchCurrentTarget");
                if (Convert.ToBoolean(eventArgs.Item.Value) && currentTarget != null)
                {
                    _DeviceWidget.DisableControl(currentTarget);
                }
                else if (currentTarget != null)
                {
                    _DeviceWidget.EnableControl(currentTarget);
                }
            }
        }

        /// <summary>
        /// Reads each value into a local that keeps its default (-1 or false) when the item is
        /// absent. It then sets the two flash messages and the five buttons. If the batch state was
        /// not read, all five buttons stay enabled.
        /// </summary>
        private void EnableControls(ItemValueResultCollection itemValueResultCollection)
        {
            // Flow source code compared with DiscreteBatchFlowSource to choose which flash message
            // to show.
            int noFlowSource = 251;
            int batchState = -1;
            int flowSourceCode = -1;
            bool isEndBatch = false;
            bool isResetOnStart = false;
            bool isBatchReady = false;
            bool is_DI_Enabled = false;
            bool isPauseBatch = false;
            if (itemValueResultCollection != null)
            {
                if (itemValueResultCollection.Contains(ItemIdentifierNames.DiscreteBatchState))
                {
                    batchState = Convert.ToInt32(itemValueResultCollection[ItemIdentifierNames.DiscreteBatchState].Value);
                }

                if (itemValueResultCollection.Contains("DiscreteBatchFlowSource"))
                {
                    flowSourceCode = Convert.ToInt32(itemValueResultCollection["DiscreteBatchFlowSource"].Value);    
                }

                if (itemValueResultCollection.Contains(ItemIdentifierNames.EndBatch))
                {
                    isEndBatch = Convert.ToBoolean(itemValueResultCollection[ItemIdentifierNames.EndBatch].Value);
                }
                // The output check runs only when all four items are present and all have
                // non-blank text; otherwise is_DI_Enabled stays false and the DO message can show.
                if (itemValueResultCollection.Contains(ItemIdentifierNames.DiscreteOutput2Assignment) && 
                    itemValueResultCollection.Contains(ItemIdentifierNames.DiscreteOutput1Assignment) && 
                    itemValueResultCollection.Contains(ItemIdentifierNames.DiscreteOutput3Assignment) && 
                    itemValueResultCollection.Contains("DiscreteBatchNumberOfStages"))
                {
                    string DO1 = string.Empty;
                    string DO2 = string.Empty;
                    string DO3 = string.Empty;
                    string NumofStages = string.Empty;
                    if (itemValueResultCollection[ItemIdentifierNames.DiscreteOutput1Assignment].Value !=null)
                    {
                        DO1 = itemValueResultCollection[ItemIdentifierNames.DiscreteOutput1Assignment].Value.ToString();
                    }
                    if (itemValueResultCollection[ItemIdentifierNames.DiscreteOutput2Assignment].Value != null)
                    {
                        DO2 = itemValueResultCollection[ItemIdentifierNames.DiscreteOutput2Assignment].Value.ToString();
                    }
                    if (itemValueResultCollection[ItemIdentifierNames.DiscreteOutput3Assignment].Value != null)
                    {
                        DO3 = itemValueResultCollection[ItemIdentifierNames.DiscreteOutput3Assignment].Value.ToString();
                    }
                    if (itemValueResultCollection["DiscreteBatchNumberOfStages"].Value != null)
                    {
                        NumofStages = itemValueResultCollection["DiscreteBatchNumberOfStages"].Value.ToString();
                    }
                    if (!string.IsNullOrWhiteSpace(DO1) && !string.IsNullOrWhiteSpace(DO2) && !string.IsNullOrWhiteSpace(DO3) && !string.IsNullOrWhiteSpace(NumofStages))
                    {
                        is_DI_Enabled = GetDOAssignmentState(DO1, DO2, DO3, NumofStages);
                    }
                }

                if (itemValueResultCollection.Contains("DiscreteBatchReadyToStart"))
                {
                    isBatchReady = Convert.ToBoolean(itemValueResultCollection["DiscreteBatchReadyToStart"].Value);
                }

                if (itemValueResultCollection.Contains("EnableDiscreteBatchResetOnStart"))
                {
                    isResetOnStart = Convert.ToBoolean(itemValueResultCollection["EnableDiscreteBatchResetOnStart"].Value);
                }
                if (itemValueResultCollection.Contains(ItemIdentifierNames.PauseBatch))
                {
                    isPauseBatch = Convert.ToBoolean(itemValueResultCollection[ItemIdentifierNames.PauseBatch].Value);
                }
            }

            const string _RunFillerFlowDisplayStatusItemName = "FlowSourcenotconfigured";

            const string _RunFillerDODisplayStatusItemName = "DOnotconfigured";

            // The flow message shows when the flow source code is 251. Device type codes 57 and 59
            // are excluded, and for them both messages are hidden.
            if (flowSourceCode == noFlowSource && Device.Identity.DeviceTypeCode != 57 && Device.Identity.DeviceTypeCode != 59)
            {
                ShoworHideDisplayStatus(ControlNames.RunFillerFlowFlashMessage,_RunFillerFlowDisplayStatusItemName, true);
            }
            else
            {
                ShoworHideDisplayStatus(ControlNames.RunFillerFlowFlashMessage, _RunFillerFlowDisplayStatusItemName, false);
            }
            // The DO message shows when a flow source is set but GetDOAssignmentState returned
            // false; for example, flow source 3 with is_DI_Enabled false on device type 20 shows
            // it.
            if (flowSourceCode != noFlowSource && !is_DI_Enabled && Device.Identity.DeviceTypeCode != 57 && Device.Identity.DeviceTypeCode != 59)
            {
                ShoworHideDisplayStatus(ControlNames.RunFillerDOFlashMessage, _RunFillerDODisplayStatusItemName, true);
            }                
            else
            {
                ShoworHideDisplayStatus(ControlNames.RunFillerDOFlashMessage, _RunFillerDODisplayStatusItemName, false);
            }

            // Buttons start enabled so they stay usable when no batch state was read.
            bool isresetBatch = true;
            bool isstartBatch = true;
            bool isStopBtach = true;
            bool isResumeBatch = true;
            bool isEndBtn = true;

            int batching = 2;
            int idle = 1;
            int stopped = 3;

            if (batchState != -1)
            {
                // Reset is enabled while batching or after end with reset-on-start off, or with
                // reset-on-start on and no flow source. Otherwise it is enabled only when idle
                // with reset-on-start off. For example, state 3, not ended, with reset-on-start
                // off gives false.
                if ((batchState == batching && !isResetOnStart) || (isEndBatch && !isResetOnStart) || (isResetOnStart && flowSourceCode == noFlowSource))
                {
                    isresetBatch = true;
                }
                else
                {
                    isresetBatch = batchState == idle && !isResetOnStart;
                }

                // Start is enabled when batching has ended with reset-on-start on, or when idle
                // with reset-on-start off, whatever DiscreteBatchReadyToStart says. For example,
                // state 1 with reset-on-start on gives false.
                if ((batchState == batching && isEndBatch && isResetOnStart) || (batchState == idle && !isResetOnStart && isBatchReady))
                {
                    isstartBatch = true;
                }                   
                else if (batchState == idle && !isResetOnStart)
                {
                    isstartBatch = true;
                }
                else
                {
                    isstartBatch = false;
                }

                // States used: 1 idle, 2 batching, 3 stopped. Stop is enabled only while batching
                // before end, and Resume only in stopped before end.
                isStopBtach = batchState == batching && !isEndBatch;
                
                isResumeBatch = batchState == stopped && !isEndBatch;
                // End is enabled while batching or stopped until the batch has ended; for example,
                // state 3 with isEndBatch false gives true.
                isEndBtn = (batchState == batching || batchState == stopped) && !isEndBatch;
                isPauseBatch = batchState == batching && !isPauseBatch;

            }
            // Each flag is applied by control name through SetControlState.
            EnableDisableButton("ResetCurrentTotal", isresetBatch);
            EnableDisableButton("StartBatch", isstartBatch);
            EnableDisableButton("StopBatch", isStopBtach);
            EnableDisableButton("ResumeBatch", isResumeBatch);
            EnableDisableButton("EndBatch", isEndBtn);
            
        }

        /// <summary>
        /// When isEnable is true, shows the status control and sets its status to itemName;
        /// otherwise it hides the control. A missing control, or one that is not a status control,
        /// is ignored.
        /// </summary>
        private void ShoworHideDisplayStatus(string StatusControl, string itemName, bool isEnable)
        {
            IProLinkStatusControl flashMessageControl = _DeviceWidget.GetControl(StatusControl) as IProLinkStatusControl;

            if (flashMessageControl != null)
            {
                if (isEnable)
                {
                    flashMessageControl.Visible = true;
                    flashMessageControl.SetStatus(itemName);
                }
                else
                {
                    flashMessageControl.Visible = false;                }
            }
        }

        /// <summary>
        /// Sets the target unit.
        /// </summary>
        private void SetTargetUnit()
        {
            // Keeps the text before the first "/" and writes it back as the flow source unit
            // item's value, so "g/sec" becomes "g". Empty segments are dropped, so "/min" becomes
            // "min".
            DataItem dataItem1 = _DeviceWidget.GetItem(ItemIdentifierNames.DiscreteBatchFlowSourceUnit);
            if (dataItem1 != null && !string.IsNullOrWhiteSpace(dataItem1.Text))
            {
                string[] itemToParse = dataItem1.Text.Split(new string[] { @"/" }, StringSplitOptions.RemoveEmptyEntries);
                if (!string.IsNullOrWhiteSpace(itemToParse[0]))
                {
                    dataItem1.SetValue(itemToParse[0]);
                }
            }
        }

        /// <summary>
        /// Checks the output assignments against the stage count. With 1 stage it returns true when
        /// any output is 110 or 109. With 2 stages it needs at least one output at 110 and one at
        /// 111. Any other count returns false; for example, DO1 110, DO2 111 and DO3 0 with 2
        /// stages give true. Non-numeric text makes Convert.ToInt32 throw FormatException.
        /// </summary>
        private bool GetDOAssignmentState(string DO1Value, string DO2Value, string DO3Value, string NumofStage)
        {
            int flowPulseRatio = 110;
            int flowRatePulseRatio = 111;            
            int completion = 109;

            int highFlow = -1;
            int lowFlow = -1;

            bool isflowDORatio = false;
            bool isCompletionDORatio = false;
            bool isfbDORatio = false;
            int ntStage = 0;
            bool is_DI_Enabled = false;

            int do1 = Convert.ToInt32(DO1Value);
            highFlow = Convert.ToInt32(DO2Value);
            lowFlow = Convert.ToInt32(DO3Value);
            ntStage = Convert.ToInt32(NumofStage);

                isflowDORatio = do1 == flowPulseRatio || highFlow == flowPulseRatio || lowFlow == flowPulseRatio;
 
                isCompletionDORatio = do1 == flowRatePulseRatio || highFlow == flowRatePulseRatio || lowFlow == flowRatePulseRatio;
 
                isfbDORatio = do1 ==  completion || highFlow == completion || lowFlow == completion;
 
            
            if (ntStage == 1)
            {
                is_DI_Enabled = isflowDORatio | isfbDORatio;
            }
            if (ntStage == 2)
            {
                is_DI_Enabled = isflowDORatio & isCompletionDORatio;
            }
            return is_DI_Enabled;   
        }

        private void EnableDisableButton(string dataItem, bool enable)
        {
            _DeviceWidget.SetControlState(dataItem, enable);
        }
            #endregion

        /// <summary>
        /// Nested mediator for batch status indicators. Its empty InitializeSubscription subscribes
        /// nothing, so it works only on the results passed to AfterSubscribe.
        /// </summary>
        public class RunBatcherStatusMediator : WidgetMediatorBase
        {
            private IProLinkStatusControl _StatusControl;
            private readonly Logger log = LogManager.GetCurrentClassLogger();

            /// <summary>
            /// Filled with twelve status item names by the constructor.
            /// </summary>
            private readonly List<string> _statusItem = new List<string>();

            public RunBatcherStatusMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
            {
                _statusItem.Add("DiscreteBatchBatchTimeout");
                _statusItem.Add("DiscreteBatchBatching");
                _statusItem.Add("DiscreteBatchBatchEndWarn");
                _statusItem.Add("DiscreteBatchBatchOverrun");
                _statusItem.Add("DiscreteBatchBatchPump");
                _statusItem.Add("DiscreteBatchBatchPrimaryValve");
                _statusItem.Add("DiscreteBatchBatchSecondaryValve");
                _statusItem.Add("DiscreteBatchAOCCalibrationActive");
                _statusItem.Add("DiscreteBatchReadyToStart");
                _statusItem.Add(ItemIdentifierNames.EndBatch);
                _statusItem.Add("DiscreteBatchStartWithoutReset");
                _statusItem.Add("DiscreteBatchCannotStart");

            }

            public override void InitializeSubscription()
            {
            }
            public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
            {
                base.AfterSubscribe(sender, eventArgs);
                RunBatcherEnableDisableStatus(eventArgs.ItemValueResultCollection);
            }

            /// <summary>
            /// Starts from the DiscreteBatchBatchTimeout control. For each non-null result whose
            /// value converts to true, it finds the control named after the item and sets its
            /// status to "True". DiscreteBatchPresetXName_Str22 is skipped, and false values leave
            /// their controls unchanged.
            /// </summary>
            internal void RunBatcherEnableDisableStatus(ItemValueResultCollection itemValueResultCollection)
            {

                // Any exception, such as a null collection or a value Convert.ToBoolean cannot
                // parse, is logged with its message and ends the loop for the remaining items.
                try
                {
                    _StatusControl = _StatusControl = _DeviceWidget.GetControl("DiscreteBatchBatchTimeout") as IProLinkStatusControl;
                    foreach (ItemValueResult itemValue in itemValueResultCollection)
                    {
                        if (itemValue != null && itemValue.Value != null && itemValue.Name != null && itemValue.Name != "DiscreteBatchPresetXName_Str22")
                        {
                            if (Convert.ToBoolean(itemValue.Value))
                            {
                                _StatusControl = _DeviceWidget.GetControl(itemValue.Name)
                                    as IProLinkStatusControl;
                                if (_StatusControl != null)
                                {
                                    _StatusControl.SetStatus(@"True");
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error(@"RunBatcherMediator.cs :: RunBatcherStatusMediator : RunBatcherEnableDisableStatus() - " + ex.Message);

                }
            }
        }
    }
}
