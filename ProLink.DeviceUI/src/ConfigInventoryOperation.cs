using System;
using System.Collections.Generic;
using System.Text;
using ProLink.DataEntityLibrary;
using System.Text.RegularExpressions;
using ProLink.MessageBox;
using ProLink.Core;
using ProLink.Core.Client;
using System.Windows;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Writes the inventory settings. Inventories are totalizers 8 to 14 and go through the same
    /// pair check as totalizers.
    /// </summary>
    public class ConfigInventoryOperation : OperationBase
    {

        public ConfigInventoryOperation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Writes the changed inventory settings to the device
        /// </summary>
        /// <returns>Whether the operation was successful</returns>
        public override bool Execute()
        {
            if (_DeviceWidget.GetHotItems().Count == 0)
            {
                return true;
            }
            // If DeathByStupidity returns false, nothing is written and success is returned.
            if (DeathByStupidity())
            {
                Dictionary<string, string> seven = new Dictionary<string, string>();
                seven.Add("Totalizer8InvSourceConfig", "Totalizer8InvDirectionConfig");
                seven.Add("Totalizer9InvSourceConfig", "Totalizer9InvDirectionConfig");
                seven.Add("Totalizer10InvSourceConfig", "Totalizer10InvDirectionConfig");
                seven.Add("Totalizer11InvSourceConfig", "Totalizer11InvDirectionConfig");
                seven.Add("Totalizer12InvSourceConfig", "Totalizer12InvDirectionConfig");
                seven.Add("Totalizer13InvSourceConfig", "Totalizer13InvDirectionConfig");
                seven.Add("Totalizer14InvSourceConfig", "Totalizer14InvDirectionConfig");

                // The write happens before the pair check, so a rejected pair has already been
                // sent to the device.
                StatusCode writeStatus = _DeviceWidget.WriteHotItems();
                foreach (KeyValuePair<string, string> item in seven)
                {
                    DataItem item1 = _DeviceWidget.GetItem(item.Key);
                    DataItem item2 = _DeviceWidget.GetItem(item.Value);
                    // This gives the totalizer number, for example "12" from
                    // "Totalizer12InvSourceConfig". It is then mapped to inventory 5.
                    string num = Regex.Replace(item1.Name, @"\D", "");
                    //totalizers 8 to 14 are shown as inventories 1 to 7
                    int simulateValue ;
                    // Any number outside 8 to 14 is left as it is.
                    if (int.TryParse(num, out simulateValue))
                    {
                        switch (simulateValue)
                        {
                            case 8:
                                num = "1";
                                break;
                            case 9:
                                num = "2";
                                break;
                            case 10:
                                num = "3";
                                break;
                            case 11:
                                num = "4";
                                break;
                            case 12:
                                num = "5";
                                break;
                            case 13:
                                num = "6";
                                break;
                            case 14:
                                num = "7";
                                break;
                        }
                    }

                    // Source 231 with direction 3 is rejected. The message names the side the user
                    // changed: source changes get Inventory2Message and direction changes get
                    // Inventory1Message.
                    if (item1.IsHot && item1.Value.ToString() == "231" && item2.UserValue.ToString() == "3")
                    {
                        string rejectString = ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                            String.Format(ResourceProvider.GetString("Inventory2Message"), num) + " \n \n" + DateTime.Now.ToString();
                        ProlinkMessageBox.Show(rejectString,
                            ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                        return false;
                    }
                    else if (item2.IsHot && item1.Value.ToString() == "231" && item2.UserValue.ToString() == "3")
                    {
                        string rejectString = ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                            String.Format(ResourceProvider.GetString("Inventory1Message"), num) + " \n \n" + DateTime.Now.ToString();
                        ProlinkMessageBox.Show(rejectString,
                            ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
                // The general write failure is shown only when no pair was rejected.
                if (!StatusCode.IsGood(writeStatus))
                {
                    string rejectString = ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                        ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString();
                    ProlinkMessageBox.Show(rejectString,
                        ResourceProvider.GetString("TransmitterOptions"), MessageBoxButtons.OK, MessageBoxImage.Error);
                    return false;                   
                }                
            }
            return true;
        }

       
    }
}
