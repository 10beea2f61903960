/*
 * Builds the identity keys for Modbus channels. The serial key is made from the port alone and the
 * TCP key from the IP address and port. Each constructor also stores the key's hash, and ToString
 * returns the key.
 */
using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Serial channel key built only from the port, e.g. PORT "COM3" gives
    /// "galravio.modbus.serial.COM3".
    /// </summary>
    public class ModbusChannelIdentity : ChannelIdentity
    {

        public ModbusChannelIdentity(NamedProperties properties)
        {
            String port = (String)properties["PORT"];

            String unqKey = "galravio.modbus.serial";
            m_uniqueKey = unqKey + "." + port;

            // string.GetHashCode is only guaranteed stable within one process run, so this hash
            // should not be persisted.
            m_HashKey = m_uniqueKey.GetHashCode();
        }

        public override string ToString()
        {
            return m_uniqueKey;
        }
    }

    public class ModbusTCPChannelIdentity : ChannelIdentity
    {

        public ModbusTCPChannelIdentity(NamedProperties properties)
        {
            String ipAddress = properties.GetFailSafeString("IPADDRESS");
            String port = (String)properties["PORT"];

            String unqKey = "galravio.modbus.serial.tcp";
            // Joined with hyphens, so two endpoints that differ only in IP address still get
            // different keys.
            m_uniqueKey = unqKey + "-" + ipAddress + "-" + port;
            m_HashKey = m_uniqueKey.GetHashCode();
        }

        public override string ToString()
        {
            return m_uniqueKey;
        }
    }
}
