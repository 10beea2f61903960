/*
 * Resets the device's frequency input total by writing true to ResetFrequencyInputTotal, logging
 * an error and returning false when the write status is an error.
 */
using ProLink.Core;
using ProLink.Core.Client;
using NLog;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Frequency input total reset
    /// </summary>
    internal class ReadFrequencyInputOperation : OperationBase
    {

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public ReadFrequencyInputOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            bool result = true;

            // Only a status for which IsError is true counts as failure here, whereas the filling
            // and cleaning operations fail on any status that is not good.
            if (Device.Write("ResetFrequencyInputTotal", true).IsError())
            {
                log.Error("Fail to Reset Total");
                result = false;
            }

            return result;
        }
    }
}
