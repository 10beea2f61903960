/*
 * Formats the second port's MAC address from the MACAddress1 and MACAddress3 words, which are read
 * together through the base ReadHandler. Each word is turned into uppercase hex, padded to six
 * digits, concatenated with the other and split into six hyphen-separated octets. The result is
 * returned under the first requested item's name with the base read's status.
 */
using ProLink.Core;
using System;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Reads array variables associated with MAC Address for communicating to a 5XXX transmitter
    /// </summary>
    public class MACAddressPort2ReadHandler : ReadHandler
    {
        public MACAddressPort2ReadHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            ItemCollection workingItems = new ItemCollection();
            values = new ItemValueResultCollection();
            ItemValueResultCollection localValues = null;
            DiagnosticInfoCollection iMessage = null;
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            ItemValueResult macAddress = new ItemValueResult(itemsToRead[0].Name, 0);

            workingItems.Add(new Item("MACAddress1"));
            workingItems.Add(new Item("MACAddress3"));

            var Status = base.Read(context, workingItems, out localValues, out iMessage);

            // A null word converts to 0 and so becomes "000000"; hex is written without leading
            // zeros before padding.
            macAddress.Value = FormatMacString((Convert.ToUInt32(localValues[0].Value)).ToString("X"), (Convert.ToUInt32(localValues[1].Value)).ToString("X"));
            values.Add(macAddress);

            return Status;
        }
        /// <summary>
        /// Unlike the Port 1 handler, this method has no device-type check that trims the second
        /// word. An eight-digit word therefore keeps all its digits, and the six returned octets
        /// come from the first twelve characters.
        /// </summary>
        private string FormatMacString(string MACAddress1string, string MACAddress2string)
        {
            if (MACAddress1string.Length < 6)
            {
                MACAddress1string = MACAddress1string.PadLeft(6, '0');
            }
            if (MACAddress2string.Length < 6)
            {
                MACAddress2string = MACAddress2string.PadLeft(6, '0');
            }

            string concatenatedValues = MACAddress1string + MACAddress2string;

            string[] Octects = new string[concatenatedValues.Length / 2 + ((concatenatedValues.Length % 2 == 0) ? 0 : 1)];

            for (int i = 0; i < Octects.Length; i++)
            {
                // The last octet is a single character when the concatenated length is odd;
                // "1A2B3C" plus "4D5E6F" gives 1A-2B-3C-4D-5E-6F.
                Octects[i] = concatenatedValues.Substring(i * 2, ((i * 2) + 2 > concatenatedValues.Length) ? 1 : 2);
            }
            return Octects[0] + "-" + Octects[1] + "-" + Octects[2] + "-" + Octects[3] + "-" + Octects[4] + "-" + Octects[5];

        }
    }
}
