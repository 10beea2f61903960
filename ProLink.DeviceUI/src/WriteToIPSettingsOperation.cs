/*
 * Writes pending network settings and commits them on the device, asking for confirmation where a
 * change can affect the connection. On an IsModbusTCP device, a pending switch of PrimaryProtocol
 * to 2 is written by itself and followed by a disconnect. Otherwise all hot items go through
 * PropertyGridWriteHotItemsOperation. WriteToIPSettings and WriteToIPSettingsPortB are then
 * triggered for each port whose address items changed, and link-setting changes can force a hard
 * reboot after a second confirmation.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System.Threading;

namespace ProLink.DeviceUI
{
    public class WriteToIPSettingsOperation : SequenceOperationBase, IOperation
    {
        public WriteToIPSettingsOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

		public override bool Execute()
		{
            // All of the later Contains checks read this collection, which is taken before any
            // write.
            ItemValueCollection collectionItem = _DeviceWidget.GetHotItems();
            bool changeProtocolTo2 = false;
            bool writeIPSettings = false;

            // This is set only when PrimaryProtocol exists, is hot, and its pending value converts
            // to 2.
            if (_DeviceWidget.GetItem("PrimaryProtocol") != null && _DeviceWidget.GetItem("PrimaryProtocol").IsHot && Convert.ToUInt16(_DeviceWidget.GetItemValue("PrimaryProtocol").Value) == 2) //switching the protocol to modbus tcp
            {
                changeProtocolTo2 = true;
            }
			
			if (Device.IsFeatureEnabled("IsModbusTCP"))
			{
                if ((
                     collectionItem.Contains("IPAddress") ||
                     collectionItem.Contains("SubnetMask") ||
                     collectionItem.Contains("DefaultGateWay") ||
                     collectionItem.Contains("UseEthernetDHCP") ||
                     collectionItem.Contains("EnableAddressConflict") ||
                     collectionItem.Contains("IPAddressPortB") ||
                     collectionItem.Contains("SubnetMaskPortB") ||
                     collectionItem.Contains("DefaultGateWayPortB") ||
                     collectionItem.Contains("UseEthernetDHCPPortB")) || changeProtocolTo2)
                {
                    // Any answer other than Yes returns false with nothing written.
                    if (ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("ChangeIPWarningMessage"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Information) != MessageBoxResults.Yes)
                    {
                        return false;
                    }

					if (changeProtocolTo2)
					{
                        if (!DeathByStupidity()) return false;

                        // A good write clears the hot flag, disconnects and returns true without
                        // the remaining writes. A rejected write marks the item NotConnected and
                        // shows the rejection message.
                        if (StatusCode.IsGood(Device.Write("PrimaryProtocol", 2)))
                        {
                            // Dispatcher.Invoke runs the delegate synchronously on the UI thread,
                            // so the clear, the one-second pause and the disconnect all finish
                            // before true is returned.
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                            {
                                _DeviceWidget.ClearHotItem(new Item("PrimaryProtocol"));
                                Thread.Sleep(1000);
                                Device.DataSource.Disconnect();
                            }));
                            return true;
                        }
                        else
                        {
                            ((DataItemBase)_DeviceWidget.GetItem("PrimaryProtocol")).Status = IOStatus.NotConnected;
                            ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                            return false;
                        }

                    }
                }
            }
            // This operation writes every hot item; a false result stops here, before any commit
            // item or reboot is written.
            if (!_DeviceWidget.ExecuteOperation("PropertyGridWriteHotItemsOperation")) return false;
            
			StatusCode res = StatusCode.Bad;
            // changeProtocolTo2 can still be true here only without the IsModbusTCP feature,
            // because that path returns earlier; in that case both ports are committed.
            if ((collectionItem.Contains("IPAddress") ||
                 collectionItem.Contains("SubnetMask") ||
                 collectionItem.Contains("DefaultGateWay") ||
                 collectionItem.Contains("UseEthernetDHCP") ||
                 collectionItem.Contains("EnableAddressConflict")) || changeProtocolTo2)
            {
                Thread.Sleep(3000);
                writeIPSettings = true;
                res = Device.Write("WriteToIPSettings", 1);
            }

            if ((collectionItem.Contains("IPAddressPortB") ||
                 collectionItem.Contains("SubnetMaskPortB") ||
                 collectionItem.Contains("DefaultGateWayPortB") ||
                 collectionItem.Contains("UseEthernetDHCPPortB")) || changeProtocolTo2)
            {
                // The three-second wait runs at most once, since port B skips it when port A has
                // already waited. Example: changes on both ports wait 3 s in total, not 6 s.
                if (!writeIPSettings)
                {
                    Thread.Sleep(3000);
                }
                res = Device.Write("WriteToIPSettingsPortB", 1);
            }

			// Changes to speed, duplex, negotiation, MDI-X, port mode or quality of service lead
			// to a Force700HardReboot write, but only after a Yes.
			if (collectionItem.Contains("AutoNegotiate_A")
						|| collectionItem.Contains("ChannelA_Port1_Speed")
						|| collectionItem.Contains("ChannelA_Port1_Duplex")
						|| collectionItem.Contains("AutoMDI_X")
						|| collectionItem.Contains("AutoNegotiate_B")
						|| collectionItem.Contains("ChannelB_Port2_Speed")
						|| collectionItem.Contains("ChannelB_Port2_Duplex")
						|| collectionItem.Contains("AutoMDI_X_B")
						|| collectionItem.Contains("EthernetPortMode")
						|| collectionItem.Contains("QualityOfService"))
			{
				if (ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("ChangePortSettingsWarningMessage"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Information) == MessageBoxResults.Yes)
				{
                    res = Device.Write("Force700HardReboot", 1);

					if (!StatusCode.IsGood(res))
					{
						// Vendor code 31 gets the write-protection message. Other vendors get a
						// built message that adds a reboot-failure line only when the status
						// carries a message.
						if (_DeviceWidget.Device.Identity.VendorCode == 31)
						{
							ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
						}
						else
						{
							StringBuilder sb = new StringBuilder();
							sb.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
							sb.Append("\r\n");

							if (!String.IsNullOrEmpty(res.Message))
							{
								String deviceString = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
								sb.Append(deviceString);
								sb.Append(_DeviceWidget.ResourceProvider.GetString("FailedToRebootDevice"));
								sb.Append("\r\n");
							}

							sb.Append(DateTime.Now.ToString());

							ProlinkMessageBox.Show(sb.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
						}	
					}
				}
			}
            
            // Reaching this point returns true. Only a refused confirmation, DeathByStupidity, a
            // rejected protocol write or a failed property-grid write return false.
            return true;
		}
    }
}
