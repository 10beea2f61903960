using System;
using System.Collections.Generic;
using System.Net;
using NLog;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Identity of a physical Modbus device, made from the connection properties. What they don't
    /// give falls back to: address and type -1, vendor 0x1F, revision -1 (so no device definition
    /// is looked up until the finder has read the real one), full version 0.
    /// </summary>
    public class ModbusDeviceIdentity : DeviceIdentity
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public ModbusDeviceIdentity(IDictionary<string, object> dictionary)
            : base(dictionary)
        {
            Initialize();
            DeviceType = "PhysicalDevice";
        }

        private void Initialize()
        {
            if (!ContainsKey("ADDRESS"))
                Address = -1;

            if (!ContainsKey("DEVICE_TYPE_CODE"))
                DeviceTypeCode = -1;

            try
            {
                DeviceID = "device://" + Dns.GetHostName() + "/" + ConnectionType + "/" + Port + "/" + Address;
            }
            catch (Exception exception)
            {
                log.Error("Exception Captured", exception);
            }

            if (!ContainsKey("VENDOR"))
                VendorCode = 0x1F;

            if (!ContainsKey("VERSION"))
                SoftwareRevision = -1;

            if (!ContainsKey("FULLSWVERSION"))
                FullSoftwareRevision = 0;
        }
    }
}
