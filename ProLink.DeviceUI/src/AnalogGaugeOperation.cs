using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Contains the operation to be performed for AnalogGauge click
    /// </summary>
    public class AnalogGaugeOperation : OperationBase, IOperation, IDisposable
    {
        public AnalogGaugeOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Executes the Operation
        /// Writes into Device DisplayType as Analog
        /// </summary>
        /// <returns>Operation is successful or not</returns>

        public override bool Execute()
        {
            // This only changes a client-side setting. Nothing is written to the device.
            Device.Settings.DisplayType = "Analog";
            return true;
        }
    }
}
