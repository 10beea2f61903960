namespace Pelvato.Device
{
    using System;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.DeviceUI;

    /// <summary>
    /// This class is responsible for handling logic for Digital Signal Processing screen for the different PlantWeb devices.
    /// </summary>
    internal class DigitalSignalProcessingOperation : OperationBase
    {
        /// <summary>
        /// Initializes a new instance of the DigitalSignalProcessingOperation class.
        /// </summary>
        /// <param name="DeviceDataConfiguration">DeviceDataConfiguration</param>
        public DigitalSignalProcessingOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        /// <summary>
        /// Overridden Method
        /// </summary>
        /// <returns>true.</returns>
        public override bool Execute()
        {
            ////Write Signal Processing configurations.
            DataItemDefinition signalProcessingSettingChange = this.Device.GetDataItemDefinition("DSPStatusEnabled");
           // Only the local definition is changed; nothing is written to the device here. A null
           // status value converts to 0 and gives "0".
           if (Convert.ToInt16(this._DeviceWidget.GetItem("signal_processing_status").Value) == 1)
           {
               // Only an exact 1 counts as enabled; any other number is stored as "0".
               signalProcessingSettingChange.Value = "1";
           }
           else
           {
               signalProcessingSettingChange.Value = "0";
           }

            return true;
        }
    }
}
