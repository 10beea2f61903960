/*
 * Wraps a key/value dictionary as the identity of an offline device. It builds a device URI from
 * the local host name, the connection type and the NAME entry, and fills in fixed defaults for
 * codes the dictionary does not supply.
 */
using System.Collections.Generic;
using ProLink.Core;

namespace ProLink.DA.Offline
{
    public class OfflineDeviceIdentity : DeviceIdentity 
    {
        #region Constructors

        public OfflineDeviceIdentity(IDictionary<string, object> dictionary) : base(dictionary)
        {
            // This runs after the base constructor has loaded the dictionary, so Name and
            // ConnectionType can be read here. DeviceType is assigned only after DeviceID has been
            // built.
            Initialize();
            this.DeviceType = "OfflineDevice";
        }

        #endregion Constructors


        #region Properties

        public string Name 
        { 
            get { return this.GetValueAsString("NAME");}
            set { this["NAME"] = value; }
        }

        #endregion Properties


        #region Private Items

        private void Initialize()
        {
            // Device type is unknown, so vendor of week!
            DeviceID = "device://" + System.Net.Dns.GetHostName() + "/" + ConnectionType + "/" + Name;

            // Each default is written only when its key is absent, so values passed in by the
            // caller are kept.
            if (!ContainsKey("DEVICE_TYPE_CODE"))
            {
                DeviceTypeCode = -1;
            }
            if (!ContainsKey("VENDOR"))
            {
                VendorCode = 31;
            }
            if (!ContainsKey("VERSION"))
            {
                SoftwareRevision = -1;
            }
            if (!ContainsKey("FULLSWVERSION"))
            {
                FullSoftwareRevision = 0;
            }
            if (!ContainsKey("ADDRESS"))
            {
                Address = -1;
            }
        }

        #endregion Private Items

    }
}
