/*
 * Writes the matrix-data group's edited values to the device and keeps the curve names per curve
 * index. Execute stops the widget subscription and stores an edited CurveNName_Str12 text under
 * the device's current CurveConfigurationIndex in a static map. It then collects hot items,
 * looking one level into grid layouts, and writes them. Rejected labels are reported in one
 * warning, and the hot items are refreshed synchronously. Both return paths subscribe again.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using ProLink.Core.Configuration;
using System;
using System.Collections.Generic;
using System.Windows;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public class MatrixDataApplyOperation : OperationBase
    {
        #region Public Constructors
        /// <summary>
        /// Static, so one map is shared by all instances for the process lifetime. It maps a curve
        /// index to the last name applied for it, and only Execute writes to it.
        /// </summary>
        static Dictionary<int, string> _curveNames = new Dictionary<int, string>();
        /// <summary>
        /// Matrix data apply operation
        /// </summary>
        /// <param name="deviceDataConfiguration">The device data configuration.</param>
        public MatrixDataApplyOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #endregion Public Constructors

        #region Public Methods

        public override bool Execute()
        {
            _DeviceWidget.WidgetSubscription.Unsubscribe();
            // The name comes from the widget's item text before any write, so the map holds the
            // edited name even if the device later rejects it.
            if (_DeviceWidget.GetHotItems().Contains("CurveNName_Str12"))
            {
                var dataitem = _DeviceWidget.GetItem("CurveNName_Str12");
                if (dataitem != null)
                {
                    ushort id = 0;
                    // The index is read from the device, not from the widget.
                    id = Device.ReadValue<ushort>("CurveConfigurationIndex");
                    // Remove followed by Add replaces an existing entry; applying a new name at
                    // index 2 swaps out the old name stored for index 2.
                    if (_curveNames.ContainsKey(id))
                        _curveNames.Remove(id);
                    _curveNames.Add(id, dataitem.Text);
                }
            }
            
            List<DataItem> hotItems = new List<DataItem>();

            bool performFunctionalExecution = true;
            ProLinkGroupControl schannel = _DeviceWidget.GetControl("MatrixData") as ProLinkGroupControl;
            if (schannel != null)
            {
                foreach (IProLinkControl control in schannel.ControlList)
                {
                    DataItem item = _DeviceWidget.GetItem(control.Definition.Name);
                    if (item != null && item.IsHot)
                    {
                        if (hotItems.Contains(item) == false)
                            hotItems.Add(item);
                    }
                    // Grid layouts are searched one level deep; controls nested further inside
                    // them are not scanned.
                    if (control is ProLinkGridLayout)
                    {
                        foreach (IProLinkControl subControl in (control as ProLinkGridLayout).ControlList)
                        {
                            item = _DeviceWidget.GetItem(subControl.Definition.Name);
                            if (item != null && item.IsHot)
                            {
                                if (hotItems.Contains(item) == false)
                                    hotItems.Add(item);
                            }
                        }

                    }
                }
            }


            // if there is no hot items, no write operation is performed
            if (hotItems.Count > 0)
            {
                // This early return resubscribes first, because Subscribe at the end
                // is never reached.
                if (!DeathByStupidity())
                {
                    _DeviceWidget.WidgetSubscription.Subscribe();
                    return false;
                }

                string nonWriteHotItems = string.Empty;
                int hotItemCount = 0;
                foreach (DataItem dataItem in hotItems)
                {
                    if (StatusCode.IsGood(_DeviceWidget.WriteItem(dataItem)) == false)
                    {
                        performFunctionalExecution = false;
                        hotItemCount++;
                        // The first failed label gets no leading comma; failures on A and B build
                        // "A, B".
                        if (hotItemCount > 1)
                            nonWriteHotItems += ", ";
                        nonWriteHotItems += ResourceProvider.GetString(_DeviceWidget.GetItem(dataItem.Name).Definition.Label);
                    }
                }
                if (!performFunctionalExecution)
                {
                    ProlinkMessageBox.Show(string.Format(_DeviceWidget.ResourceProvider.GetString("WriteOperationfailed"), nonWriteHotItems) + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Exclamation);
                }

                // The refresh list holds every hot item, written or rejected.
                ItemCollection refreshItems = new ItemCollection();
                foreach (DataItem dataItem in hotItems)
                    refreshItems.Add(new Item(dataItem.Name));
                _DeviceWidget.GroupRefreshSync(refreshItems);
            }
            // Subscribes again only after the synchronous refresh has returned.
            _DeviceWidget.WidgetSubscription.Subscribe();
            return performFunctionalExecution;
        }
        #endregion Public Methods
    }
}
