/*
 * Manages an Ethernet settings screen for one or two ports. It enables or disables the IP, subnet
 * and gateway fields, the DHCP check boxes and the speed/duplex items according to addressing
 * mode, protocol, device type and software revision. SetControlValues holds all of that logic and
 * is rerun after reads, device changes and DHCP check box edits. In simulation or offline mode,
 * each address string being written is also split into four octet items and written separately.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using NLog;

using ProLink.DA.Modbus;
using ProLink.DA.HART;

using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;

using ProLink.Controls;
using ProLink.DataEntityLibrary;
using ProLink.Infrastructure;
using ProLink.MessageBox;
using System.Windows.Forms;

namespace ProLink.DeviceUI
{
    public class EthernetSettingMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public EthernetSettingMediator(String name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #region
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            SetControlValues();
        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Only changes to address-type items refresh the matching IPAddressControl. The port B
            // group is shown only when EthernetPortMode reads as "1", and the enable states are
            // recomputed on every device change.
            if (eventArgs.Item.Name.Equals("IPAddress") || eventArgs.Item.Name.Equals("SubnetMask") ||
                eventArgs.Item.Name.Equals("DefaultGateWay") || eventArgs.Item.Name.Equals("IPAddressPortB") ||
                eventArgs.Item.Name.Equals("SubnetMaskPortB") || eventArgs.Item.Name.Equals("DefaultGateWayPortB"))
            {
                SetIPControlValue(eventArgs.Item.Name);
            }
            DataItem enetItem = _DeviceWidget.GetItem("EthernetPortMode");
            if (enetItem != null && enetItem.Value != null && enetItem.Value.ToString() == "1")
            {
                _DeviceWidget.ShowGroup("IPSettingsPortB");
            }
            else
            {
                _DeviceWidget.HideGroup("IPSettingsPortB");
            }
            SetControlValues();
        }

        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);
            // Each address item present in the write triggers its own extra Device.Write of four
            // octet items; outside simulation or offline mode the write passes through unchanged.
            if (Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
            {
                if (eventArgs.ItemValueCollection.Contains("IPAddress"))
                {
                    SetIPAddressOctet(eventArgs.ItemValueCollection, "IPAddress");
                }
				
                if (eventArgs.ItemValueCollection.Contains("IPAddressPortB"))
                {
                    SetIPAddressOctet(eventArgs.ItemValueCollection, "IPAddressPortB");
                }
                if (eventArgs.ItemValueCollection.Contains("SubnetMask"))
                {
                    SetIPAddressOctet(eventArgs.ItemValueCollection, "SubnetMask");
                }

                if (eventArgs.ItemValueCollection.Contains("SubnetMaskPortB"))
                {
                    SetIPAddressOctet(eventArgs.ItemValueCollection, "SubnetMaskPortB");
                }

                if (eventArgs.ItemValueCollection.Contains("DefaultGateWay"))
                {
                    SetIPAddressOctet(eventArgs.ItemValueCollection, "DefaultGateWay");
                }

                if (eventArgs.ItemValueCollection.Contains("DefaultGateWayPortB"))
                {
                    SetIPAddressOctet(eventArgs.ItemValueCollection, "DefaultGateWayPortB");
                }
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
     
            // Only user edits of a DHCP check box trigger a recomputation; other user edits wait
            // for a device change.
            if (eventArgs.Item.Name == "UseEthernetDHCP" || eventArgs.Item.Name == "UseEthernetDHCPPortB")
            {
                SetControlValues();
            }
        }

        /// <summary>
        /// converts Ip address stirng to 4 octets and writes it to controller/simulator
        /// </summary>
        /// <param name="valueCollection">ItemValueCollection</param>
        /// <param name="ipAddress">Ip address types [IpAddress/IpAddressportb, subnetMask/subnetMaskPortB, defaultGateway/defaultGatewayPortB]</param>
        private void SetIPAddressOctet(ItemValueCollection valueCollection, string ipAddress)
        {
            ItemValue ipAdd = valueCollection.Where(x => x.Name == ipAddress).Select(x => x).FirstOrDefault();
            ItemValueCollection items = new ItemValueCollection();

            if (ipAdd != null && ipAdd.Value != null)
            {
                byte[] addBytes = System.Net.IPAddress.Parse(ipAdd.Value.ToString()).GetAddressBytes();
                items.Add(new ItemValue(ipAddress + "Octet1", addBytes[0]));
                items.Add(new ItemValue(ipAddress + "Octet2", addBytes[1]));
                items.Add(new ItemValue(ipAddress + "Octet3", addBytes[2]));
                items.Add(new ItemValue(ipAddress + "Octet4", addBytes[3]));
                ItemResultCollection results;
                DiagnosticInfoCollection diagnostics;

                Device.Write(new OperationContext(), items, out results, out diagnostics);
            }
        }
        /// <summary>
        /// set Control values and its state(Enable/Disable/visibility) to its default state
        /// </summary>
        private void SetControlValues()
        {
            #region ModbusBCI
            // Same auto-negotiate rule as the wizard screen: on locks speed and duplex when both
            // have values, and off unlocks them.
            DataItem autoNeg_A = _DeviceWidget.GetItem("AutoNegotiate_A");
            DataItem enetSpeedA = _DeviceWidget.GetItem("ChannelA_Port1_Speed");
            DataItem enetDuplexA = _DeviceWidget.GetItem("ChannelA_Port1_Duplex");
            if (autoNeg_A != null && autoNeg_A.Value != null)
            {
                if (Convert.ToBoolean(autoNeg_A.Value))
                {
                    if (enetSpeedA != null && enetSpeedA.Value != null && enetDuplexA != null && enetDuplexA.Value != null)
                    {
                        enetSpeedA.Enabled = false;
                        enetDuplexA.Enabled = false;
                    }
                }
                else
                {
                    enetSpeedA.Enabled = true;
                    enetDuplexA.Enabled = true;
                }
            }

            DataItem autoNeg_B = _DeviceWidget.GetItem("AutoNegotiate_B");
            DataItem enetSpeed_B = _DeviceWidget.GetItem("ChannelB_Port2_Speed");
            DataItem enetDuplex_B = _DeviceWidget.GetItem("ChannelB_Port2_Duplex");
            if (autoNeg_B != null && autoNeg_B.Value != null)
            {
                if (Convert.ToBoolean(autoNeg_B.Value))
                {
                    if (enetSpeed_B != null && enetSpeed_B.Value != null && enetDuplex_B !=null && enetDuplex_B.Value != null)
                    {
                        enetSpeed_B.Enabled = false;
                        enetDuplex_B.Enabled = false;
                    }
                }
                else
                {
                    enetSpeed_B.Enabled = true;
                    enetDuplex_B.Enabled = true;
                }
            }
            #endregion
            DataItem setIP = _DeviceWidget.GetItem("SetIPAddress");
            DataItem ipAdd = _DeviceWidget.GetItem("IPAddress");
            DataItem dhcpDataItem = _DeviceWidget.GetItem("UseEthernetDHCP");
            DataItem dhcpDataItemPortB = _DeviceWidget.GetItem("UseEthernetDHCPPortB");

            ushort SetIPAdd = Device.ReadValue<ushort>("SetIPAddress");

            ItemValue primaryProtocol = _DeviceWidget.GetItemValue("PrimaryProtocol");

            // The dual-port flag computed next is true only for FT devices at software revision
            // 0x010B or later with IsModbus, or at 0x001E or later in simulation or offline mode.
            bool ethernetPortMode = Device.ReadValue<bool>("EthernetPortMode");   //true Dual port and false - single port

            //Check it is Modbus protocol and device type is FT else CCCP protocol
            bool isDualPortModbus = Device.Identity.DeviceTypeCode == DeviceType.FT &&                      //For FT
                                     ((Device.Identity.SoftwareRevision >= 0x010B && Device.IsFeatureEnabled("IsModbus")) ||        //Connect to device
                                     (Device.Identity.SoftwareRevision >= 0x001E && Device.IsFeatureSetMatch("IsSimulation Or IsOffline")));  //For simulator

            // Port A rules run only when the SetIPAddress, PrimaryProtocol and UseEthernetDHCP
            // items all exist on this widget.
            if (setIP != null && primaryProtocol != null && dhcpDataItem != null)
            {
                // SetIPAddress values 0x01 and 0xFE leave setIP unchecked, and any value from 0x02
                // to 0xFD checks it.
                setIP.Checked = (SetIPAdd > 0x01 && (SetIPAdd < 0xFE));

                // Port A address fields are locked when an address has been set, or when DHCP is
                // checked on a dual-port Modbus FT device; elsewhere, DHCP alone does not lock
                // them at this step.
                if (setIP.Checked || (dhcpDataItem.Checked && isDualPortModbus))
                {
                    EnableDisableIPControl(new string[] { "IPAddress", "SubnetMask", "DefaultGateWay" }, false);
                }
                else
                {
                    EnableDisableIPControl(new string[] { "IPAddress", "SubnetMask", "DefaultGateWay" }, true);
                }

                // The gateway is locked when both ports use DHCP, or on a single port with DHCP.
                // This runs after the block above, so it overrides the gateway state set there.
                // A missing dhcpDataItemPortB counts as unchecked here.
                if ((dhcpDataItem.Checked && dhcpDataItemPortB != null && dhcpDataItemPortB.Checked) || (!ethernetPortMode && dhcpDataItem.Checked))
                {
                    EnableDisableIPControl(new string[] { "DefaultGateWay" }, false);
                }
                else
                {
                    EnableDisableIPControl(new string[] { "DefaultGateWay" }, true);
                }

                // With CCCP as the primary protocol, both DHCP check boxes are disabled; any other
                // protocol enables them.
                if (Convert.ToUInt16(primaryProtocol.Value) == Convert.ToUInt16((byte)PrimaryProtocol.CCCP))
                {
                    SetDHCPState(new string[] { "UseEthernetDHCP", "UseEthernetDHCPPortB" }, false);
                }
                else
                {
                    SetDHCPState(new string[] { "UseEthernetDHCP", "UseEthernetDHCPPortB" }, true);
                }
            }

            // Port B address and subnet follow port B's own DHCP box, but only on dual-port Modbus
            // FT devices; the port B gateway is not changed anywhere in this method.
            if (isDualPortModbus && dhcpDataItemPortB != null)
            {
                if (dhcpDataItemPortB.Checked)
                {
                    EnableDisableIPControl(new string[] { "SubnetMaskPortB", "IPAddressPortB" }, false);
                }
                else
                {
                    EnableDisableIPControl(new string[] { "SubnetMaskPortB", "IPAddressPortB" }, true);
                }
            }
            
            //TT device changes
            if (Device.Identity.DeviceTypeCode == DeviceType.TT && dhcpDataItem != null)
            {
                if (dhcpDataItem.Checked)
                {
                    EnableDisableIPControl(new string[] { "IPAddress", "SubnetMask", "DefaultGateWay" }, false);
                }
                else
                {
                    EnableDisableIPControl(new string[] { "IPAddress", "SubnetMask", "DefaultGateWay" }, true);
                }
            }
        }

        /// <summary>
        /// Sets Enabled on the named check boxes; names with no control, or whose control is not a
        /// ProLinkCheckBox, are skipped.
        /// </summary>
        public void SetDHCPState(string[] Names, bool value)
        {
            foreach (string name in Names)
            {
                IProLinkControl control = _DeviceWidget.GetControl(name);
                if (control != null)
                {
                    ProLinkCheckBox chk= control as ProLinkCheckBox;
                    if (chk != null)
                    {
                        chk.Enabled = value;
                    }
                }
            }
        
        }

        /// <summary>
        /// Refreshes one IP field from its item, using the simulator variant in simulation or
        /// offline mode; missing controls and controls of other types are ignored.
        /// </summary>
        public void SetIPControlValue(string ItemName)
        {
            IProLinkControl control = _DeviceWidget.GetControl(ItemName);
            if (control != null)
            {
                IPAddressControl ipControl = control as IPAddressControl;
                if (ipControl != null)
                {
                    if (Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
                    {
                        ipControl.SetNetworkIPAddressControlValueSimulator(ItemName);
                    }
                    else
                    {
                        ipControl.SetIPAddressControlValue(ItemName);
                    }
                }
            }
        }

        /// <summary>
        /// Passes value unchanged to each named IPAddressControl's DisableIpAddress, skipping
        /// unknown names; callers pass false in the DHCP or set-address cases and true otherwise.
        /// </summary>
        public void EnableDisableIPControl(string[] IPControls, bool value)
        {
            foreach (string name in IPControls)
            {
                IProLinkControl control = _DeviceWidget.GetControl(name);
                if (control != null)
                {
                    IPAddressControl ipControl = control as IPAddressControl;
                    if (ipControl != null)
                    {
                        ipControl.DisableIpAddress(value);
                    }
                }
            }
        }
        #endregion
    }
}
