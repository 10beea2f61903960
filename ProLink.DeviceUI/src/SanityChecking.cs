namespace ProLink.DeviceUI
{
    using ProLink.Core.Client;


    /// <summary>
    /// Class for SanityChecking.
    /// </summary>
    public class SanityChecking : OperationBase, ProLink.Core.IOperation
    {

        public SanityChecking(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }

        /// <summary>
        /// Execute this operation, the main application code associated with this operation must be placed here.
        /// </summary>
        public override bool Execute()
        {
            // No checks are made; this always reports success.
            return true;
        }

    }
}
