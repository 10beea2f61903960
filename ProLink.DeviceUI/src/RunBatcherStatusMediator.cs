/*
 * Lights batch status indicators from the results of the first subscription. Each result whose
 * value converts to true has its same-named status control set to True. Results that convert to
 * false are not touched, and the shown code only ever calls SetStatus with True. The constructor
 * records twelve batch status item names in a list.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;
using System.Collections.Generic;


namespace ProLink.DeviceUI
{
    public class RunBatcherStatusMediator : WidgetMediatorBase, IWidgetMediator
    {       
        #region Data members      
        IProLinkStatusControl _StatusControl;
        /// <summary>
        /// Holds the twelve batch status item names added by the constructor, in insertion order.
        /// </summary>
        List<string> _statusItem = new List<string>();
        #endregion

        #region Constructor
        public RunBatcherStatusMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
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
            _statusItem.Add("EndBatch");
            _statusItem.Add("DiscreteBatchStartWithoutReset");
            _statusItem.Add("DiscreteBatchCannotStart");
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Empty, and does not call base.InitializeSubscription.
        /// </summary>
        public override void InitializeSubscription()
        {

        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // The status pass uses exactly the items delivered with this subscription event, after
            // the base handling has run.
            RunBatcherEnableDisableStatus(eventArgs.ItemValueResultCollection);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Null entries, entries with a null name and entries with a null value are skipped.
        /// Convert.ToBoolean treats non-zero numbers and the text true in any case as true. Text it
        /// cannot parse throws FormatException, which the catch absorbs, ending the loop so later
        /// results are not processed.
        /// </summary>
        internal void RunBatcherEnableDisableStatus(ItemValueResultCollection itemValueResultCollection)
        {
            try
            {
                this._StatusControl = this._StatusControl = this._DeviceWidget.GetControl("DiscreteBatchBatchTimeout") as IProLinkStatusControl;
                foreach (ItemValueResult itemValueResult in itemValueResultCollection)
                {
                    if (itemValueResult != null && itemValueResult.Value != null && itemValueResult.Name != null)
                    {
                        if (itemValueResult.Name != "DiscreteBatchPresetXName_Str22" && Convert.ToBoolean(itemValueResult.Value))// item name is to be ignored
                        {
                            // Only names with a matching IProLinkStatusControl are updated; names
                            // without such a control are ignored.
                            this._StatusControl = this._DeviceWidget.GetControl(itemValueResult.Name) as IProLinkStatusControl;
                            if (this._StatusControl != null)
                            {
                                this._StatusControl.SetStatus("True");
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        internal void RunBatcherShowDisplayStatus(string itemName)
        {
        }
        internal void RunBatcherHideDisplayStatus(string itemName)
        {

        }
        #endregion
    }
}
