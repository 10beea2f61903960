using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Management;
using System.Text.RegularExpressions;

namespace ProLink.Core.Util
{
    /// <summary>
    /// A serial port of the system with its USB vendor and product IDs.
    /// </summary>
    public class PortInfo
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public int VendorID { get; set; }
        public int ProductID { get; set; }
        public int Type { get; set; }
    }

    /// <summary>
    /// Lists serial ports through WMI and tells whether one is held by another program.
    /// </summary>
    public static class ComPortHelper
    {
        /// <summary>
        /// Null where WMI can't be asked, so the caller falls back to the plain port names.
        /// </summary>
        public static List<PortInfo> GetPortInformation()
        {
            if (!OperatingSystem.IsWindows())
            {
                return null;
            }
            var ports = new List<PortInfo>();
            using (var searcher = new ManagementObjectSearcher("SELECT DeviceID, Description, PNPDeviceID FROM Win32_SerialPort"))
            {
                foreach (ManagementBaseObject port in searcher.Get())
                {
                    string pnpDeviceId = Convert.ToString(port["PNPDeviceID"]);
                    Match vendor = Regex.Match(pnpDeviceId, "VID_([0-9A-Fa-f]{4})");
                    Match product = Regex.Match(pnpDeviceId, "PID_([0-9A-Fa-f]{4})");
                    ports.Add(new PortInfo
                    {
                        Name = Convert.ToString(port["DeviceID"]),
                        Description = Convert.ToString(port["Description"]),
                        VendorID = vendor.Success ? Convert.ToInt32(vendor.Groups[1].Value, 16) : 0,
                        ProductID = product.Success ? Convert.ToInt32(product.Groups[1].Value, 16) : 0,
                        Type = vendor.Success ? PortType.USB : PortType.Serial
                    });
                }
            }
            return ports;
        }

        /// <summary>
        /// True when the port exists but can't be opened because another program holds it.
        /// </summary>
        public static bool IsInUse(string portName)
        {
            try
            {
                using (var port = new SerialPort(portName))
                {
                    port.Open();
                }
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
