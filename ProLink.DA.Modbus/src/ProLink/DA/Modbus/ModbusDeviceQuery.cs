/*
 * Builds a channel identity keyed by port and device address, in the form
 * "MODBUS.<port>.<address>".
 */
using System;
using NLog;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    public class ModbusDeviceQuery : ChannelIdentity
    {
        public ModbusDeviceQuery(NamedProperties properties)
        {
            String port = (String)properties["PORT"];
            String uniqueKey = "MODBUS";

            // When there is no ADDRESS property, the key ends with a trailing dot after the port.
            String address = String.Empty;
            if (properties.ContainsKey("ADDRESS"))
            {
                address = Convert.ToString(properties["ADDRESS"]);
            }
            var stringAdress = address.ToString();
            m_uniqueKey = uniqueKey + "." + port + "." + stringAdress;
            m_HashKey = base.UniqueKey.GetHashCode();
        }

        public override string ToString()
        {
            return base.UniqueKey;
        }
    }
}
