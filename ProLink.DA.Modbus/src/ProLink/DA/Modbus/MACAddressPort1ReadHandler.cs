/*
 * Reads two MAC address words through the base ReadHandler and formats them as six
 * hyphen-separated hex octets under the first requested item's name. FormatMacString pads each
 * word to six hex digits and trims the second word for one device type code. It then concatenates
 * the two words and splits the result into two-character pairs.
 */
using ProLink.Core;
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Reads array variables associated with MAC Address for communicating to a 5XXX transmitter
    /// </summary>
    public class MACAddressPort1ReadHandler : ReadHandler
    {
        public MACAddressPort1ReadHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            ItemCollection workingItems = new ItemCollection();
            values = new ItemValueResultCollection();
            ItemValueResultCollection internalValues = null;
            DiagnosticInfoCollection iMessage = null;
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            ItemValueResult macAddress = new ItemValueResult(itemsToRead[0].Name, 0);

            workingItems.Add(new Item("MACAddress1"));
            workingItems.Add(new Item("MACAddress2"));

            var Status = base.Read(context, workingItems, out internalValues, out iMessage);

            // Convert.ToUInt32 turns a null value into 0, and ToString("X") writes uppercase hex
            // without leading zeros, which FormatMacString then restores.
            macAddress.Value = FormatMacString((Convert.ToUInt32(internalValues[0].Value)).ToString("X"), (Convert.ToUInt32(internalValues[1].Value)).ToString("X"));
            values.Add(macAddress);

            return Status;
        }

        public string FormatMacString(string MACAddress1string, string MACAddress2string)
        {
            if (MACAddress1string.Length < 6)
            {
                MACAddress1string = MACAddress1string.PadLeft(6, '0');
            }
            if (MACAddress2string.Length < 6)
            {
                MACAddress2string = MACAddress2string.PadLeft(6, '0');
            }

            // For device type code 0x4E, an eight-digit second word loses its first two digits, so
            // "12ABCDEF" becomes "ABCDEF".
            if (m_DataSource.Identity.DeviceTypeCode == 0x4E && MACAddress2string.Length == 8)
            {
                MACAddress2string = MACAddress2string.Remove(0, 2);
            }

            string concatenatedValues = MACAddress1string + MACAddress2string;

            // There is one slot per two characters, rounded up, so an odd length leaves a final
            // one-character octet.
            string[] Octects = new string[concatenatedValues.Length / 2 + ((concatenatedValues.Length % 2 == 0) ? 0 : 1)];

            for (int i = 0; i < Octects.Length; i++)
            {
                Octects[i] = concatenatedValues.Substring(i * 2, ((i * 2) + 2 > concatenatedValues.Length) ? 1 : 2);
            }
            // Only the first six pairs are used: words 0xAB and 0x4D5E6F give "0000AB4D5E6F" and
            // so "00-00-AB-4D-5E-6F".
            return Octects[0] + "-" + Octects[1] + "-" + Octects[2] + "-" + Octects[3] + "-" + Octects[4] + "-" + Octects[5];

        }
    }
}
