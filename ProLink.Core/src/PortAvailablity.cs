/*
 * Checks TCP port use on the local machine by scanning the active TCP connections reported by
 * IPGlobalProperties.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace ProLink.Core
{
    public static class PortAvailablity
    {
        public static bool IsPortAvailable(int port)
        {
            bool isAvailable = true;

            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            TcpConnectionInformation[] tcpConnInfoArray = ipGlobalProperties.GetActiveTcpConnections();

            // A port counts as taken only when it is the local end of an active TCP connection.
            // UDP is not checked, and the answer can change as soon as it is returned.
            foreach (TcpConnectionInformation tcpInfo in tcpConnInfoArray)
            {
                if (tcpInfo.LocalEndPoint.Port == port)
                {
                    isAvailable = false;
                    break;
                }
            }
            return isAvailable;
        }

        public static HashSet<int> GetPortsUsed()
        {
            // The HashSet drops duplicates when several connections share one local port.
            HashSet<int> ports = new HashSet<int>();
            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            TcpConnectionInformation[] tcpConnInfoArray = ipGlobalProperties.GetActiveTcpConnections();

            foreach (TcpConnectionInformation tcpInfo in tcpConnInfoArray)
            {
                ports.Add(tcpInfo.LocalEndPoint.Port);
            }

            return ports;
        }
    }
}
