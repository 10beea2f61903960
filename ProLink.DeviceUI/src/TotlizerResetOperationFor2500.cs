/*
 * Writes the totalizer reset option code for a device based on its digital-communication flag.
 * Execute returns true when the widget holds no hot items. It returns false when DeathByStupidity
 * returns false or the flag item is missing. It then writes code 0 for "False" or 2 for "True",
 * clearing both flag hot items on success and showing a rejection message otherwise.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// This class contains logic to Totalizer Reset for 2500
    /// </summary>
    public class TotlizerResetOperationfor2500 : OperationBase
    {
        public TotlizerResetOperationfor2500(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            var result = StatusCode.Good;
            ItemValueCollection HotItems = _DeviceWidget.GetHotItems();
            ItemValueCollection HotItemsByScreen = _DeviceWidget.GetHotItemsBySource("Screen");

            if (HotItems.Count == 0 && HotItemsByScreen.Count == 0)
            {
                return true;
            }
            if (!DeathByStupidity())
            {
                return false;
            }
            DataItem EnableDisplayTotalizerResetDataItem = _DeviceWidget.GetItem("EnableDisplayTotalizerResetViaDigitalcommunication");
            if (EnableDisplayTotalizerResetDataItem == null)
            {
                return false;
            }
            // Only the exact texts "False" and "True" trigger a write; any other value writes
            // nothing and leaves result Good, so the hot items are still cleared.
            if (EnableDisplayTotalizerResetDataItem.Value.ToString() == "False")
            {
                result = Device.Write("TotalizerResetOptionCode_CT", 0);
            }
            if (EnableDisplayTotalizerResetDataItem.Value.ToString() == "True")
            {
                result = Device.Write("TotalizerResetOptionCode_CT", 2);
            }
            

            if (StatusCode.IsGood(result))
            {
                _DeviceWidget.ClearHotItem("EnableDisplayTotalizerResetCT");
                _DeviceWidget.ClearHotItem("EnableDisplayTotalizerResetViaDigitalcommunication");
            }
            else
            {
                // The message combines the rejection text, the device's write-protection message
                // and the current time.
                ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("TransmitterRejectedValue")+ "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) +" \n " + DateTime.Now, _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Stop);
            }
           
            return StatusCode.IsGood(result);
        }
    }
}
