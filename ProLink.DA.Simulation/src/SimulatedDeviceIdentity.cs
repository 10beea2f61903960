/*
 * A device identity for simulated devices, whose DeviceID is built from the host name and
 * connection fields and whose DeviceType is fixed.
 */
namespace ProLink.DA.Simulation
{
    using System.Collections.Generic;
    using System.Net;

    using ProLink.Core;

    /// <summary>
    ///     Simulated Device Identity with overridden default values
    /// </summary>
    public class SimulatedDeviceIdentity : DeviceIdentity
    {
        public SimulatedDeviceIdentity(IDictionary<string, object> dictionary)
            : base(dictionary)
        {
            // Runs after the base constructor has filled the fields from the dictionary.
            Initialize();
            
            DeviceType = "SimulatedDevice";
        }

        public void Initialize()
        {
            DeviceID = "device://" + Dns.GetHostName() + "/" + ConnectionType + "/" + Port + "/" + Address;
        }
    }
}
