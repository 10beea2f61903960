/*
 * Defines device operations that each ask the user to confirm a totalizer or inventory action and
 * then write one command item to the connected device. Most Execute methods follow the same order.
 * They get the resource provider from the widget context, show a Yes/No warning built from a
 * localized template, and stop on No or Cancel. Otherwise they build a one-item
 * ItemValueCollection, call Device.Write, and show an error box with the write-protection message
 * and the local time if the status is not good. The start and stop operations choose the item name
 * by whether the device reports the IsHart feature, and the inventory reset can first read
 * FinalAssemblyNumber to use as the written value. The three function block operations gate on
 * DeathByStupidity and write 0, 1 or 2 to the single item FieldbusTOTSetTot. Each Execute returns
 * true only when the write status is good, and returns false for both a cancelled dialog and a
 * rejected write.
 */
using System;
using NLog;

using ProLink.Core.Client;                                   
using ProLink.Core;
using System.Windows;
using ProLink.Controls;
using ProlinkMessageBox = ProLink.MessageBox.ProlinkMessageBox;
namespace ProLink.DeviceUI
{
    /// <summary>
    /// This operation will start all totalizer and inventory counters.
    /// </summary>
    public class StartAllTotalOperation : OperationBase, IOperation
    {
        /// <summary>
        /// The widget passed here is handed to OperationBase; Execute later reaches its
        /// Context.ResourceProvider and the Device through the base class.
        /// </summary>
        public StartAllTotalOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration) { }

        /// <summary>
        /// Confirms with the user, then writes true to one start item whose name depends on the
        /// IsHart feature; returns false on cancel or on a status that is not good.
        /// </summary>
        public override bool Execute()
        {
            // Every user-facing string in this method, including the dialog caption from the
            // ProLinkIII key, is looked up through this one provider.
            IResourceProvider resourceProvider = _DeviceWidget.Context.ResourceProvider;

            //The warning pop-up that appears after clicking the event triggering tile
            ProLink.MessageBox.MessageBoxResults result = ProlinkMessageBox.Show(String.Format(resourceProvider.GetString("StartTotalOperation"), resourceProvider.GetString("AllSecondTotals")),
                                                                        resourceProvider.GetString("ProLinkIII"),
                                                                        ProLink.MessageBox.MessageBoxButtons.YesNo,
                                                                        MessageBoxImage.Warning);

            // Only No and Cancel abort; Yes or any other result falls through to the write.
            // Nothing has been sent to the device at this point, so returning here leaves it
            // untouched.
            if (result == ProLink.MessageBox.MessageBoxResults.No || result == ProLink.MessageBox.MessageBoxResults.Cancel)
            {
                return false;
            }

            /************************************
            * THIS SECTION WRITES THE PARAMETERS
            **************************************/
            //Create a collection of ItemValues
            ItemValueCollection parameters = new ItemValueCollection();

            ItemValue StartAllTotalValue = new ItemValue();
            // With IsHart enabled the item is StartTotalization; otherwise it is
            // StartStopTotalization, the same item StopAllTotalOperation writes false to, so on
            // non-HART devices the value alone chooses start or stop.
            StartAllTotalValue.Name = Device.IsFeatureEnabled("IsHart")?"StartTotalization": "StartStopTotalization";
            // True is written in both branches; the matching stop operation writes false.
            StartAllTotalValue.Value = true;

            //Create the results
            ItemResultCollection results = null;
            // Both out collections are filled by Device.Write but never read here, so only the
            // returned status decides the outcome.
            DiagnosticInfoCollection diagnosticInfos = null;
            // The collection holds exactly one item, so the write sends a single command.
            parameters.Add(StartAllTotalValue);

            //Write to the Device, reset the resutls if any results generated it will get it as diagnostic info
            StatusCode statusCode = Device.Write(new OperationContext(), parameters, out results, out diagnosticInfos);

            if (!StatusCode.IsGood(statusCode))
            {
                // The error text is the TransmitterRejectedValue string, a blank line, the
                // localized string whose key GetWriteProtectionErrorMessage returns, then a line
                // with the local time from DateTime.Now.ToString().
                ProlinkMessageBox.Show(resourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + resourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), resourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.Ok, MessageBoxImage.Error);
                // A rejected write returns false, exactly like a cancelled dialog, so callers
                // cannot tell the two apart from the result.
                return false;
            }

            // Reached only when the status is good, so this always yields true.
            return StatusCode.IsGood(statusCode);

        }
    }

    /// <summary>
    /// Same confirm-then-write flow as StartAllTotalOperation, but targets the "all" items:
    /// StartAllTotalization under HART, StartStopAllSecondTotals otherwise.
    /// </summary>
    public class StartAllSecondTotalOperation : OperationBase, IOperation
    {
        /// <summary>
        /// The widget is stored by OperationBase and supplies both the resource provider and the
        /// Device used in Execute.
        /// </summary>
        public StartAllSecondTotalOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        public override bool Execute()
        {
            // The dialog template here comes from the StartSecondTotalOperation key, filled with
            // the AllSecondTotals string as its argument.
            IResourceProvider resourceProvider = _DeviceWidget.Context.ResourceProvider;

            //The warning pop-up that appears after clicking the event triggering tile
            ProLink.MessageBox.MessageBoxResults result = ProlinkMessageBox.Show(String.Format(resourceProvider.GetString("StartSecondTotalOperation"), resourceProvider.GetString("AllSecondTotals")),
                                                                        resourceProvider.GetString("ProLinkIII"),
                                                                        ProLink.MessageBox.MessageBoxButtons.YesNo,
                                                                        MessageBoxImage.Warning);

            // Only No or Cancel stop the operation before any device write.
            if (result == ProLink.MessageBox.MessageBoxResults.No || result == ProLink.MessageBox.MessageBoxResults.Cancel)
            {
                return false;
            }

            /************************************
            * THIS SECTION WRITES THE PARAMETERS
            **************************************/
            //Create a collection of ItemValues
            ItemValueCollection parameters = new ItemValueCollection();

            ItemValue StartAllTotalValue = new ItemValue();
            // HART selects StartAllTotalization; non-HART selects StartStopAllSecondTotals, which
            // StopAllSecondTotalOperation also writes, with false.
            StartAllTotalValue.Name = Device.IsFeatureEnabled("IsHart")?"StartAllTotalization":"StartStopAllSecondTotals";
            // True requests the start in both branches.
            StartAllTotalValue.Value = true;

            //Create the results
            ItemResultCollection results = null;
            DiagnosticInfoCollection diagnosticInfos = null;
            // A single-item collection, so one command reaches the device.
            parameters.Add(StartAllTotalValue);

            //Write to the Device, reset the resutls if any results generated it will get it as diagnostic info
            StatusCode statusCode = Device.Write(new OperationContext(), parameters, out results, out diagnosticInfos);


            // Any status that is not good is treated as a rejection by the transmitter.
            if (!StatusCode.IsGood(statusCode))
            {
                // Same message layout as the other operations: rejection text, protection reason
                // looked up by key, then the local time.
                ProlinkMessageBox.Show(resourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + resourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), resourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.Ok, MessageBoxImage.Error);
                return false;
            }

            // Always true here, because the failure path has already returned.
            return StatusCode.IsGood(statusCode);

        }

    }

    /// <summary>
    /// This operation will stop all totalizer and inventory counters.
    /// </summary>
    public class StopAllTotalOperation : OperationBase, IOperation
    {
        /// <summary>
        /// Stops totalization through the same flow as the start operation, using the
        /// StopTotalOperation dialog template.
        /// </summary>
        public StopAllTotalOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration) { }

        /// <summary>
        /// Writes false to the stop item chosen by the IsHart feature; returns false on cancel or
        /// rejection.
        /// </summary>
        public override bool Execute()
        {
            // All strings below resolve through this provider from the widget context.
            IResourceProvider resourceProvider = _DeviceWidget.Context.ResourceProvider;

            //The warning pop-up that appears after clicking the event triggering tile
            ProLink.MessageBox.MessageBoxResults result = ProlinkMessageBox.Show(String.Format(resourceProvider.GetString("StopTotalOperation"), resourceProvider.GetString("AllSecondTotals")),
                                                                        resourceProvider.GetString("ProLinkIII"),
                                                                        ProLink.MessageBox.MessageBoxButtons.YesNo,
                                                                        MessageBoxImage.Warning);

            // No and Cancel end the operation with false; any other answer proceeds to the write.
            if (result == ProLink.MessageBox.MessageBoxResults.No || result == ProLink.MessageBox.MessageBoxResults.Cancel)
            {
                return false;
            }

            /************************************
            * THIS SECTION WRITES THE PARAMETERS
            **************************************/
            //Create a collection of ItemValues
            ItemValueCollection parameters = new ItemValueCollection();

            ItemValue StopAllTotalValue = new ItemValue();
            // Under HART the item is StopTotalization; otherwise StartStopTotalization, where the
            // false on the next line is what separates stop from the start request.
            StopAllTotalValue.Name = Device.IsFeatureEnabled("IsHart")?"StopTotalization":"StartStopTotalization";
            // False is written in both branches, including to the HART-only StopTotalization item.
            StopAllTotalValue.Value = false;

            //Create the results
            ItemResultCollection results = null;
            // Filled by Device.Write; not inspected afterwards.
            DiagnosticInfoCollection diagnosticInfos = null;
            // Only this one item is written.
            parameters.Add(StopAllTotalValue);

            //Write to the Device, reset the resutls if any results generated it will get it as diagnostic info
            StatusCode statusCode = Device.Write(new OperationContext(), parameters, out results, out diagnosticInfos);

            // A status that is not good shows the error box and returns false.
            if (!StatusCode.IsGood(statusCode))
            {
                // Message built from TransmitterRejectedValue, the key returned by
                // GetWriteProtectionErrorMessage and DateTime.Now.
                ProlinkMessageBox.Show(resourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + resourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), resourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.Ok, MessageBoxImage.Error);
                return false;
            }

            // Reached only on a good status, so always true.
            return StatusCode.IsGood(statusCode);
        }

    }
    /// <summary>
    /// Stops via StopAllTotalization under HART or StartStopAllSecondTotals otherwise, writing
    /// false in both cases after the user confirms.
    /// </summary>
    public class StopAllSecondTotalOperation : OperationBase, IOperation
    {
        /// <summary>
        /// Widget kept by OperationBase for Device and resource access.
        /// </summary>
        public StopAllSecondTotalOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration) { }

        public override bool Execute()
        {
            // The dialog template comes from StopSecondTotalOperation with AllSecondTotals as its
            // argument.
            IResourceProvider resourceProvider = _DeviceWidget.Context.ResourceProvider;

            //The warning pop-up that appears after clicking the event triggering tile
            ProLink.MessageBox.MessageBoxResults result = ProlinkMessageBox.Show(String.Format(resourceProvider.GetString("StopSecondTotalOperation"), resourceProvider.GetString("AllSecondTotals")),
                                                                        resourceProvider.GetString("ProLinkIII"),
                                                                        ProLink.MessageBox.MessageBoxButtons.YesNo,
                                                                        MessageBoxImage.Warning);

            // Cancelling here sends nothing to the device.
            if (result == ProLink.MessageBox.MessageBoxResults.No || result == ProLink.MessageBox.MessageBoxResults.Cancel)
            {
                return false;
            }

            /************************************
            * THIS SECTION WRITES THE PARAMETERS
            **************************************/
            //Create a collection of ItemValues
            ItemValueCollection parameters = new ItemValueCollection();

            ItemValue StopAllTotalValue = new ItemValue();
            // Example: on a non-HART device this writes StartStopAllSecondTotals = false, the same
            // item StartAllSecondTotalOperation sets to true.
            StopAllTotalValue.Name = Device.IsFeatureEnabled("IsHart")?"StopAllTotalization":"StartStopAllSecondTotals";
            // False in both branches.
            StopAllTotalValue.Value = false;

            //Create the results
            ItemResultCollection results = null;
            DiagnosticInfoCollection diagnosticInfos = null;
            // One item in the collection, one command written.
            parameters.Add(StopAllTotalValue);

            //Write to the Device, reset the resutls if any results generated it will get it as diagnostic info
            StatusCode statusCode = Device.Write(new OperationContext(), parameters, out results, out diagnosticInfos);


            // Status that is not good leads to the error dialog and a false result.
            if (!StatusCode.IsGood(statusCode))
            {
                ProlinkMessageBox.Show(resourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + resourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), resourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.Ok, MessageBoxImage.Error);
                return false;
            }

            // Always true at this point.
            return StatusCode.IsGood(statusCode);

        }

    }

    /// <summary>
    /// Resets all inventories by writing ResetAllInventories. Unlike the other operations, the
    /// value written can be an integer read from the device rather than true.
    /// </summary>
    public class ResetAllInventoryOperation : OperationBase, IOperation
    {
        /// <summary>
        /// NLog logger named after this class; used only to record a failed FinalAssemblyNumber
        /// read.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        public ResetAllInventoryOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration) { }

        /// <summary>
        /// Confirms, picks the reset value by HART feature and device type code, writes it, and
        /// returns true only on a good status.
        /// </summary>
        public override bool Execute()
        {
            // Strings for the confirmation and error dialogs come from this provider.
            IResourceProvider resourceProvider = _DeviceWidget.Context.ResourceProvider;

            //The warning pop-up that appears after clicking the event triggering tile
            ProLink.MessageBox.MessageBoxResults result = ProlinkMessageBox.Show(String.Format(resourceProvider.GetString("ResetTotalOperation"), resourceProvider.GetString("AllInventories")),
                                                                        resourceProvider.GetString("ProLinkIII"),
                                                                        ProLink.MessageBox.MessageBoxButtons.YesNo,
                                                                        MessageBoxImage.Warning);

            // No or Cancel returns false before the optional FinalAssemblyNumber read, so a
            // cancelled dialog causes no device traffic.
            if (result == ProLink.MessageBox.MessageBoxResults.No || result == ProLink.MessageBox.MessageBoxResults.Cancel)
            {
                return false;
            }

            /************************************
            * THIS SECTION WRITES THE PARAMETERS
            **************************************/
            //Create a collection of ItemValues
            ItemValueCollection parameters = new ItemValueCollection();
            // The same item name is used for every device; only its value varies below.
            ItemValue ResetAllTotal = new ItemValue();
            ResetAllTotal.Name = "ResetAllInventories";


            //parameters for reset all inventories are different when in HART
            //if it is HART, we need to use FinalAssemblyNumber and this value can't simply be ignored and use a plain bool value set to true
            //if it is 835 in hart mode, we would have 0 for Mass and Density inventory not to mention this may cause NAKs
            if(Device.IsFeatureEnabled("IsHart") && ((ProLink.Core.Device)this.Device).Identity.DeviceTypeCode != 70){ 
                // Entered only when IsHart is enabled and the device type code is not 70; the cast
                // to ProLink.Core.Device is evaluated in the condition, before this try begins.
                try{
                    // A separate device read happens before the write. If it returns, for example,
                    // 12, the item carries the int 12 instead of a bool.
                    ResetAllTotal.Value = Device.ReadValue<int>("FinalAssemblyNumber");
                }
                catch(Exception ex){
                    // Any exception from the read falls back to true, so the reset write is still
                    // attempted.
                    ResetAllTotal.Value = true;
                    // The failure is only logged; the user is not told that the fallback value was
                    // used.
                    log.Error("Exception Captured", ex);
                }
            }
            else{
                // Non-HART devices, and HART devices with type code 70, always write true.
                ResetAllTotal.Value = true;
            }

            //Create the results
            ItemResultCollection results = null;
            DiagnosticInfoCollection diagnosticInfos = null;
            // The collection holds just the reset item.
            parameters.Add(ResetAllTotal);

            //Write to the Device, reset the resutls if any results generated it will get it as diagnostic info
            StatusCode statusCode = Device.Write(new OperationContext(), parameters, out results, out diagnosticInfos);

            // A status that is not good shows the rejection dialog and returns false.
            if (!StatusCode.IsGood(statusCode))
            {
                ProlinkMessageBox.Show(resourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + resourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), resourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.Ok, MessageBoxImage.Error);
                return false;
            }

            // Always true here.
            return StatusCode.IsGood(statusCode);

        }

    }


    #region "BlockOperation"
    /// <summary>
    /// Resets the item ResetEDRefVolumeTotal after a confirmation that names the CM_StdVolumeTotal
    /// string.
    /// </summary>
    public class ResetVolTotalAtRefOperation : OperationBase, IOperation
    {
        public ResetVolTotalAtRefOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration) { }

        public override bool Execute()
        {
            // Provider for the dialog strings below.
            IResourceProvider resourceProvider = _DeviceWidget.Context.ResourceProvider;

            //The warning pop-up that appears after clicking the event triggering tile
            ProLink.MessageBox.MessageBoxResults result = ProlinkMessageBox.Show(String.Format(resourceProvider.GetString("ResetTotalOperation"), resourceProvider.GetString("CM_StdVolumeTotal")),
                                                                        resourceProvider.GetString("ProLinkIII"),
                                                                        ProLink.MessageBox.MessageBoxButtons.YesNo,
                                                                        MessageBoxImage.Warning);

            // Only No or Cancel abort; nothing is written in that case.
            if (result == ProLink.MessageBox.MessageBoxResults.No || result == ProLink.MessageBox.MessageBoxResults.Cancel)
            {
                return false;
            }

            /************************************
            * THIS SECTION WRITES THE PARAMETERS
            **************************************/
            //Create a collection of ItemValues
            ItemValueCollection parameters = new ItemValueCollection();

            ItemValue ResetEDRefVolTotalValue = new ItemValue();
            // Fixed name with no HART branch, so every device receives the same item.
            ResetEDRefVolTotalValue.Name = "ResetEDRefVolumeTotal";
            // True is the reset request.
            ResetEDRefVolTotalValue.Value = true;

            //Create the results
            ItemResultCollection results = null;
            DiagnosticInfoCollection diagnosticInfos = null;
            // Single item, single command.
            parameters.Add(ResetEDRefVolTotalValue);

            //Write to the Device, reset the resutls if any results generated it will get it as diagnostic info
            StatusCode statusCode = Device.Write(new OperationContext(), parameters, out results, out diagnosticInfos);

            // Status that is not good leads to the error dialog and false.
            if (!StatusCode.IsGood(statusCode))
            {
                ProlinkMessageBox.Show(resourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + resourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), resourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.Ok, MessageBoxImage.Error);
                return false;
            }

            // Always true at this point.
            return StatusCode.IsGood(statusCode);

        }

    }

    /// <summary>
    /// Resets the item ResetEDVolumeInventory; the confirmation dialog is labelled with the
    /// CM_StdVolumeInventory string.
    /// </summary>
    public class ResetVolInvAtRefOperation : OperationBase, IOperation
    {
        public ResetVolInvAtRefOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration) { }

        public override bool Execute()
        {
            // Supplies the localized dialog text.
            IResourceProvider resourceProvider = _DeviceWidget.Context.ResourceProvider;

            //The warning pop-up that appears after clicking the event triggering tile
            ProLink.MessageBox.MessageBoxResults result = ProlinkMessageBox.Show(String.Format(resourceProvider.GetString("ResetTotalOperation"), resourceProvider.GetString("CM_StdVolumeInventory")),
                                                                        resourceProvider.GetString("ProLinkIII"),
                                                                        ProLink.MessageBox.MessageBoxButtons.YesNo,
                                                                        MessageBoxImage.Warning);

            // Cancelling leaves the inventory unchanged and returns false.
            if (result == ProLink.MessageBox.MessageBoxResults.No || result == ProLink.MessageBox.MessageBoxResults.Cancel)
            {
                return false;
            }

            /************************************
            * THIS SECTION WRITES THE PARAMETERS
            **************************************/
            //Create a collection of ItemValues
            ItemValueCollection parameters = new ItemValueCollection();

            // The local is named StopAllTotalValue, but it carries the ResetEDVolumeInventory
            // reset request with the value true.
            ItemValue StopAllTotalValue = new ItemValue();
            StopAllTotalValue.Name = "ResetEDVolumeInventory";
            StopAllTotalValue.Value = true;

            //Create the results
            ItemResultCollection results = null;
            DiagnosticInfoCollection diagnosticInfos = null;
            // One item added, so one command is written.
            parameters.Add(StopAllTotalValue);

            //Write to the Device, reset the resutls if any results generated it will get it as diagnostic info
            StatusCode statusCode = Device.Write(new OperationContext(), parameters, out results, out diagnosticInfos);

            // Status that is not good shows the rejection message with the protection reason and
            // the time.
            if (!StatusCode.IsGood(statusCode))
            {
                ProlinkMessageBox.Show(resourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + resourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), resourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.Ok, MessageBoxImage.Error);
                return false;
            }

            // Always true here.
            return StatusCode.IsGood(statusCode);

        }

    }

    /// <summary>
    /// Resets ResetEDNetMassInventory after confirmation labelled with EDNetMassInventory.
    /// </summary>
    public class ResetNetMassInvOperation : OperationBase, IOperation
    {
        public ResetNetMassInvOperation(IDeviceWidget deviceDataConfiguration)
         : base(deviceDataConfiguration) { }

        public override bool Execute()
        {
            // Provider for confirmation and error text.
            IResourceProvider resourceProvider = _DeviceWidget.Context.ResourceProvider;

            //The warning pop-up that appears after clicking the event triggering tile
            ProLink.MessageBox.MessageBoxResults result = ProlinkMessageBox.Show(String.Format(resourceProvider.GetString("ResetTotalOperation"), resourceProvider.GetString("EDNetMassInventory")),
                                                                        resourceProvider.GetString("ProLinkIII"),
                                                                        ProLink.MessageBox.MessageBoxButtons.YesNo,
                                                                        MessageBoxImage.Warning);

            // No or Cancel returns false with no write.
            if (result == ProLink.MessageBox.MessageBoxResults.No || result == ProLink.MessageBox.MessageBoxResults.Cancel)
            {
                return false;
            }

            /************************************
            * THIS SECTION WRITES THE PARAMETERS
            **************************************/
            //Create a collection of ItemValues
            ItemValueCollection parameters = new ItemValueCollection();

            ItemValue ResetEDNetMassInvValue = new ItemValue();
            // Fixed item name, the same on HART and non-HART devices.
            ResetEDNetMassInvValue.Name = "ResetEDNetMassInventory";
            ResetEDNetMassInvValue.Value = true;

            //Create the results
            ItemResultCollection results = null;
            DiagnosticInfoCollection diagnosticInfos = null;
            // Single-item collection.
            parameters.Add(ResetEDNetMassInvValue);

            //Write to the Device, reset the resutls if any results generated it will get it as diagnostic info
            StatusCode statusCode = Device.Write(new OperationContext(), parameters, out results, out diagnosticInfos);

            // Rejection path: error dialog, then false.
            if (!StatusCode.IsGood(statusCode))
            {
                ProlinkMessageBox.Show(resourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + resourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), resourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.Ok, MessageBoxImage.Error);
                return false;
            }

            // Always true once past the failure check.
            return StatusCode.IsGood(statusCode);

        }

    }

    /// <summary>
    /// Resets ResetEDNetVolumeInventory after confirmation labelled with EDNetVolumeInventory.
    /// </summary>
    public class ResetNetVolumeInvOperation : OperationBase, IOperation
    {
        public ResetNetVolumeInvOperation(IDeviceWidget deviceDataConfiguration)
          : base(deviceDataConfiguration) { }

        public override bool Execute()
        {
            // Provider for this method's strings.
            IResourceProvider resourceProvider = _DeviceWidget.Context.ResourceProvider;

            //The warning pop-up that appears after clicking the event triggering tile
            ProLink.MessageBox.MessageBoxResults result = ProlinkMessageBox.Show(String.Format(resourceProvider.GetString("ResetTotalOperation"), resourceProvider.GetString("EDNetVolumeInventory")),
                                                                        resourceProvider.GetString("ProLinkIII"),
                                                                        ProLink.MessageBox.MessageBoxButtons.YesNo,
                                                                        MessageBoxImage.Warning);

            // Cancel or No stops before any write.
            if (result == ProLink.MessageBox.MessageBoxResults.No || result == ProLink.MessageBox.MessageBoxResults.Cancel)
            {
                return false;
            }

            /************************************
            * THIS SECTION WRITES THE PARAMETERS
            **************************************/
            //Create a collection of ItemValues
            ItemValueCollection parameters = new ItemValueCollection();

            ItemValue ResetEDNetVolIvalue = new ItemValue();
            // Same item regardless of the IsHart feature.
            ResetEDNetVolIvalue.Name = "ResetEDNetVolumeInventory";
            ResetEDNetVolIvalue.Value = true;

            //Create the results
            ItemResultCollection results = null;
            DiagnosticInfoCollection diagnosticInfos = null;
            // One item, one write.
            parameters.Add(ResetEDNetVolIvalue);

            //Write to the Device, reset the resutls if any results generated it will get it as diagnostic info
            StatusCode statusCode = Device.Write(new OperationContext(), parameters, out results, out diagnosticInfos);

            // Status that is not good shows the error and returns false.
            if (!StatusCode.IsGood(statusCode))
            {
                ProlinkMessageBox.Show(resourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + resourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), resourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.Ok, MessageBoxImage.Error);
                return false;
            }

            // Always true here.
            return StatusCode.IsGood(statusCode);

        }

    }

    /// <summary>
    /// Writes true to ResetEDNetVolumeTotal; the confirmation text uses the EDStdVolumeTotal string
    /// as its label.
    /// </summary>
    public class ResetEDVolumeTotalOperation : OperationBase, IOperation
    {
        public ResetEDVolumeTotalOperation(IDeviceWidget deviceDataConfiguration)
        : base(deviceDataConfiguration) { }

        public override bool Execute()
        {
            // Provider for the dialog strings.
            IResourceProvider resourceProvider = _DeviceWidget.Context.ResourceProvider;

            //The warning pop-up that appears after clicking the event triggering tile
            ProLink.MessageBox.MessageBoxResults result = ProlinkMessageBox.Show(String.Format(resourceProvider.GetString("ResetTotalOperation"), resourceProvider.GetString("EDStdVolumeTotal")),
                                                                        resourceProvider.GetString("ProLinkIII"),
                                                                        ProLink.MessageBox.MessageBoxButtons.YesNo,
                                                                        MessageBoxImage.Warning);

            // Returns false on No or Cancel without touching the device.
            if (result == ProLink.MessageBox.MessageBoxResults.No || result == ProLink.MessageBox.MessageBoxResults.Cancel)
            {
                return false;
            }

            /************************************
            * THIS SECTION WRITES THE PARAMETERS
            **************************************/
            //Create a collection of ItemValues
            ItemValueCollection parameters = new ItemValueCollection();

            ItemValue ResetEDNetVolTValue = new ItemValue();
            // The item name is fixed; there is no HART-specific variant.
            ResetEDNetVolTValue.Name = "ResetEDNetVolumeTotal";
            ResetEDNetVolTValue.Value = true;

            //Create the results
            ItemResultCollection results = null;
            DiagnosticInfoCollection diagnosticInfos = null;
            // A single item is written.
            parameters.Add(ResetEDNetVolTValue);

            //Write to the Device, reset the resutls if any results generated it will get it as diagnostic info
            StatusCode statusCode = Device.Write(new OperationContext(), parameters, out results, out diagnosticInfos);

            // Status that is not good leads to the error dialog and false.
            if (!StatusCode.IsGood(statusCode))
            {
                ProlinkMessageBox.Show(resourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + resourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), resourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.Ok, MessageBoxImage.Error);
                return false;
            }

            // Always true here.
            return StatusCode.IsGood(statusCode);

        }

    }

    /// <summary>
    /// Writes true to ResetEDNetMassTotal; the confirmation is labelled with the MassTotal string.
    /// </summary>
    public class ResetEDMassTotalOperation : OperationBase, IOperation
    {
        public ResetEDMassTotalOperation(IDeviceWidget deviceDataConfiguration)
       : base(deviceDataConfiguration) { }

        public override bool Execute()
        {
            // Provider for confirmation and error text.
            IResourceProvider resourceProvider = _DeviceWidget.Context.ResourceProvider;

            //The warning pop-up that appears after clicking the event triggering tile
            ProLink.MessageBox.MessageBoxResults result = ProlinkMessageBox.Show(String.Format(resourceProvider.GetString("ResetTotalOperation"), resourceProvider.GetString("MassTotal")),
                                                                        resourceProvider.GetString("ProLinkIII"),
                                                                        ProLink.MessageBox.MessageBoxButtons.YesNo,
                                                                        MessageBoxImage.Warning);

            // Cancelling returns false with no write.
            if (result == ProLink.MessageBox.MessageBoxResults.No || result == ProLink.MessageBox.MessageBoxResults.Cancel)
            {
                return false;
            }

            /************************************
            * THIS SECTION WRITES THE PARAMETERS
            **************************************/
            //Create a collection of ItemValues
            ItemValueCollection parameters = new ItemValueCollection();

            ItemValue ResetEDNetMassIValue = new ItemValue();
            // Fixed item name for all devices.
            ResetEDNetMassIValue.Name = "ResetEDNetMassTotal";
            ResetEDNetMassIValue.Value = true;

            //Create the results
            ItemResultCollection results = null;
            DiagnosticInfoCollection diagnosticInfos = null;
            // One item, one command.
            parameters.Add(ResetEDNetMassIValue);

            //Write to the Device, reset the resutls if any results generated it will get it as diagnostic info
            StatusCode statusCode = Device.Write(new OperationContext(), parameters, out results, out diagnosticInfos);

            // Rejection path shows the protection reason and returns false.
            if (!StatusCode.IsGood(statusCode))
            {
                ProlinkMessageBox.Show(resourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + resourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), resourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.Ok, MessageBoxImage.Error);
                return false;
            }

            // Always true once the status check passes.
            return StatusCode.IsGood(statusCode);

        }
    }

    /// <summary>
    /// Writes true to ResetAPIRefVolumeTotal after a confirmation labelled with
    /// APITotalizerAPICorrectedVolumeTotal.
    /// </summary>
    public class ResetAPIRefVolTotalOperation : OperationBase, IOperation
    {
        public ResetAPIRefVolTotalOperation(IDeviceWidget deviceDataConfiguration)
        : base(deviceDataConfiguration) { }

        public override bool Execute()
        {
            // Provider for the strings in this method.
            IResourceProvider resourceProvider = _DeviceWidget.Context.ResourceProvider;

            //The warning pop-up that appears after clicking the event triggering tile
            ProLink.MessageBox.MessageBoxResults result = ProlinkMessageBox.Show(String.Format(resourceProvider.GetString("ResetTotalOperation"), resourceProvider.GetString("APITotalizerAPICorrectedVolumeTotal")),
                                                                        resourceProvider.GetString("ProLinkIII"),
                                                                        ProLink.MessageBox.MessageBoxButtons.YesNo,
                                                                        MessageBoxImage.Warning);

            // No or Cancel returns false before any write.
            if (result == ProLink.MessageBox.MessageBoxResults.No || result == ProLink.MessageBox.MessageBoxResults.Cancel)
            {
                return false;
            }

            /************************************
            * THIS SECTION WRITES THE PARAMETERS
            **************************************/
            //Create a collection of ItemValues
            ItemValueCollection parameters = new ItemValueCollection();

            ItemValue ResetRefVolTotalValue = new ItemValue();
            // Fixed name, with no HART branch.
            ResetRefVolTotalValue.Name = "ResetAPIRefVolumeTotal";
            ResetRefVolTotalValue.Value = true;

            //Create the results
            ItemResultCollection results = null;
            DiagnosticInfoCollection diagnosticInfos = null;
            // Single-item collection.
            parameters.Add(ResetRefVolTotalValue);

            //Write to the Device, reset the resutls if any results generated it will get it as diagnostic info
            StatusCode statusCode = Device.Write(new OperationContext(), parameters, out results, out diagnosticInfos);

            // Status that is not good shows the error dialog and returns false.
            if (!StatusCode.IsGood(statusCode))
            {
                ProlinkMessageBox.Show(resourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + resourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), resourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.Ok, MessageBoxImage.Error);
                return false;
            }

            // Always true here.
            return StatusCode.IsGood(statusCode);

        }

    }

    /// <summary>
    /// Writes 0 to FieldbusTOTSetTot after confirmation. The sibling classes write 1 and 2 to the
    /// same item, so the integer selects the action.
    /// </summary>
    public class FunctionBlockTotalize : OperationBase, IOperation
    {
        public FunctionBlockTotalize(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration) { }

        /// <summary>
        /// Confirmation comes from the base-class DeathByStupidity instead of a locally built
        /// dialog.
        /// </summary>
        public override bool Execute()
        {
            //This calls event triggering death by stupidity confirmation popup
            if (!DeathByStupidity())
            {
                // When DeathByStupidity returns false, nothing is written.
                return false;
            }

            // Uses the Device.Write overload that takes an item name and a value, so no result or
            // diagnostic collections are involved.
            StatusCode statusCode = Device.Write("FieldbusTOTSetTot", 0);

            if (!StatusCode.IsGood(statusCode))
            {
                // The outer strings come from the base ResourceProvider, while the protection
                // message key resolves through _DeviceWidget.ResourceProvider, not
                // Context.ResourceProvider as in the operations above.
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.Ok, MessageBoxImage.Error);
                return false;
            }

            // A good status returns true directly.
            return true;
        }
    }

    /// <summary>
    /// Writes 1 to FieldbusTOTSetTot after confirmation; differs from FunctionBlockTotalize and
    /// FunctionBlockPreset only in that value.
    /// </summary>
    public class FunctionBlockReset: OperationBase, IOperation
    {
        public FunctionBlockReset(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration) { }

        /// <summary>
        /// Returns false if the confirmation is declined or the write status is not good.
        /// </summary>
        public override bool Execute()
        {
            //This calls event triggering death by stupidity confirmation popup
            if (!DeathByStupidity())
            {
                // No write happens when confirmation fails.
                return false;
            }

            // The value 1 is the only difference from the other two function block operations.
            StatusCode statusCode = Device.Write("FieldbusTOTSetTot", 1);

            if (!StatusCode.IsGood(statusCode))
            {
                // Same error layout: rejection text, protection reason and local time.
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.Ok, MessageBoxImage.Error);
                return false;
            }

            // True only after a good status.
            return true;
        }
    }

    /// <summary>
    /// Writes 2 to FieldbusTOTSetTot after confirmation; the shared item takes 0, 1 or 2 from the
    /// three function block classes.
    /// </summary>
    public class FunctionBlockPreset: OperationBase, IOperation
    {
        public FunctionBlockPreset(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration) { }

        /// <summary>
        /// Same gate-then-write flow as the other function block operations.
        /// </summary>
        public override bool Execute()
        {
            //This calls event triggering death by stupidity confirmation popup
            if (!DeathByStupidity())
            {
                // Declined confirmation returns false without a write.
                return false;
            }

            // The value 2 selects this operation's action on the shared item.
            StatusCode statusCode = Device.Write("FieldbusTOTSetTot", 2);

            if (!StatusCode.IsGood(statusCode))
            {
                // The error dialog mixes the base ResourceProvider and
                // _DeviceWidget.ResourceProvider, as in the sibling classes.
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.Ok, MessageBoxImage.Error);
                return false;
            }

            // Reached only on a good status.
            return true;
        }
    }
    #endregion
}
