using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;
using ProLink.Controls;
using ProLink.MessageBox;
using System.Windows;
using System.Windows.Controls;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Folds the pending normal, permitted and target modes together with the mode the device is
    /// currently in into a single ResourceModeBlk value, and writes that in place of the separate
    /// items.
    /// </summary>
    public class WriteHotItemsOperationResourceBLK : PropertyGridWriteHotItemsOperation
    {

        public WriteHotItemsOperationResourceBLK(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            bool NormalMode = _DeviceWidget.GetItem("NormalMode").IsHot;
            bool PermittedMode = _DeviceWidget.GetItem("PermittedMode").IsHot;
            bool TargetMode = _DeviceWidget.GetItem("TargetMode").IsHot;
            string NormalModeValue = GetItemValue("NormalMode");
            string PermittedModeValue = GetItemValue("PermittedMode");
            string TargetModeValue = GetItemValue("TargetMode");
            string ActualValue = GetActualValue();
            // The order of the pieces is normal, permitted, actual, then target. For example "08"
            // + "10" + "08" + "08" parses as 0x08100808. Each piece is padded to two hex
            // digits so the fields stay aligned.
            int hexValue = int.Parse(NormalModeValue + PermittedModeValue + ActualValue + TargetModeValue, System.Globalization.NumberStyles.HexNumber);
            _DeviceWidget.SetValue("ResourceModeBlk", hexValue);
            if (NormalMode || PermittedMode || TargetMode)
            {
                _DeviceWidget.SetHotItem("ResourceModeBlk");
            }
            // If the write fails, the mode items that were pending are marked pending again so the
            // user can try once more.
            var executeResult = base.Execute();
            if (!executeResult)
            {
                if (NormalMode)
                    _DeviceWidget.SetHotItem("NormalMode");
                if (PermittedMode)
                    _DeviceWidget.SetHotItem("PermittedMode");
                if (TargetMode)
                    _DeviceWidget.SetHotItem("TargetMode");
            }
            return executeResult;
        }

        private string GetItemValue(string item)
        {
            int value = Convert.ToInt32(_DeviceWidget.GetItem(item).Value);
            _DeviceWidget.SetValue(item, value);
            string hexValue = value.ToString("X2");
            if (hexValue == "1")
                return 0.ToString() + hexValue;
            return hexValue;
        }

        private string GetActualValue()
        {
            // The block is read at high priority and turned into hex. A shorter result gets
            // leading zeros up to 8 digits, and then digits 4 and 5 are taken as the actual mode.
            string resourceModeBLK = Convert.ToString(Device.ReadValue<uint>("ResourceModeBlk", new OperationContext(priority: IOPriority.High)), 16);
            if (resourceModeBLK.Length < 8)
                resourceModeBLK = resourceModeBLK.PadLeft(8, '0');
            int value = Convert.ToInt32(resourceModeBLK.Substring(4, 2), 16);
            string hexValue = value.ToString("X2");
            if (hexValue == "1")
                return 0.ToString() + hexValue;
            return hexValue;
        }
    }
}
