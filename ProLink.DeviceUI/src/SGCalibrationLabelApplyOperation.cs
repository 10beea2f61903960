/*
 * After an apply, rebuilds the ActiveCalibration enum item's choices and loads its value from the
 * device. It then clears the item's hot mark and starts a widget refresh. If the item is missing
 * or is not an EnumDataItem, only the refresh runs.
 */
using System;
using System.Threading.Tasks;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Infrastructure;

namespace ProLink.DeviceUI
{
    public class SGCalibrationLabelApplyOperation : OperationBase
    {
        private IDeviceWidget DeviceConfiguration;

        public SGCalibrationLabelApplyOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration)
        {
            this.DeviceConfiguration = DeviceDataConfiguration;
        }


        public async Task<bool> ExecuteAsync()
        {

            ItemValueCollection itemsToWrite = this._DeviceWidget.GetHotItems();
            EnumDataItem mydataitem = this._DeviceWidget.GetItem("ActiveCalibration") as EnumDataItem;
            if (mydataitem != null)
            {
                // The choices are emptied and refilled before SetValue, so the value read from the
                // device is set against the refreshed list.
                mydataitem.RemoveAllEnumItems();
                mydataitem.RefreshEnumItems();
                mydataitem.SetValue(this.Device.ReadValue<UInt16>("ActiveCalibration"));
                // With the hot mark cleared, the reloaded value is no longer flagged as hot.
                this._DeviceWidget.ClearHotItem("ActiveCalibration");
            }
            this._DeviceWidget.RefreshAsync();
            // Always returns true; no earlier step changes the result.
            return await Task.FromResult(true);
        }
    }
}
