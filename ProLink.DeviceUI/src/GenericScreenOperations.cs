/*
 * Small widget operations: a one-shot discard command, a hot-item write for the batching wizard
 * with batch-specific error messages, and a channel navigation step.
 */
namespace ProLink.DeviceUI {
    using NLog;
    using System;
    using System.Linq;
    using System.Text;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.MessageBox;
    using System.Windows;

    /// <summary>
    /// Operation for Discard PPI and contrast settings widget
    /// </summary>
    public class DiscardPPIContrastSetting : OperationBase
    {
        /// <summary>
        ///DiscardPPIContrastSetting constructor.
        /// </summary>        
        public DiscardPPIContrastSetting(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }
        /// <summary>
        /// Writes 1 to DiscardPPIContrastSetting and returns true whatever status the write
        /// reports.
        /// </summary>
        public override bool Execute()
        {
            Device.Write("DiscardPPIContrastSetting", 1);
            return true;
        }
    }

    /// <summary>
    /// Overrides Execute without calling the base implementation.
    /// </summary>
    public class BatchingWizardPropertyGridWriteHotItemsOperation : PropertyGridWriteHotItemsOperation
    {
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public BatchingWizardPropertyGridWriteHotItemsOperation(IDeviceWidget deviceDataConfiguration)
           : base(deviceDataConfiguration)
        {



        }

        /// <summary>
        /// With no hot items, or a null collection, it succeeds without writing; otherwise
        /// DeathByStupidity must pass before anything is written.
        /// </summary>
        public override bool Execute()
        {
            ItemValueCollection hotItems = _DeviceWidget.GetHotItems();
            if (hotItems != null && hotItems.Count != 0)
            {
                if (!DeathByStupidity())
                {
                    return false;
                }
                StatusCode result = StatusCode.Good;
                // Only for device type 65 with EnableDiscreteBatchResetOnStart pending: the item's
                // value is set from any hot item named No or Yes, scanned in order, so the last
                // such name wins.
                if (hotItems.Contains("EnableDiscreteBatchResetOnStart") && Device.Identity.DeviceTypeCode == 65)
                {
                    DataItem data = _DeviceWidget.GetItem("EnableDiscreteBatchResetOnStart");
                    foreach (string name in hotItems.Select(x => x.Name))
                    {
                        if (name == "No") { data.Value = false; }
                        if (name == "Yes") { data.Value = true; }
                    }

                }
                // All hot items, including the adjusted one, are written in one call.
                result = _DeviceWidget.WriteHotItems();
                if (!StatusCode.IsGood(result))
                {
                    // On failure the device's DiscreteBatchState is read; a value of 3 selects the
                    // batcher-running message and anything else the generic rejection message, and
                    // both paths log and return false.
                    if (_DeviceWidget.Device.ReadValue<ushort>("DiscreteBatchState") == 3)
                    {
                        ProlinkMessageBox.Show(string.Format(ResourceProvider.GetString("BatcherisRunningError") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + ResourceProvider.GetString("BatcherisRunning")) + "\n\n" + DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                    }
                    log.Error("Failed to write " + result);
                    return false;
                }
                // Screen-sourced hot items are cleared only after a good write.
                _DeviceWidget.ClearHotItemsBySource("Screen");
                return true;
            }
            else
                return true;


        }

    }

    public class ChannelNavigationOperation : SequenceOperationBase
    {
        public ChannelNavigationOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }
        public override bool Execute()
        {
            // GetSelectedSequence always returns an empty string, so the name passed on is empty.
            LaunchSequence(GetSelectedSequence());
            return true;
        }

        private string GetSelectedSequence()
        {
            return string.Empty;
        }
    }
}
