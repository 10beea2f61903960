/*
 * Writes a network settings screen's hot items. After a good write, if the device reports
 * "WiFi_Communication" as "True" and a Wi-Fi channel, SSID, SSID broadcast or pre-shared key item
 * was among them, the user is asked to confirm. A Yes writes 1 to "WiFiApplyNetworkSettings".
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System;

namespace ProLink.DeviceUI
{
    public class NetworkSettingsWriteHotItemsOperation : PropertyGridWriteHotItemsOperation
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public NetworkSettingsWriteHotItemsOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration)
        {
        }
        public override bool Execute()
        {
            ItemValueCollection collItems = _DeviceWidget.GetHotItems();

            StatusCode _StatusCode = StatusCode.Good;

            // With no hot items, the code goes straight to the refresh and returns true.
            if (collItems.Count > 0)
            {
                if (DeathByStupidity())
                {
                    if (StatusCode.IsGood(_DeviceWidget.WriteHotItems()))
                    {
                        // The && chain stops early, so the prompt appears only when the read
                        // succeeds, the value is "True" and one of the four Wi-Fi items was
                        // edited.
                        if (StatusCode.IsGood(Device.Read("WiFi_Communication", out object value)) && (value.ToString() == "True" && (collItems.Contains("WIFI_Channel") || collItems.Contains("BroadcastSSID") || collItems.Contains("WiFi_PreSharedKey") || collItems.Contains("WiFi_SSID")) &&
                            ProlinkMessageBox.Show(ResourceProvider.GetString("UpdateSetting_label"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, System.Windows.MessageBoxImage.Warning) == MessageBoxResults.Yes))
                        {
                            // A failed apply write is only logged; Execute still refreshes and
                            // returns true.
                            if (!StatusCode.IsGood(Device.Write("WiFiApplyNetworkSettings", 1)))
                            {
                                log.Debug("NetworkSettingsWriteHotItemsOperation :: Execute - Bad Status while Writing Coil 598");
                            }
                        }
                    }
                    else
                    {
                        ProlinkMessageBox.Show
                        (
                            _DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue")
                            + "\n\n"
                            + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage())
                            + " \n "
                            + DateTime.Now.ToString(),
                            _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                            MessageBoxButtons.Ok, System.Windows.MessageBoxImage.Hand
                        );
                        return false;
                    }
                }
                else
                {
                    // If DeathByStupidity() fails, nothing is written and the widget is not
                    // refreshed.
                    return false;
                }
            }

            _DeviceWidget.RefreshAsync();
            return true;
        }
    }
}
