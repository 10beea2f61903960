using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    using MessageBox = ProLink.MessageBox.ProlinkMessageBox;

    /// <summary>
    /// Writes the changed gas purity items to the device, reports any that failed, and then
    /// re-reads them.
    /// </summary>
    public class GasPurityApplyOperation : OperationBase {
        #region methods
        /// <summary>
        /// Entry level method to update the configurations from pc to st800 device, and read the status window.
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public GasPurityApplyOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Loop through the available control list to write it and if it's not then read the control's current value from device.
        /// </summary>
        public override bool Execute() {
            // The widget subscription is paused during the writes so updates from the device do
            // not change values mid-operation. It is resumed at the end, and before the return
            // when DeathByStupidity fails.
            _DeviceWidget.WidgetSubscription.Unsubscribe();
            
            var itemsToWrite = new List<ProLink.Core.Client.DataItem>();
            bool status = true;
            ProLinkGroupControl containerControl = _DeviceWidget.GetControl("General") as ProLinkGroupControl;
            if (containerControl != null)
                foreach (var control in containerControl.ControlList) {
                    ProLink.Core.Client.DataItem controlItem = _DeviceWidget.GetItem(control.Definition.Name);
                    // Only items marked hot (edited) are written. Duplicates are skipped so a
                    // shared item is written once.
                    if (controlItem != null && controlItem.IsHot && !itemsToWrite.Contains(controlItem)) {
                        itemsToWrite.Add(controlItem);
                    }
                }

            if (itemsToWrite.Count > 0) {
                // If this returns false, the subscription is resumed before the method returns.
                if (!DeathByStupidity())
                {
                    _DeviceWidget.WidgetSubscription.Subscribe();
                    return false;
                }
            }
            if (itemsToWrite.Count > 0) {
                var failedItems = string.Empty;
                int n = 0;
                foreach (var itemToWrite in itemsToWrite) {                    
                    // A failed write does not stop the loop; every item is attempted and the
                    // failures are collected.
                    if (!StatusCode.IsGood(_DeviceWidget.WriteItem(itemToWrite))) {                   
                        status = false;
                        n++;
                        // Joins the failed labels with commas, for example "A, B" for two
                        // failures.
                        if (n > 1) {
                            failedItems += ", ";
                        }
                        failedItems += ResourceProvider.GetString(_DeviceWidget.GetItem(itemToWrite.Name).Definition.Label);
                    }
                }

                if (!status) {
                    MessageBox.Show(string.Format(_DeviceWidget.ResourceProvider.GetString("WriteOperationfailed"), failedItems) + "\n\n" +
                        ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Exclamation);
                }
                // All attempted items are refreshed, successful or not, so the controls show the
                // device's actual values.
                ItemCollection checkReadItems = new ItemCollection();
                foreach (var itemToWrite in itemsToWrite) {
                    checkReadItems.Add(new Item(itemToWrite.Name));
                }
                _DeviceWidget.GroupRefreshSync(checkReadItems);
            }
            _DeviceWidget.WidgetSubscription.Subscribe();
            return status;
        }
        
        #endregion 
    }
}
