namespace Pelvato.Device
{
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.DeviceUI;

    /// <summary>
    /// Command class for writing the the parity stop bit and baud rate
    /// </summary>
    public class WriteParityStopBitBaudrate : CommunicationOperation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WriteParityStopBitBaudrate"/> class.
        /// </summary>
        /// <param name="deviceDataConfiguration">The device data configuration.</param>
        public WriteParityStopBitBaudrate(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// The execute operation is triggered when the user
        /// chooses to perform baudrate write operation.
        /// </summary>
        /// <returns>
        /// Returns the status of the write operation.
        /// </returns>
        public override bool Execute()
        {
            // The hot items are read but not used; the base operation performs the write.
            var itemValues = this._DeviceWidget.GetHotItems();
            return base.Execute();
        }
    }
}
