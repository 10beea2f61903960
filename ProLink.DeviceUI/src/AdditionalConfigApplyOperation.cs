/*
 * Writes the edited values of the additional-configuration group to the device. Execute collects
 * the hot item behind each control of the group, stops with false if DeathByStupidity returns
 * false, and then writes the items one by one. The labels of all rejected items are reported
 * together in a single warning. Every hot item is then re-read synchronously, whether its write
 * succeeded or not.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System.Collections.Generic;
using System.Windows;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public class AdditionalConfigApplyOperation : OperationBase
    {
        #region Public Constructors

        /// <summary>
        /// Additional configuration apply operation
        /// </summary>
        /// <param name="deviceDataConfiguration">The device data configuration.</param>
        public AdditionalConfigApplyOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #endregion Public Constructors

        #region Public Methods

        public override bool Execute()
        {
            // Stays true when no items are hot or when every write succeeds; the first rejected
            // write sets it false, and that value is returned.
            bool performFunctionalExecution = true;
            ProLinkGroupControl groupControl = _DeviceWidget.GetControl("AdditionalConfiguration") as ProLinkGroupControl;
            // A list is used, so the Contains check below is what stops an item reached through
            // two controls from being written twice.
            List<DataItem> hotItems = new List<DataItem>();
            if (groupControl != null)
            {
                foreach (IProLinkControl control in groupControl.ControlList)
                {
                    DataItem item = _DeviceWidget.GetItem(control.Definition.Name);
                    if (item != null && item.IsHot)
                    {
                        if (hotItems.Contains(item) == false)
                            hotItems.Add(item);
                    }
                }
            }
            //if there is no hot items, no write operation is performed
            if (hotItems.Count > 0)
            {
                // Reached only when hot items exist, so an unchanged group never calls it;
                // returning false here writes nothing and skips the refresh.
                if (!DeathByStupidity())
                    return false;
                string nonWriteHotItems = string.Empty;
                int hotItemCount = 0;
                foreach (DataItem dataItem in hotItems)
                {
                    if (StatusCode.IsGood(_DeviceWidget.WriteItem(dataItem)) == false)
                    {
                        performFunctionalExecution = false;
                        // The counter places the separators: the first failed label gets no
                        // leading comma, so failures on labels A and B build "A, B".
                        hotItemCount++;
                        if (hotItemCount > 1)
                            nonWriteHotItems += ", ";
                        // The label is found by looking the item up again by name and passing its
                        // definition label through ResourceProvider.
                        nonWriteHotItems += ResourceProvider.GetString(_DeviceWidget.GetItem(dataItem.Name).Definition.Label);
                    }
                }
                if (!performFunctionalExecution)
                {
                    // Shown once, after all writes were tried, combining the formatted failure
                    // list with the device's write-protection message.
                    ProlinkMessageBox.Show(string.Format(_DeviceWidget.ResourceProvider.GetString("WriteOperationfailed"), nonWriteHotItems) + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Exclamation);
                }
                // The refresh list holds every hot item, written or rejected, and GroupRefreshSync
                // runs before Execute returns.
                ItemCollection refreshItems = new ItemCollection();
                foreach (DataItem dataItem in hotItems)
                    refreshItems.Add(new Item(dataItem.Name));
                _DeviceWidget.GroupRefreshSync(refreshItems);
            }
            return performFunctionalExecution;
        }

        #endregion Public Methods
    }
}
