using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Reset curve configuration operation
    /// </summary>
    public class ResetCurveOperation: OperationBase
    {
        public ResetCurveOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Executes this instance.
        /// </summary>
        /// <returns>Return True/False</returns>
        public override bool Execute()
        {
            // This writes true to the reset item, which clears every curve on the meter. Success
            // means the write returned a good status code.
            return  StatusCode.IsGood(Device.Write("ResetAllEDCurveInformation", true));            
        }
    }
}
