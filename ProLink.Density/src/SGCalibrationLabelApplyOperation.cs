/*
 * After an apply, rebuilds the active calibration choice list, loads its value from the device,
 * clears its hot mark and refreshes the widget.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace ProLink.Density
{
    public class SGCalibrationLabelApplyOperation : OperationBase
    {
        public SGCalibrationLabelApplyOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }

        /// <summary>
        /// Executes the operation.
        /// </summary>
        public override bool Execute()
        {
            var items = base._DeviceWidget.GetHotItems();
            EnumDataItem activeCalibItem = base._DeviceWidget.GetItem("ActiveCalibration") as EnumDataItem;
            if (activeCalibItem != null)
            {                
                // Emptying and then refreshing the enum entries rebuilds the choice list before
                // the device value is set against it.
                activeCalibItem.RemoveAllEnumItems();
                activeCalibItem.RefreshEnumItems();
                activeCalibItem.SetValue(base.Device.ReadValue<ushort>("ActiveCalibration"));
                base._DeviceWidget.ClearHotItem("ActiveCalibration");
            }

            // The refresh runs even when the item is missing, and Execute returns true in every
            // case.
            base._DeviceWidget.RefreshAsync();

            return true;
        }
    }
}
