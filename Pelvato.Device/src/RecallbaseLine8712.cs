namespace Pelvato.Device
{
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.DeviceUI;

    /// <summary>
    /// This Class Brings the Flow sensor Inspection Data Recall Operation,which will show Cal Factor of the Device.
    /// </summary>
    public class RecallbaseLine8712 : OperationBase, IOperation
    {
        /// <summary>
        /// Initializes a new instance of "RecallbaseLine8712" class
        /// </summary>
        /// <param name="deviceDataConfiguration">Device data configuration</param>
        public RecallbaseLine8712(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Executes the operation within.
        /// </summary>
        /// <returns>true if operation succeeded. Otherwise false</returns>
        public override bool Execute()
        {
            // This does nothing and always reports success.
            return true;
        }
    }
}
