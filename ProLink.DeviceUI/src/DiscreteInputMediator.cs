/*
 * Drives a discrete-input widget: it relabels select controls, enables the polarity item and shows
 * or hides print and batch items according to the device's type code, revision, licensed features
 * and current values. Before a read, it sets the print/transfer screen label from the printer
 * feature set. After a read or a subscription, it sets the reset and start/stop labels from the
 * device's dynamic labels. Device value changes recompute polarity, print controls and batch
 * items. User changes recompute print controls for type 70 only.
 */
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;
using System.IO.Ports;
using System.Windows;

namespace ProLink.DeviceUI
{
    public class DiscreteInputMediator : WidgetMediatorBase, IWidgetMediator
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Name of the polarity item, whose enabled state EnableDisableBasedOnFeature sets.
        /// </summary>
        private readonly string DIINPUTPOLARITY = "DiscreteInput1Polarity";

        public DiscreteInputMediator(String name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }
        /// <summary>
        /// Runs after the base pre-read step. The label is set only when the control is found and
        /// is a SelectControl. A device matching the "Printer" feature set gets the print label
        /// key; every other device gets the reset label key.
        /// </summary>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            IProLinkControl PrintTransferControl = base._DeviceWidget.GetControl("DIAPrintWMTransferScreen");
            if (PrintTransferControl is SelectControl)
            {
                SelectControl prtTransferControl = PrintTransferControl as SelectControl;
                {
                    if (Device.IsFeatureSetMatch("Printer"))
                        prtTransferControl.SetLabel("PrintTransferScreen");
                    else
                        prtTransferControl.SetLabel("ResetTransferScreen");
                }
            }
        }
        /// <summary>
        /// Runs the base post-read step, then relabels select controls, then refreshes polarity.
        /// Type 70 devices also get their print controls recomputed from the values just read.
        /// Codes 76, 79 and 82 appear in both the reset-label list and the start/stop-label list,
        /// so those types receive both sets of labels.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            if (Device.Identity.DeviceTypeCode == 75 || Device.IsGen5Device || Device.Identity.DeviceTypeCode == 76 || 
                Device.Identity.DeviceTypeCode == 79 || Device.Identity.DeviceTypeCode == 82)
            {
                SetLabel("DIAResetMassTotal", "ResetConfigTotalizer1");
                SetLabel("DIAResetVolumeTotal", "ResetConfigTotalizer2");
                SetLabel("DIAResetAPIRefStdVolumeTotal", "ResetConfigTotalizer3");
                SetLabel("DIAResetGasStdVolumeTotal", "ResetConfigTotalizer4");
                SetLabel("DIAResetEDRefCorrectedVolumeTotal", "ResetConfigTotalizer5");
                SetLabel("DIAResetEDNetMassTotal", "ResetConfigTotalizer6");
                SetLabel("DIAResetEDNetVolumeTotal", "ResetConfigTotalizer7");

            }
            // Each start/stop control is paired with the dynamic label of the same totalizer or
            // inventory number, from 1 to 7.
            if (Device.Identity.DeviceTypeCode == 71 || Device.Identity.DeviceTypeCode == 72 || Device.Identity.DeviceTypeCode == 70 ||
                Device.Identity.DeviceTypeCode == 74 || Device.Identity.DeviceTypeCode == 78 || Device.Identity.DeviceTypeCode == 76 ||
                Device.Identity.DeviceTypeCode == 79 || Device.Identity.DeviceTypeCode == 73 || Device.Identity.DeviceTypeCode == 82)
            {
                SetLabel("DIAStartStopTotalizerMassTotal", "ConfigStartStopTotalizer1");
                SetLabel("DIAStartStopTotalizerVolumeTotal", "ConfigStartStopTotalizer2");
                SetLabel("DIAStartStopTotalizerAPIRefStdVolumeTotal", "ConfigStartStopTotalizer3");
                SetLabel("DIAStartStopTotalizerGasStdVolumeTotal", "ConfigStartStopTotalizer4");
                SetLabel("DIAStartStopTotalizerEDRefCorrectedVolumeTotal", "ConfigStartStopTotalizer5");
                SetLabel("DIAStartStopTotalizerEDNetMassTotal", "ConfigStartStopTotalizer6");
                SetLabel("DIAStartStopTotalizerEDNetVolumeTotal", "ConfigStartStopTotalizer7");
                SetLabel("DIAStartStopInventoryMassTotal", "ConfigStartStopInventory1");
                SetLabel("DIAStartStopInventoryVolumeTotal", "ConfigStartStopInventory2");
                SetLabel("DIAStartStopInventoryAPIRefStdVolumeTotal", "ConfigStartStopInventory3");
                SetLabel("DIAStartStopInventoryGasStdVolumeTotal", "ConfigStartStopInventory4");
                SetLabel("DIAStartStopInventoryEDRefCorrectedVolumeTotal", "ConfigStartStopInventory5");
                SetLabel("DIAStartStopInventoryEDNetMassTotal", "ConfigStartStopInventory6");
                SetLabel("DIAStartStopInventoryEDNetVolumeTotal", "ConfigStartStopInventory7");
            }
            // Recomputed after every read, so the polarity item follows the assignment value
            // currently held by the device.
            EnableDisableBasedOnFeature();
            if (Device.Identity.DeviceTypeCode == 70)
            {
                HideOrShowControls();
            }
        }

        /// <summary>
        /// Types 22 and 50 always have the polarity item enabled. Every other type enables it only
        /// when IsDIAssigned returns true and disables it otherwise.
        /// </summary>
        private void EnableDisableBasedOnFeature()
        {
            if (Device.Identity.DeviceTypeCode == 22 || Device.Identity.DeviceTypeCode == 50)
                _DeviceWidget.EnableItem(DIINPUTPOLARITY);
            else
                _DeviceWidget.EnableOrDisableItems(IsDIAssigned(), DIINPUTPOLARITY);
        }

        /// <summary>
        /// Polarity is refreshed before the base handler runs, and print controls after it. The
        /// batch items listed below are only ever shown here, never hidden, so once shown they stay
        /// visible until something else hides them.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            EnableDisableBasedOnFeature();
            base.DeviceValueChanged(sender, eventArgs);
            if (Device.Identity.DeviceTypeCode == 70)
            {
                HideOrShowControls();
            }
            if (Device.Identity.DeviceTypeCode == 72 || Device.Identity.DeviceTypeCode == 78)
            {
                HideOrShowControls5700E();
            }
            // The branches are checked in order, and the first one that matches wins. For example,
            // a type 70 device at revision 300 with the license shows the batch items. The same
            // device at revision 150 shows them only when simulation or offline is enabled,
            // because 150 passes the lower threshold of 30. Type 72 follows the same pattern with
            // thresholds of 200 and 20. Type 78 needs only the license.
            if (Device.Identity.DeviceTypeCode == 70 && Device.TransmitterRevision >= 300 && Device.IsFeatureEnabled("IsDiscreteBatchFeatureLicensed"))
            {
                _DeviceWidget.ShowOrHideItems(true, "EndDiscreteBatch", "InhibitBatch", "InhibitTotalizer", "ResetDiscreteBatch", "InhibitBatchFlow");
            }
            else if (Device.Identity.DeviceTypeCode == 72 && Device.TransmitterRevision >= 200 && Device.IsFeatureEnabled("IsDiscreteBatchFeatureLicensed"))
            {
                _DeviceWidget.ShowOrHideItems(true, "EndDiscreteBatch", "InhibitBatch", "InhibitTotalizer", "ResetDiscreteBatch", "InhibitBatchFlow");
            }
            else if (Device.Identity.DeviceTypeCode == 70)
            {
                if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
                {
                    if (Device.TransmitterRevision >= 30 && Device.IsFeatureEnabled("IsDiscreteBatchFeatureLicensed"))
                    {
                        _DeviceWidget.ShowOrHideItems(true, "EndDiscreteBatch", "InhibitBatch", "InhibitTotalizer", "ResetDiscreteBatch", "InhibitBatchFlow");
                    }
                }
            }
            else if (Device.Identity.DeviceTypeCode == 72)
            {
                if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
                {
                    if (Device.TransmitterRevision >= 20 && Device.IsFeatureEnabled("IsDiscreteBatchFeatureLicensed"))
                    {
                        _DeviceWidget.ShowOrHideItems(true, "EndDiscreteBatch", "InhibitBatch", "InhibitTotalizer", "ResetDiscreteBatch", "InhibitBatchFlow");
                    }
                }
            }
            else if (Device.Identity.DeviceTypeCode == 78 && Device.IsFeatureEnabled("IsDiscreteBatchFeatureLicensed"))
            {
                _DeviceWidget.ShowOrHideItems(true, "EndDiscreteBatch", "InhibitBatch", "InhibitTotalizer", "ResetDiscreteBatch", "InhibitBatchFlow");
            }
        }

        /// <summary>
        /// Reads the printer type, both ticket values and the world area code, then sets item and
        /// group visibility for types 72 and 78. It differs from HideOrShowControls in that it
        /// needs no channel or WiFi feature checks and does not touch the transfer-ticket controls.
        /// </summary>
        private void HideOrShowControls5700E()
        {
            UInt16 printerType = Device.ReadValue<UInt16>("PrinterTypeCode");
            UInt16 ticket = Device.ReadValue<UInt16>("PrintTicket");
            UInt16 transfertTicketn = Device.ReadValue<UInt16>("PrintTransferTicket");
            UInt16 worldArea = Device.ReadValue<UInt16>("WorldAreaCode");
            // A printer type value of 6 hides both ticket items and both action-assignment groups.
            // Any other value shows the ticket item. Its action group is shown unless the ticket
            // value is 251.
            if (printerType != 6)
            {
                _DeviceWidget.ShowOrHideItems(true, "PrintTicket");
                if (ticket != 251)
                    _DeviceWidget.ShowGroup("PDActionAssignment");
                else
                    _DeviceWidget.HideGroup("PDActionAssignment");

                // The transfer ticket and its action group require the custody transfer license
                // and a world area code of exactly 1. Otherwise, both are hidden.
                if (Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed") && worldArea == 1)
                {
                    _DeviceWidget.ShowOrHideItems(true, "PrintTransferTicket");
                    if (transfertTicketn != 251)
                        _DeviceWidget.ShowGroup("PTDActionAssignment");
                    else
                        _DeviceWidget.HideGroup("PTDActionAssignment");
                }
                else
                {
                    _DeviceWidget.ShowOrHideItems(false, "PrintTransferTicket");
                    _DeviceWidget.HideGroup("PTDActionAssignment");
                }
            }
            else
            {
                _DeviceWidget.ShowOrHideItems(false, "PrintTicket", "PrintTransferTicket");
                _DeviceWidget.HideGroup("PDActionAssignment");
                _DeviceWidget.HideGroup("PTDActionAssignment");
            }
        }

        /// <summary>
        /// Type 65 always counts as assigned. Every other type reads its assignment item, and only
        /// the value 5 counts as assigned. If the item has no definition, the result is false. An
        /// exception is logged and also yields false. For example, a type 78 device reading 5 from
        /// its channel B item returns true.
        /// </summary>
        bool IsDIAssigned()
        {
            bool returnValue = false;
            // Types 52, 57, 59 and 78 read the channel B assignment; every other type reads
            // channel C.
            string itemName = (Device.Identity.DeviceTypeCode == 52 || Device.Identity.DeviceTypeCode == 57 || Device.Identity.DeviceTypeCode == 59
                || Device.Identity.DeviceTypeCode == 78) ? "OutputChannelBTypeAssignment" : "OutputChannelCTypeAssignment";
            if (Device.Identity.DeviceTypeCode == 65)
            {
                return returnValue = true;
            }
            else
            {
                try
                {
                    DataItemDefinition def = Device.GetDataItemDefinition(itemName);
                    if (def != null)
                    {
                        int value = Device.ReadValue<int>(itemName);
                        if (value == 5)
                            returnValue = true;
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Exception Captured", ex);
                    return returnValue;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Finds the control by its group name and replaces its label text with the device's
        /// dynamic label for the given item. Missing controls, controls that are not
        /// SelectControls, and controls without a definition are skipped without error.
        /// </summary>
        void SetLabel(String groupName, string itemName)
        {
            IProLinkControl control = _DeviceWidget.GetControl(groupName);
            if (control != null)
            {
                SelectControl selectControl = control as SelectControl;
                if (selectControl != null && selectControl.Definition != null)
                {
                    String labelText = Device.GetDynamicLabel(itemName);
                    selectControl.SetLabelText(labelText);
                }
            }
        }

        /// <summary>
        /// Sets the same labels as AfterReadItems once the subscription completes, so the controls
        /// show device labels before the first read finishes. It does not touch polarity or
        /// visibility.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            if (Device.Identity.DeviceTypeCode == 75 || Device.IsGen5Device || Device.Identity.DeviceTypeCode == 76 ||
                Device.Identity.DeviceTypeCode == 79 || Device.Identity.DeviceTypeCode == 82)
            {
                SetLabel("DIAResetMassTotal", "ResetConfigTotalizer1");
                SetLabel("DIAResetVolumeTotal", "ResetConfigTotalizer2");
                SetLabel("DIAResetAPIRefStdVolumeTotal", "ResetConfigTotalizer3");
                SetLabel("DIAResetGasStdVolumeTotal", "ResetConfigTotalizer4");
                SetLabel("DIAResetEDRefCorrectedVolumeTotal", "ResetConfigTotalizer5");
                SetLabel("DIAResetEDNetMassTotal", "ResetConfigTotalizer6");
                SetLabel("DIAResetEDNetVolumeTotal", "ResetConfigTotalizer7");
            }
            // Unlike the list in AfterReadItems, this list leaves out codes 76 and 82. For those
            // types, the start/stop labels are set only after a read.
            if (Device.Identity.DeviceTypeCode == 71 || Device.Identity.DeviceTypeCode == 72 || Device.Identity.DeviceTypeCode == 70  ||
                Device.Identity.DeviceTypeCode == 74 || Device.Identity.DeviceTypeCode == 78 ||
                Device.Identity.DeviceTypeCode == 79 || Device.Identity.DeviceTypeCode == 73)
            {
                SetLabel("DIAStartStopTotalizerMassTotal", "ConfigStartStopTotalizer1");
                SetLabel("DIAStartStopTotalizerVolumeTotal", "ConfigStartStopTotalizer2");
                SetLabel("DIAStartStopTotalizerAPIRefStdVolumeTotal", "ConfigStartStopTotalizer3");
                SetLabel("DIAStartStopTotalizerGasStdVolumeTotal", "ConfigStartStopTotalizer4");
                SetLabel("DIAStartStopTotalizerEDRefCorrectedVolumeTotal", "ConfigStartStopTotalizer5");
                SetLabel("DIAStartStopTotalizerEDNetMassTotal", "ConfigStartStopTotalizer6");
                SetLabel("DIAStartStopTotalizerEDNetVolumeTotal", "ConfigStartStopTotalizer7");
                SetLabel("DIAStartStopInventoryMassTotal", "ConfigStartStopInventory1");
                SetLabel("DIAStartStopInventoryVolumeTotal", "ConfigStartStopInventory2");
                SetLabel("DIAStartStopInventoryAPIRefStdVolumeTotal", "ConfigStartStopInventory3");
                SetLabel("DIAStartStopInventoryGasStdVolumeTotal", "ConfigStartStopInventory4");
                SetLabel("DIAStartStopInventoryEDRefCorrectedVolumeTotal", "ConfigStartStopInventory5");
                SetLabel("DIAStartStopInventoryEDNetMassTotal", "ConfigStartStopInventory6");
                SetLabel("DIAStartStopInventoryEDNetVolumeTotal", "ConfigStartStopInventory7");
            }
        }

        /// <summary>
        /// User edits can change the printer or ticket values, so type 70 recomputes print
        /// visibility right after the base handler.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            if (Device.Identity.DeviceTypeCode == 70)
            {
                HideOrShowControls();
            }
        }
        /// <summary>
        /// The type 70 version of the print-visibility logic. It also requires the channel E
        /// license, and the transfer ticket additionally requires WiFi to be disabled. It toggles
        /// the transfer-ticket total and inventory controls only when both are found. CTEResetOnly
        /// follows them whenever it exists.
        /// </summary>
        void HideOrShowControls()
        {
            UInt16 printerType = Device.ReadValue<UInt16>("PrinterTypeCode");
            UInt16 ticket = Device.ReadValue<UInt16>("PrintTicket");
            UInt16 transfertTicketn = Device.ReadValue<UInt16>("PrintTransferTicket");
            UInt16 worldArea = Device.ReadValue<UInt16>("WorldAreaCode");
            IProLinkControl tranTktTot = _DeviceWidget.GetControl("TranstktTot");
            IProLinkControl trasTktInventories = _DeviceWidget.GetControl("TrasTktInventories");
            IProLinkControl CTEResetOnly = _DeviceWidget.GetControl("CTEResetOnly");
            // A printer type of 6, or a missing channel E license, hides both ticket items and
            // both groups. The three transfer controls keep whatever visibility they already had.
            if (printerType != 6 && Device.IsFeatureEnabled("IsChannelELicensed"))
            {
                _DeviceWidget.ShowOrHideItems(true, "PrintTicket");
                if (ticket != 251)
                    _DeviceWidget.ShowGroup("PDActionAssignment");
                else
                    _DeviceWidget.HideGroup("PDActionAssignment");

                // The transfer ticket is shown only with the custody transfer license, a world
                // area code of exactly 1, and no WiFi feature. Failing any of these hides the
                // transfer controls.
                if (Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed") && worldArea == 1 && !Device.IsFeatureEnabled("IsWiFi"))
                {
                    _DeviceWidget.ShowOrHideItems(true, "PrintTransferTicket");
                    if (trasTktInventories != null && tranTktTot != null)
                    {
                        trasTktInventories.Visible = true;
                        tranTktTot.Visible = true;
                        // Callers reach this method only for type 70, so this check passes
                        // whenever the control exists.
                        if (Device.Identity.DeviceTypeCode == 70 && CTEResetOnly != null)
                            CTEResetOnly.Visible = true;
                    }
                    if (transfertTicketn != 251)
                        _DeviceWidget.ShowGroup("PTDActionAssignment");
                    else
                        _DeviceWidget.HideGroup("PTDActionAssignment");
                }
                else
                {
                    if (trasTktInventories != null && tranTktTot != null)
                    {
                        trasTktInventories.Visible = false;
                        tranTktTot.Visible = false;
                        if (Device.Identity.DeviceTypeCode == 70 && CTEResetOnly != null)
                            CTEResetOnly.Visible = false;
                    }
                    _DeviceWidget.ShowOrHideItems(false, "PrintTransferTicket");
                    _DeviceWidget.HideGroup("PTDActionAssignment");
                }
            }
            else
            {
                _DeviceWidget.ShowOrHideItems(false, "PrintTicket", "PrintTransferTicket");
                _DeviceWidget.HideGroup("PDActionAssignment");
                _DeviceWidget.HideGroup("PTDActionAssignment");
            }
        }
    }
}
