/*
 * Writes the edited values of the matrix-import group, found under the key ImprotMatixData, to the
 * device. Execute collects the hot item behind each control, stops with false if DeathByStupidity
 * returns false, and writes the items in turn. The labels of rejected items are reported in one
 * warning. The whole widget is then refreshed asynchronously.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public class ChangeCurveOperation : OperationBase
    {
        #region Public Constructors

        /// <summary>
        /// Change curve operation
        /// </summary>
        /// <param name="deviceDataConfiguration">The device data configuration.</param>
        public ChangeCurveOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #endregion Public Constructors

        #region Public Methods

        public override bool Execute()
        {
            // If the control is missing or is not a group, the list stays empty, so nothing is
            // written and true is returned.
            ProLinkGroupControl schannel = _DeviceWidget.GetControl("ImprotMatixData") as ProLinkGroupControl;
            List<DataItem> hotItems = new List<DataItem>();
            // Stays true when nothing is hot or every write succeeds.
            bool isAllItemWritten = true;
            if (schannel != null)
            {
                foreach (IProLinkControl control in schannel.ControlList)
                {
                    DataItem item = _DeviceWidget.GetItem(control.Definition.Name);
                    if (item != null && item.IsHot)
                    {
                        // Skips an item already reached through another control, so it is written
                        // only once.
                        if (hotItems.Contains(item) == false)
                            hotItems.Add(item);
                    }
                }
            }

            if (hotItems.Count > 0)
            {
                if (!DeathByStupidity())
                    return false;

                string nonWriteHotItems = String.Empty;
                int hotItemCount = 0;
                foreach (DataItem dataItem in hotItems)
                {
                    if (StatusCode.IsGood(_DeviceWidget.WriteItem(dataItem)) == false)
                    {
                        isAllItemWritten = false;
                        hotItemCount++;
                        // The first failed label gets no leading comma; failures on A and B build
                        // "A, B".
                        if (hotItemCount > 1)
                            nonWriteHotItems += ", ";
                        nonWriteHotItems += ResourceProvider.GetString(_DeviceWidget.GetItem(dataItem.Name).Definition.Label);
                    }
                }
                if (!isAllItemWritten)
                {
                    ProlinkMessageBox.Show(String.Format(_DeviceWidget.ResourceProvider.GetString("WriteOperationfailed"), nonWriteHotItems) + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Warning);
                }
                // Refreshes the whole widget asynchronously instead of re-reading only the hot
                // items, so Execute can return before the new values arrive.
                _DeviceWidget.RefreshAsync();
            }

            return isAllItemWritten;
        }
        #endregion Public Methods



    }
}
