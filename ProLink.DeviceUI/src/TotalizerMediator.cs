/*
 * Drives the totalizer screen of a device widget. After each item read and after each
 * subscription, it runs a pass over seven totalizer slots. For Gen5 devices and a listed set of
 * type codes, SetBatcherTotal lets slots whose source is set to the batch-flow selection show the
 * matching totalizer value and units. UpdateTotalizerInventoriesGroupName retitles each group, and
 * ShowInProgress enables or disables each slot's start and stop buttons. The reset state comes
 * only from ProLinkSettings and is published before each read and on subscription, not after
 * reads. Device and _DeviceWidget come from WidgetMediatorBase.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;
namespace ProLink.DeviceUI
{
    public class TotalizerMediator : WidgetMediatorBase, IWidgetMediator
    {
        public TotalizerMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Publishes the reset state before each read, so every device gets it, including those
        /// failing the type gate. No custody-transfer override applies on this screen.
        /// </summary>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);

            var state = ProLinkSettings.EnableInventoryTotalsReset ? "IndividualInventoryEnabled" : "IndividualInventoryDisabled";
            _DeviceWidget.PublishState(state);
        }

        /// <summary>
        /// Unlike AfterSubscribe, this handler publishes no state; the state published in
        /// BeforeReadItems stands.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // Gate: Gen5 devices, or type codes 75, 76, 78, 79 or 82. Any other device gets no
            // slot pass.
            if ((Device.IsGen5Device) || (Device.Identity.DeviceTypeCode == 78) ||
                (Device.Identity.DeviceTypeCode == 76) || (Device.Identity.DeviceTypeCode == 75) ||
                (Device.Identity.DeviceTypeCode == 79)||(Device.Identity.DeviceTypeCode==82))
            {
                // Batch-flow mapping applies to types 78 and 79, to type 70 at revision 380 or
                // above (38 when simulated or offline), and to type 72 at revision 284 or above
                // over Modbus (30 when simulated or offline). Types 70 and 72 pass the gate only
                // as Gen5 devices.
                if ((Device.Identity.DeviceTypeCode == 70
                     && ((Device.Identity.SoftwareRevision >= 380) || (Device.IsFeatureSetMatch("IsSimulation Or IsOffline") && Device.Identity.SoftwareRevision >= 38)))
                    || ((Device.Identity.DeviceTypeCode == 78) || (Device.Identity.DeviceTypeCode == 79 ) ||
                        (Device.Identity.DeviceTypeCode == 72 &&
                         ((Device.Identity.SoftwareRevision >= 284 && Device.IsFeatureEnabled("IsModbus")) ||
                          (Device.IsFeatureSetMatch("IsSimulation Or IsOffline") && Device.Identity.SoftwareRevision >= 30)))))
                {
                    // Totalizer slots 1 to 7 pair the device items Totalizer1SourceConfig through
                    // Totalizer7SourceConfig with the controls ConfigTotalizer1 through
                    // ConfigTotalizer7.
                    SetBatcherTotal("Totalizer1SourceConfig", "ConfigTotalizer1");
                    SetBatcherTotal("Totalizer2SourceConfig", "ConfigTotalizer2");
                    SetBatcherTotal("Totalizer3SourceConfig", "ConfigTotalizer3");
                    SetBatcherTotal("Totalizer4SourceConfig", "ConfigTotalizer4");
                    SetBatcherTotal("Totalizer5SourceConfig", "ConfigTotalizer5");
                    SetBatcherTotal("Totalizer6SourceConfig", "ConfigTotalizer6");
                    SetBatcherTotal("Totalizer7SourceConfig", "ConfigTotalizer7");
                }
                // Labels and buttons are refreshed for every gated device, even when the mapping
                // above was skipped.
                UpdateTotalizerInventoriesGroupName();
                ShowInProgress("StartStopTotalizer1", "StartTotalizer1", "StopTotalizer1");
                ShowInProgress("StartStopTotalizer2", "StartTotalizer2", "StopTotalizer2");
                ShowInProgress("StartStopTotalizer3", "StartTotalizer3", "StopTotalizer3");
                ShowInProgress("StartStopTotalizer4", "StartTotalizer4", "StopTotalizer4");
                ShowInProgress("StartStopTotalizer5", "StartTotalizer5", "StopTotalizer5");
                ShowInProgress("StartStopTotalizer6", "StartTotalizer6", "StopTotalizer6");
                ShowInProgress("StartStopTotalizer7", "StartTotalizer7", "StopTotalizer7");
            }
        }

        /// <summary>
        /// Publishes the setting-based state first, then runs the same slot pass as AfterReadItems.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            var state = ProLinkSettings.EnableInventoryTotalsReset ? "IndividualInventoryEnabled" : "IndividualInventoryDisabled";
            _DeviceWidget.PublishState(state);
            if ((Device.IsGen5Device) || (Device.Identity.DeviceTypeCode == 78) ||
                (Device.Identity.DeviceTypeCode == 76) || (Device.Identity.DeviceTypeCode == 75) ||
                (Device.Identity.DeviceTypeCode == 79)||(Device.Identity.DeviceTypeCode==82))
            {
                // For type 72, this test accepts revision 284 or above without the IsModbus check
                // that AfterReadItems applies. Otherwise the conditions match.
                if ((Device.Identity.DeviceTypeCode == 70
                     && ((Device.Identity.SoftwareRevision >= 380) || (Device.IsFeatureSetMatch("IsSimulation Or IsOffline") && Device.Identity.SoftwareRevision >= 38)))
                    || ((Device.Identity.DeviceTypeCode == 78) || (Device.Identity.DeviceTypeCode == 79 ) ||
                        (Device.Identity.DeviceTypeCode == 72 &&
                         ((Device.Identity.SoftwareRevision >= 284) ||
                          (Device.IsFeatureSetMatch("IsSimulation Or IsOffline") && Device.Identity.SoftwareRevision >= 30)))))
                {
                    SetBatcherTotal("Totalizer1SourceConfig", "ConfigTotalizer1");
                    SetBatcherTotal("Totalizer2SourceConfig", "ConfigTotalizer2");
                    SetBatcherTotal("Totalizer3SourceConfig", "ConfigTotalizer3");
                    SetBatcherTotal("Totalizer4SourceConfig", "ConfigTotalizer4");
                    SetBatcherTotal("Totalizer5SourceConfig", "ConfigTotalizer5");
                    SetBatcherTotal("Totalizer6SourceConfig", "ConfigTotalizer6");
                    SetBatcherTotal("Totalizer7SourceConfig", "ConfigTotalizer7");
                }
                UpdateTotalizerInventoriesGroupName();
                ShowInProgress("StartStopTotalizer1", "StartTotalizer1", "StopTotalizer1");
                ShowInProgress("StartStopTotalizer2", "StartTotalizer2", "StopTotalizer2");
                ShowInProgress("StartStopTotalizer3", "StartTotalizer3", "StopTotalizer3");
                ShowInProgress("StartStopTotalizer4", "StartTotalizer4", "StopTotalizer4");
                ShowInProgress("StartStopTotalizer5", "StartTotalizer5", "StopTotalizer5");
                ShowInProgress("StartStopTotalizer6", "StartTotalizer6", "StopTotalizer6");
                ShowInProgress("StartStopTotalizer7", "StartTotalizer7", "StopTotalizer7");
            }
        }

        /// <summary>
        /// Acts only when the slot's source item reads "231". It copies the DiscreteBatchFlowSource
        /// value into that source item. It then shows the value and unit text of the totalizer
        /// mapped to that batch-flow code on the slot's text control. For example, with
        /// DiscreteBatchFlowSource "62" and configureTotalizer "ConfigTotalizer1",
        /// ConfigTotalizer4's value is written into ConfigTotalizer1, and the unit text comes from
        /// GSVTotalOrInventUnitCode.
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
                        // Each code picks which totalizer item to mirror and which unit-code item
                        // supplies its units. A code not listed leaves both names as empty
                        // strings.
                        switch (BatcherFlowSourceItem.Value.ToString())
                        {

                            case "0":
                                selectedInventoryName = "ConfigTotalizer1";
                                selectedSource = "StdOrSpclMassTotalOrInventUnitCode";
                                break;

                            case "5":
                                selectedInventoryName = "ConfigTotalizer2";
                                selectedSource = "StdOrSpclVolumeTotalOrInventUnitCode";
                                break;

                            case "16":
                                selectedInventoryName = "ConfigTotalizer3";
                                selectedSource = "StdOrSpclVolumeTotalOrInventUnitCode";
                                break;

                            case "23":
                                selectedInventoryName = "ConfigTotalizer5";
                                selectedSource = "StdOrSpclVolumeTotalOrInventUnitCode";
                                break;

                            case "26":
                                selectedInventoryName = "ConfigTotalizer6";
                                selectedSource = "StdOrSpclMassTotalOrInventUnitCode";
                                break;

                            case "29":
                                selectedInventoryName = "ConfigTotalizer7";
                                selectedSource = "StdOrSpclVolumeTotalOrInventUnitCode";
                                break;

                            case "62":
                                selectedInventoryName = "ConfigTotalizer4";
                                selectedSource = "GSVTotalOrInventUnitCode";
                                break;

                            // Code 91 mirrors the slot's own item, taking only its units from the
                            // frequency-input unit code. The inner switch accepts just the seven
                            // slot names.
                            case "91":
                                selectedSource = "FrequencyInputTotalorInventoryUnitCode";
                                switch (configureTotalizer)
                                {
                                    case "ConfigTotalizer1":
                                    case "ConfigTotalizer2":
                                    case "ConfigTotalizer3":
                                    case "ConfigTotalizer4":
                                    case "ConfigTotalizer5":
                                    case "ConfigTotalizer6":
                                    case "ConfigTotalizer7":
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

                        // Looked up on every pass that reaches this point, before the checks below
                        // decide whether anything is displayed.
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

        /// <summary>
        /// Does nothing when either control name is blank. Otherwise, a status of 1 disables start
        /// and enables stop, unless secure mode keeps stop disabled as well. A missing item, a null
        /// value or any other number enables start and disables stop. A present value must convert
        /// to Int16, or Convert throws.
        /// </summary>
        public void ShowInProgress(string varName, string cntrlName1, string cntrlName2)
        {
            var stopStatus = _DeviceWidget.GetItem(varName);
            if ((!string.IsNullOrWhiteSpace(cntrlName1)) && (!string.IsNullOrWhiteSpace(cntrlName2)))
            {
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
        }

        /// <summary>
        /// Only ProLinkButton controls are enabled or disabled. A missing control, or one of
        /// another type, is ignored.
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
        /// Retitles the seven totalizer groups from the device's dynamic labels for the matching
        /// ConfigTotalizer items.
        /// </summary>
        void UpdateTotalizerInventoriesGroupName()
        {
            SetLabel("Totalizer1", "ConfigTotalizer1");
            SetLabel("Totalizer2", "ConfigTotalizer2");
            SetLabel("Totalizer3", "ConfigTotalizer3");
            SetLabel("Totalizer4", "ConfigTotalizer4");
            SetLabel("Totalizer5", "ConfigTotalizer5");
            SetLabel("Totalizer6", "ConfigTotalizer6");
            SetLabel("Totalizer7", "ConfigTotalizer7");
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

    }
}
