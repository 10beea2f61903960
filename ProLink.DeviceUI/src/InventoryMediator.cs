/*
 * Drives the inventory screen of a device widget. After each item read and after each
 * subscription, it runs the same pass over seven inventory slots and then publishes a state that
 * enables or disables individual inventory resets. The pass runs only for Gen5 devices and a
 * listed set of type codes. Within it, SetBatcherTotal lets slots whose source is set to the
 * batch-flow selection show the matching inventory value and units.
 * UpdateTotalizerInventoriesGroupName retitles each slot's group, and ShowInProgress enables or
 * disables each slot's start and stop buttons. Device and _DeviceWidget come from
 * WidgetMediatorBase.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    public class InventoryMediator : WidgetMediatorBase, IWidgetMediator
    {
        public InventoryMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// The base handler runs first; the slot pass and the state publication follow it.
        /// AfterSubscribe repeats this whole sequence, so a change here must be made in both.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // The state starts from the application-wide reset setting. Only the custody-transfer
            // check below can override it, and only for devices that pass the type gate.
            var state = ProLinkSettings.EnableInventoryTotalsReset ? "IndividualInventoryEnabled" : "IndividualInventoryDisabled";
            // Gate: Gen5 devices, or type codes 75, 76, 78, 79 or 82. Any other device skips
            // straight to publishing the setting-based state.
            if ((Device.IsGen5Device) || (Device.Identity.DeviceTypeCode == 78) ||
                (Device.Identity.DeviceTypeCode == 76) || (Device.Identity.DeviceTypeCode == 75) ||
                (Device.Identity.DeviceTypeCode == 79)||(Device.Identity.DeviceTypeCode==82))
            {
                // Batch-flow mapping applies to types 78 and 79, to type 70 at revision 380 or
                // above (38 when simulated or offline), and to type 72 at revision 284 or above
                // over Modbus (30 when simulated or offline). Types 70 and 72 are not in the
                // gate's list, so they reach this test only as Gen5 devices. For example, an
                // online type 70 at revision 379 is skipped.
                if ((Device.Identity.DeviceTypeCode == 70
                     && ((Device.Identity.SoftwareRevision >= 380) || (Device.IsFeatureSetMatch("IsSimulation Or IsOffline") && Device.Identity.SoftwareRevision >= 38)))
                    || ((Device.Identity.DeviceTypeCode == 78) || (Device.Identity.DeviceTypeCode == 79) ||
                        (Device.Identity.DeviceTypeCode == 72 &&
                         ((Device.Identity.SoftwareRevision >= 284 && Device.IsFeatureEnabled("IsModbus")) ||
                          (Device.IsFeatureSetMatch("IsSimulation Or IsOffline") && Device.Identity.SoftwareRevision >= 30)))))
                {
                    // Inventory slots 1 to 7 pair the device items Totalizer8InvSourceConfig
                    // through Totalizer14InvSourceConfig with the controls ConfigInventry1 through
                    // ConfigInventry7.
                    SetBatcherTotal("Totalizer8InvSourceConfig", "ConfigInventry1");
                    SetBatcherTotal("Totalizer9InvSourceConfig", "ConfigInventry2");
                    SetBatcherTotal("Totalizer10InvSourceConfig", "ConfigInventry3");
                    SetBatcherTotal("Totalizer11InvSourceConfig", "ConfigInventry4");
                    SetBatcherTotal("Totalizer12InvSourceConfig", "ConfigInventry5");
                    SetBatcherTotal("Totalizer13InvSourceConfig", "ConfigInventry6");
                    SetBatcherTotal("Totalizer14InvSourceConfig", "ConfigInventry7");
                }

                // A licensed custody-transfer feature forces individual resets off, whatever the
                // setting says.
                if(Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed"))
                {
                    state = "IndividualInventoryDisabled";
                }
                // Labels and buttons are refreshed for every device that passes the outer gate,
                // even when the batch-flow mapping above was skipped.
                UpdateTotalizerInventoriesGroupName();
                ShowInProgress("StartStopInventory1", "StartInventory1", "StopInventory1");
                ShowInProgress("StartStopInventory2", "StartInventory2", "StopInventory2");
                ShowInProgress("StartStopInventory3", "StartInventory3", "StopInventory3");
                ShowInProgress("StartStopInventory4", "StartInventory4", "StopInventory4");
                ShowInProgress("StartStopInventory5", "StartInventory5", "StopInventory5");
                ShowInProgress("StartStopInventory6", "StartInventory6", "StopInventory6");
                ShowInProgress("StartStopInventory7", "StartInventory7", "StopInventory7");
            }
            // The state is published on every call, including for devices outside the gate.
            _DeviceWidget.PublishState(state); 
        }

        /// <summary>
        /// Same sequence as AfterReadItems, run for the subscription event.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            var state = ProLinkSettings.EnableInventoryTotalsReset ? "IndividualInventoryEnabled" : "IndividualInventoryDisabled";
            if ((Device.IsGen5Device) || (Device.Identity.DeviceTypeCode == 78) ||
                (Device.Identity.DeviceTypeCode == 76) || (Device.Identity.DeviceTypeCode == 75) ||
                (Device.Identity.DeviceTypeCode == 79)||(Device.Identity.DeviceTypeCode==82))
            {
                // Same device and revision conditions as in AfterReadItems, including the Modbus
                // requirement for type 72.
                if ((Device.Identity.DeviceTypeCode == 70
                     && ((Device.Identity.SoftwareRevision >= 380) || (Device.IsFeatureSetMatch("IsSimulation Or IsOffline") && Device.Identity.SoftwareRevision >= 38)))
                    || ((Device.Identity.DeviceTypeCode == 78) || (Device.Identity.DeviceTypeCode == 79) ||
                        (Device.Identity.DeviceTypeCode == 72 &&
                         ((Device.Identity.SoftwareRevision >= 284 && Device.IsFeatureEnabled("IsModbus")) ||
                          (Device.IsFeatureSetMatch("IsSimulation Or IsOffline") && Device.Identity.SoftwareRevision >= 30)))))
                {
                    SetBatcherTotal("Totalizer8InvSourceConfig", "ConfigInventry1");
                    SetBatcherTotal("Totalizer9InvSourceConfig", "ConfigInventry2");
                    SetBatcherTotal("Totalizer10InvSourceConfig", "ConfigInventry3");
                    SetBatcherTotal("Totalizer11InvSourceConfig", "ConfigInventry4");
                    SetBatcherTotal("Totalizer12InvSourceConfig", "ConfigInventry5");
                    SetBatcherTotal("Totalizer13InvSourceConfig", "ConfigInventry6");
                    SetBatcherTotal("Totalizer14InvSourceConfig", "ConfigInventry7");
                }
                // Same custody-transfer override as in AfterReadItems.
                if(Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed"))
                {
                    state = "IndividualInventoryDisabled";
                }
                UpdateTotalizerInventoriesGroupName();
                ShowInProgress("StartStopInventory1", "StartInventory1", "StopInventory1");
                ShowInProgress("StartStopInventory2", "StartInventory2", "StopInventory2");
                ShowInProgress("StartStopInventory3", "StartInventory3", "StopInventory3");
                ShowInProgress("StartStopInventory4", "StartInventory4", "StopInventory4");
                ShowInProgress("StartStopInventory5", "StartInventory5", "StopInventory5");
                ShowInProgress("StartStopInventory6", "StartInventory6", "StopInventory6");
                ShowInProgress("StartStopInventory7", "StartInventory7", "StopInventory7");
            }
            _DeviceWidget.PublishState(state); 
        }

        /// <summary>
        /// Sets a slot's buttons from its status item. A value of 1 disables start and enables
        /// stop, although secure mode keeps stop disabled too. A missing item, a null value or any
        /// other number enables start and disables stop. For example, status 1 with secure mode on
        /// leaves both buttons disabled. A present value must convert to Int16, or Convert throws.
        /// </summary>
        public void ShowInProgress(string varName, string cntrlName1, string cntrlName2)
        {
            var stopStatus = _DeviceWidget.GetItem(varName);
            if ((stopStatus != null) && (stopStatus.Value != null) && (Convert.ToInt16(stopStatus.Value) == 1))
            {
                ShowControl(cntrlName1, false);
                if (Device.IsFeatureEnabled("IsSecureModeEnabled"))
                {
                    ShowControl(cntrlName2, false);
                }
                else
                {
                    ShowControl(cntrlName2, true);
                }
            }
            else
            {
                ShowControl(cntrlName1, true);
                ShowControl(cntrlName2, false);
            }
        }

        /// <summary>
        /// Only ProLinkButton controls are enabled or disabled. A missing control, or one of
        /// another type, is left unchanged.
        /// </summary>
        private void ShowControl(string controlName, bool value)
        {
            var control = _DeviceWidget.GetControl(controlName);
            if (control != null)
            {
                var pc = control as ProLinkButton;
                if (pc != null)
                {
                    if (value)
                    {
                        _DeviceWidget.EnableControl(pc);
                    }
                    else
                    {
                        _DeviceWidget.DisableControl(pc);
                    }
                }
            }
        }

        /// <summary>
        /// Retitles the seven inventory groups from the device's dynamic labels for the matching
        /// ConfigInventry items.
        /// </summary>
        void UpdateTotalizerInventoriesGroupName()
        {
            SetLabel("Inventory1", "ConfigInventry1");
            SetLabel("Inventory2", "ConfigInventry2");
            SetLabel("Inventory3", "ConfigInventry3");
            SetLabel("Inventory4", "ConfigInventry4");
            SetLabel("Inventory5", "ConfigInventry5");
            SetLabel("Inventory6", "ConfigInventry6");
            SetLabel("Inventory7", "ConfigInventry7");
        }

        void SetLabel(string groupName, string itemName)
        {
            var control = _DeviceWidget.GetControl(groupName);
            if (control != null)
            {
                var groupControl = control as ProLinkGroupControl;
                // A group control without a Definition keeps its current label.
                if (groupControl != null && groupControl.Definition != null)
                {
                    // The label is passed as the format string itself, so any braces in it are
                    // read as format items.
                    var newLabelValue = string.Format(Device.GetDynamicLabel(itemName));

                    groupControl.SetLabelText(newLabelValue);
                }
            }
        }

         /// <summary>
         /// Acts only when the slot's source item reads "231". It copies the
         /// DiscreteBatchFlowSource value into that source item. It then shows the value and unit
         /// text of the inventory mapped to that batch-flow code on the slot's text control. For
         /// example, with DiscreteBatchFlowSource "5" and configureTotalizer "ConfigInventry3",
         /// ConfigInventry2's value is written into ConfigInventry3, and the unit text comes from
         /// StdOrSpclVolumeTotalOrInventUnitCode.
         /// </summary>
         public void SetBatcherTotal(string totalizerSource, string configureTotalizer)
        {
            var totalizersource = _DeviceWidget.GetItem(totalizerSource);

            var BatcherFlowSourceItem = _DeviceWidget.GetItem("DiscreteBatchFlowSource");
            string selectedInventoryName = string.Empty;
            string selectedSource = string.Empty;
            if (totalizersource != null && totalizersource.Value != null)
            {
                // A source item whose Value has not been read yet is skipped by the check above.
                if (totalizersource.Value.ToString() == "231")
                {
                    if (BatcherFlowSourceItem != null && BatcherFlowSourceItem.Value != null)
                    {
                        // Each code picks which inventory item to mirror and which unit-code item
                        // supplies its units. A code not listed leaves both names as empty
                        // strings.
                        switch (BatcherFlowSourceItem.Value.ToString())
                        {
                            case "0":
                                selectedInventoryName = "ConfigInventry1";
                                selectedSource = "StdOrSpclMassTotalOrInventUnitCode";
                                break;

                            case "5":
                                selectedInventoryName = "ConfigInventry2";
                                selectedSource = "StdOrSpclVolumeTotalOrInventUnitCode";
                                break;

                            case "16":
                                selectedInventoryName = "ConfigInventry3";
                                selectedSource = "StdOrSpclVolumeTotalOrInventUnitCode";
                                break;

                            case "23":
                                selectedInventoryName = "ConfigInventry5";
                                selectedSource = "StdOrSpclVolumeTotalOrInventUnitCode";
                                break;

                            case "26":
                                selectedInventoryName = "ConfigInventry6";
                                selectedSource = "StdOrSpclMassTotalOrInventUnitCode";
                                break;

                            case "29":
                                selectedInventoryName = "ConfigInventry7";
                                selectedSource = "StdOrSpclVolumeTotalOrInventUnitCode";
                                break;

                            case "62":
                                selectedInventoryName = "ConfigInventry4";
                                selectedSource = "GSVTotalOrInventUnitCode";
                                break;

                            // Code 91 mirrors the slot's own item and takes its units from the
                            // frequency-input unit code. The inner switch accepts only the seven
                            // slot names.
                            case "91":
                                selectedSource = "FrequencyInputTotalorInventoryUnitCode";
                                switch (configureTotalizer)
                                {
                                    case "ConfigInventry1":
                                    case "ConfigInventry2":
                                    case "ConfigInventry3":
                                    case "ConfigInventry4":
                                    case "ConfigInventry5":
                                    case "ConfigInventry6":
                                    case "ConfigInventry7":
                                        selectedInventoryName = configureTotalizer;
                                        break;
                                }
                                break;
                        }
                        // The batch-flow code is written into the slot's source item before the
                        // lookups, whichever case matched.
                        totalizersource.SetValue(BatcherFlowSourceItem.Value);
                        var source = _DeviceWidget.GetItem(selectedInventoryName);

                        var textControltotalizer = _DeviceWidget.GetControl(configureTotalizer) as TextControl;

                        // Looked up before the checks below, on every pass that reaches this
                        // point, even when nothing ends up displayed.
                        var siunitswithprefix = _DeviceWidget.GetOrCreateBindableDataItem(selectedSource).Text.ToString();
                        if (source != null && textControltotalizer != null && source.Value != null)
                        {
                            // In simulation or offline mode the value is not copied, but the unit
                            // text is still updated.
                            if (!Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
                            {
                                _DeviceWidget.SetValue(configureTotalizer, source.Value);
                            }
                            if (siunitswithprefix != null)
                            {
                                textControltotalizer.SetUnitText(siunitswithprefix);
                            }
                        }
                    }
                }
            }

        }
    }
}
