/*
 * Operations and widget mediators for totalizer and inventory commands. Each operation chooses
 * what to write from OperationDefinition.Name and writes it to Device. On a status that is not
 * good, it shows a message box built from resource strings, the device's write-protection message
 * and the current time. WriteModTotItems maps four mode names to integer codes for
 * "FieldbusTOTModeTot". The start/stop classes map fourteen names each to a start, stop or shared
 * item, chosen by the "IsHart" feature. The flush operation writes a command and then polls it.
 * The two mediators hook BeforeWriteItems to replace blank user-defined names with a single space.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Infrastructure;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    #region Totalizer
    #region Write Mod Tot Items Operations
    /// <summary>
    /// Sets the totalizer mode item "FieldbusTOTModeTot" to a code chosen by the operation's name.
    /// </summary>
    public class WriteModTotItems : OperationBase 
    {
        public WriteModTotItems(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Write Mod Tot Items to device
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            // If the base check DeathByStupidity fails, the method returns false and writes
            // nothing.
            if (!DeathByStupidity())
            {
                return false;
            }

            // Mode codes written for each name: Balanced is 0, PositiveOnly is 1, NegativeOnly is
            // 2 and Hold is 3.
            if (OperationDefinition.Name == "WriteModTotBalanced")
            {
                StatusCode code = Device.Write("FieldbusTOTModeTot", 0);
                if (StatusCode.IsGood(code))
                {
                    return true;
                }
                else
                {
                    // The rejection message joins the generic "rejected" text, the localized
                    // write-protection reason and a timestamp.
                    ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + System.DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                    return false;
                }
  
            }
            else if (OperationDefinition.Name == "WriteModTotHold")
            {
                StatusCode code = Device.Write("FieldbusTOTModeTot", 3);
                if (StatusCode.IsGood(code))
                {
                    return true;
                }
                else
                {
                    ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + System.DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                    return false;
                }

            }
            else if (OperationDefinition.Name == "WriteModTotPositiveOnly")
            {
                StatusCode code = Device.Write("FieldbusTOTModeTot", 1);
                if (StatusCode.IsGood(code))
                {
                    return true;

                }
                else
                {
                    ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + System.DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                    return false;
                }

            }
            else if (OperationDefinition.Name == "WriteModTotNegativeOnly")
            {
                StatusCode code = Device.Write("FieldbusTOTModeTot", 2);
                if (StatusCode.IsGood(code))
                {
                    return true;
                }
                else
                {
                    ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + System.DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                    return false;
                }

            }
            // A name that matches none of the four modes returns true without writing. The
            // start/stop operations below return false in that case.
            return true;
        }
    }
    #endregion

    #region Start Stop Totaliser /Inventory Operation Class
    /// <summary>
    /// Start Stop Totalizer 
    /// </summary>
    public class StartStopAllTotalizerOperation : OperationBase 
    {
        public StartStopAllTotalizerOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Builds a single ItemValue from the operation's name and writes it as a one-item
        /// collection.
        /// </summary>
        public override bool Execute()
        {
            var resProvider = _DeviceWidget.Context.ResourceProvider;
            ItemValueCollection collection = new ItemValueCollection();
            ItemValue item = new ItemValue();
            // On a HART device each command has its own item. Otherwise one item per totalizer
            // carries true for start and false for stop. For example, "StopTotalizer3Operation"
            // writes Totalizer3Stop = false on HART and StartStopTotalizer3 = false otherwise.
            if (OperationDefinition.Name == "StartTotalizer1Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Totalizer1Start"; } else { item.Name = "StartStopTotalizer1"; }
                item.Value = true;
            }
            else if (OperationDefinition.Name == "StopTotalizer1Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Totalizer1Stop"; } else { item.Name = "StartStopTotalizer1"; }
                item.Value = false;
            }


            else if (OperationDefinition.Name == "StartTotalizer2Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Totalizer2Start"; } else { item.Name = "StartStopTotalizer2"; }
                item.Value = true;
            }
            else if (OperationDefinition.Name == "StopTotalizer2Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Totalizer2Stop"; } else { item.Name = "StartStopTotalizer2"; }
                item.Value = false;
            }

            else if (OperationDefinition.Name == "StartTotalizer3Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Totalizer3Start"; } else { item.Name = "StartStopTotalizer3"; }
                item.Value = true;
            }
            else if (OperationDefinition.Name == "StopTotalizer3Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Totalizer3Stop"; } else { item.Name = "StartStopTotalizer3"; }
                item.Value = false;
            }

            else if (OperationDefinition.Name == "StartTotalizer4Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Totalizer4Start"; } else { item.Name = "StartStopTotalizer4"; }
                item.Value = true;
            }
            else if (OperationDefinition.Name == "StopTotalizer4Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Totalizer4Stop"; } else { item.Name = "StartStopTotalizer4"; }
                item.Value = false;
            }

            else if (OperationDefinition.Name == "StartTotalizer5Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Totalizer5Start"; } else { item.Name = "StartStopTotalizer5"; }
                item.Value = true;
            }
            else if (OperationDefinition.Name == "StopTotalizer5Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Totalizer5Stop"; } else { item.Name = "StartStopTotalizer5"; }
                item.Value = false;
            }

            else if (OperationDefinition.Name == "StartTotalizer6Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Totalizer6Start"; } else { item.Name = "StartStopTotalizer6"; }
                item.Value = true;
            }
            else if (OperationDefinition.Name == "StopTotalizer6Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Totalizer6Stop"; } else { item.Name = "StartStopTotalizer6"; }
                item.Value = false;
            }

            else if (OperationDefinition.Name == "StartTotalizer7Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Totalizer7Start"; } else { item.Name = "StartStopTotalizer7"; }
                item.Value = true;
            }
            else if (OperationDefinition.Name == "StopTotalizer7Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Totalizer7Stop"; } else { item.Name = "StartStopTotalizer7"; }
                item.Value = false;
            }
            else
            {
                // Unknown operation names write nothing and report failure.
                return false;
            }

            ItemResultCollection resultItem = null;
            DiagnosticInfoCollection diagnosticInfo = null;
            collection.Add(item);
            // Only the overall status is checked. The per-item results and diagnostics returned
            // here are ignored.
            var result = Device.Write(new OperationContext(),collection, out resultItem, out diagnosticInfo);

            if (!StatusCode.IsGood(result))
            {
                ProlinkMessageBox.Show(resProvider.GetString("TransmitterRejectedValue") + "\n\n" + resProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + System.DateTime.Now.ToString(), resProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                return false;
            }

            // Failures already returned above, so this line returns true.
            return StatusCode.IsGood(result);
        }
    }

    /// <summary>
    /// Start Stop Inventory
    /// </summary>
    public class StartStopAllInventoriesOperation : OperationBase
    {
        public StartStopAllInventoriesOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Maps the operation's name to one item and value, writes it, and shows the rejection
        /// message on a bad status.
        /// </summary>
        public override bool Execute()
        {
            var resProvider = _DeviceWidget.Context.ResourceProvider;
            ItemValueCollection collection = new ItemValueCollection();
            ItemValue item = new ItemValue();
            // For example, "StartInventory5Operation" writes Inventory5Start = true on a HART
            // device and StartStopInventory5 = true otherwise.
            if (OperationDefinition.Name == "StartInventory1Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Inventory1Start"; } else { item.Name = "StartStopInventory1"; }
                item.Value = true;
            }
            else if (OperationDefinition.Name == "StopInventory1Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Inventory1Stop"; } else { item.Name = "StartStopInventory1"; }
                item.Value = false;
            }


            else if (OperationDefinition.Name == "StartInventory2Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Inventory2Start"; } else { item.Name = "StartStopInventory2"; }
                item.Value = true;
            }
            else if (OperationDefinition.Name == "StopInventory2Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Inventory2Stop"; } else { item.Name = "StartStopInventory2"; }
                item.Value = false;
            }

            else if (OperationDefinition.Name == "StartInventory3Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Inventory3Start"; } else { item.Name = "StartStopInventory3"; }
                item.Value = true;
            }
            else if (OperationDefinition.Name == "StopInventory3Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Inventory3Stop"; } else { item.Name = "StartStopInventory3"; }
                item.Value = false;
            }

            else if (OperationDefinition.Name == "StartInventory4Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Inventory4Start"; } else { item.Name = "StartStopInventory4"; }
                item.Value = true;
            }
            else if (OperationDefinition.Name == "StopInventory4Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Inventory4Stop"; } else { item.Name = "StartStopInventory4"; }
                item.Value = false;
            }

            else if (OperationDefinition.Name == "StartInventory5Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Inventory5Start"; } else { item.Name = "StartStopInventory5"; }
                item.Value = true;
            }
            else if (OperationDefinition.Name == "StopInventory5Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Inventory5Stop"; } else { item.Name = "StartStopInventory5"; }
                item.Value = false;
            }

            else if (OperationDefinition.Name == "StartInventory6Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Inventory6Start"; } else { item.Name = "StartStopInventory6"; }
                item.Value = true;
            }
            else if (OperationDefinition.Name == "StopInventory6Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Inventory6Stop"; } else { item.Name = "StartStopInventory6"; }
                item.Value = false;
            }

            else if (OperationDefinition.Name == "StartInventory7Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Inventory7Start"; } else { item.Name = "StartStopInventory7"; }
                item.Value = true;
            }
            else if (OperationDefinition.Name == "StopInventory7Operation")
            {
                if (Device.IsFeatureEnabled("IsHart"))
                { item.Name = "Inventory7Stop"; } else { item.Name = "StartStopInventory7"; }
                item.Value = false;
            }
            else
            {
                // An unmatched name returns false and sends nothing to the device.
                return false;
            }
            ItemResultCollection resultItem = null;
            DiagnosticInfoCollection diagnosticInfo = null;
            collection.Add(item);
            // The single item is sent through the same collection-based Write used for totalizers.
            var result = Device.Write(new OperationContext(), collection, out resultItem, out diagnosticInfo);

            if (!StatusCode.IsGood(result))
            {
                ProlinkMessageBox.Show(resProvider.GetString("TransmitterRejectedValue") + "\n\n" + resProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + System.DateTime.Now.ToString(), resProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                return false;
            }

            return StatusCode.IsGood(result);
        }

    }
    #endregion

    /// <summary>
    /// Configure Totalizer Mediator
    /// </summary>
    public class ConfigureTotalizerMediator : WidgetMediatorBase
    {
        readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        public ConfigureTotalizerMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition) { }

        /// <summary>
        /// Replaces an empty user-defined name with a blank when the item is HOT
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void BeforeWriteItems(Object source, WriteItemsEventArgs eventArgs)
        {
            // The base handling runs before the names are adjusted.
            base.BeforeWriteItems(source, eventArgs);
            // Covers the user-defined names of totalizers 1 through 7.
            List<string> lsttotalizer = new List<string> { "Totalizer1UserDefinedName", "Totalizer2UserDefinedName", "Totalizer3UserDefinedName", "Totalizer4UserDefinedName", "Totalizer5UserDefinedName", "Totalizer6UserDefinedName", "Totalizer7UserDefinedName" };
            foreach (string totalizerid in lsttotalizer)
            {
                // Only names that are part of this write batch are touched.
                if (eventArgs.ItemValueCollection.Contains(totalizerid))
                {
                    SetTotalizerlabel(totalizerid, eventArgs.ItemValueCollection);
                }
            }
            return;
        }
        /// <summary>
        /// Checks the widget's current DataItem, not the outgoing value. If that item is hot and
        /// its value is blank, the outgoing value is replaced with a single space. For example, a
        /// hot item whose value is "" causes " " to be written.
        /// </summary>
        private void SetTotalizerlabel(string name, ItemValueCollection collection)
        {
            // Errors such as a null dataItem.Value or a name missing from the collection are
            // logged and do not stop the write.
            try
            {
                DataItem dataItem = _DeviceWidget.GetItem(name);
                if (!(dataItem == null))
                {
                    if ((dataItem.IsHot) && string.IsNullOrWhiteSpace(dataItem.Value.ToString()))
                    {
                        collection[name].Value = " ";
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("GeneralTotalizerMediator.cs :: ConfigureTotalizerMediator : SetTotalizerlabel() - " + ex.Message);
            }
        }
    }
    #region Totalizer Mediator
    /// <summary>
    /// Configure Inventory Mediator
    /// </summary>
    public class ConfigureInventoryMediator : WidgetMediatorBase
    {
        readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        public ConfigureInventoryMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition) { }

        /// <summary>
        /// Replaces an empty user-defined name with a blank when the item is HOT
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void BeforeWriteItems(Object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);
            // The inventory names are numbered 8 to 14 (Totalizer8InvUserDefinedName onward),
            // seven items in all.
            List<string> lsttotalizer = new List<string> { "Totalizer8InvUserDefinedName", "Totalizer9InvUserDefinedName", "Totalizer10InvUserDefinedName", "Totalizer11InvUserDefinedName", "Totalizer12InvUserDefinedName", "Totalizer13InvUserDefinedName", "Totalizer14InvUserDefinedName" };
            foreach (string totalizerid in lsttotalizer)
            {
                if (eventArgs.ItemValueCollection.Contains(totalizerid))
                {
                    SetTotalizerlabel(totalizerid, eventArgs.ItemValueCollection);
                }
            }
            return;
        }
        /// <summary>
        /// Replaces the outgoing value with " " when the widget's item is hot and its current value
        /// is blank.
        /// </summary>
        private void SetTotalizerlabel(string name, ItemValueCollection collection)
        {
            try
            {
                DataItem dataItem = _DeviceWidget.GetItem(name);
                if (!(dataItem == null))
                {
                    if ((dataItem.IsHot) && string.IsNullOrWhiteSpace(dataItem.Value.ToString()))
                    {
                        collection[name].Value = " ";
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("GeneralTotalizerMediator.cs :: ConfigureInventoryMediator : SetTotalizerlabel() - " + ex.Message);
            }
        }
        #endregion
    }
    #region Flush Totalizer History Operation and Command throttller
    /// <summary>
    /// Flush Totalizer History
    /// </summary>
    public class FlushTotalizerHistoryOperation : OperationBase
    {
        public FlushTotalizerHistoryOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Writes 1 to "FlushTotalizerHistory", polls the same item until it no longer reads 1,
        /// then reports based on the write status.
        /// </summary>
        public override bool Execute()
        {
            var resProvider = _DeviceWidget.Context.ResourceProvider;
            ItemValueCollection collection = new ItemValueCollection();
            ItemValue item = new ItemValue();
            item.Name = "FlushTotalizerHistory";
            item.Value = 1;
            ItemResultCollection resultItem = null;
            DiagnosticInfoCollection diagnosticInfo = null;
            collection.Add(item);
            var result = Device.Write(new OperationContext(), collection, out resultItem, out diagnosticInfo);
            // Starting value at 1 makes the loop read at least once.
            object value = 1;

            // Polls with no delay and no count limit. It stops when the value is not 1, when a
            // read fails or when the value is null. For example, reads of 1, 1, 0 mean three reads
            // and then the loop exits.
            while (Convert.ToInt16(value) == 1)
            {
                // Polling happens even if the write above failed.
                StatusCode status = Device.Read("FlushTotalizerHistory", out value);
                if (!(StatusCode.IsGood(status))) { break; }
                if (value == null) { break; }

            }

            // The success or rejection message depends only on the write status; the polling
            // outcome plays no part.
            if (StatusCode.IsGood(result))
            {
                ProlinkMessageBox.Show(resProvider.GetString("FlushTotalizerHistorySuccessMsg"), resProvider.GetString("FlushTotalizerHistory"), MessageBoxButtons.OK, MessageBoxImage.Information);
            }

            if (!StatusCode.IsGood(result))
            {
                ProlinkMessageBox.Show(resProvider.GetString("TransmitterRejectedValue") + "\n\n" + resProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + System.DateTime.Now.ToString(), resProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                return false;
            }

            return StatusCode.IsGood(result);
        }
    }
    #endregion
    #endregion
}
