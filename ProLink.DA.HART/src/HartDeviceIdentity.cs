/*
 * Builds a device identity from a property dictionary and fills defaults for keys it lacks. It
 * also composes a DeviceID from the host name, connection type, port, address and device type
 * code, and keeps the HART device ID under its own key.
 */
using System;
using System.Collections.Generic;
using ProLink.Core;
using System.Net;
using NLog;

namespace ProLink.DA.HART
{
    public class HartDeviceIdentity : DeviceIdentity
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        public HartDeviceIdentity(IDictionary<string, object> dictionary)
            : base(dictionary)
        {
            Initialize();
            DeviceType = "PhysicalDevice";
        }

        private void Initialize()
        {
            // These defaults run before the DeviceID is built, so a missing address and device
            // type code both appear as -1 in it.
            if (!ContainsKey(ConnectionParameters.ADDRESS))
                Address = -1;

            if (!ContainsKey(ConnectionParameters.DEVICE_TYPE_CODE))
                DeviceTypeCode = -1;

            try
            {
                // Failures while composing this ID, such as a host name lookup error, are logged
                // and leave DeviceID unset instead of failing construction.
                DeviceID = "device://" + Dns.GetHostName() + "/" + ConnectionType + "/" + Port + "/" + Address + "/" + DeviceTypeCode;
            }
            catch (Exception exception)
            {
                log.Error("Exception Captured", exception);
            }

            // The default vendor 0x1F is 31, which is the vendor code HartDeviceFinder handles
            // with the board-type read.
            if (!ContainsKey(ConnectionParameters.VENDOR))
                VendorCode = 0x1F;

            if (!ContainsKey(ConnectionParameters.VERSION))
                SoftwareRevision = -1;

            if (!ContainsKey(ConnectionParameters.FULLSWVERSION))
                FullSoftwareRevision = 0;
        }

        /// <summary>
        /// Stored in the underlying dictionary under "HartDeviceID" and converted to int on every
        /// read.
        /// </summary>
        public int HartDeviceID
        {

            get
            {
                return Convert.ToInt32(this["HartDeviceID"]);
            }
            set
            {
                this["HartDeviceID"] = value;
            }
        }
    }
}
