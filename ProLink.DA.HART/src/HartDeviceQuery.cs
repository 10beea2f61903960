/*
 * Identifies a HART channel as "Hart.<port>.<address>" and uses that text for ToString.
 * GetHashCode returns a hash of the same text, computed once at construction.
 */
using System;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class HartDeviceQuery : ChannelIdentity
    {
        public HartDeviceQuery(NamedProperties properties)
        {
            string selectedComPort;

            Guard.CollectionNotNullOrEmpty(properties, "properties");
            Guard.ExpectedKeysPresentInDictionary(properties, "properties", 
                new Object[] { "PORT" });

            selectedComPort = (string)properties["PORT"];
            string service_Id = "Hart";
            string DestinationAddress = string.Empty;

            if (properties.ContainsKey(ConnectionParams.ADDRESS))
                DestinationAddress = Convert.ToString(properties[ConnectionParams.ADDRESS]);

            // PORT is required and cast as a string, while ADDRESS is optional. PORT "COM3" with
            // ADDRESS 5 gives "Hart.COM3.5"; without ADDRESS it gives "Hart.COM3.".
            m_uniqueKey = service_Id + "." +
                selectedComPort + "." +
                DestinationAddress.ToString();

            m_HashKey = UniqueKey.GetHashCode();
        }

        public override int GetHashCode()
        {
            return m_HashKey;
        }

        public override string ToString()
        {
            return UniqueKey;
        }

    }
}
