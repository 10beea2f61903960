/*
 * Writes the widget's pending hot items to the device and clears them only when every write
 * succeeds. When at least one hot item exists, Execute first calls DeathByStupidity and returns
 * false without writing if it returns false. Every item is then written, and a failed write does
 * not stop the remaining ones. If any write failed, a dialog shows the rejection text, the
 * device's write-protection message and the current time, false is returned, and the hot items
 * stay in place.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
namespace Pelvato.Device
{
    public class BasicSetupConfigurationWriteHotItemsOperation : OperationBase, IOperation, IDisposable
    {
        public BasicSetupConfigurationWriteHotItemsOperation(IDeviceWidget deviceDataConfiguration)
          : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            ItemValueCollection hotItems = _DeviceWidget.GetHotItems();
            if (((IEnumerable<ItemValue>)hotItems).Count<ItemValue>() > 0)
            {
                if (!DeathByStupidity())
                {
                    return false;
                }
            }
            bool flag = true;
            foreach (ItemValue itemValue in (Collection<ItemValue>)hotItems)
            {
                if (!StatusCode.IsGood(this.Device.Write(itemValue.Name, itemValue.Value)))
                {
                    flag = false;
                }
            }
            if (!flag)
            {
                ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + this.ResourceProvider.GetString(this.Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                return false;
            }
            this._DeviceWidget.ClearAllHotItems();
            return true;
        }
    }
}
