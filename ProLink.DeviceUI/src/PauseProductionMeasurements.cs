/*
 * Writes 1 to the device item "PauseProductionMeasurements" without any prompt and returns whether
 * the write status was good.
 */
using ProLink.Core;
using ProLink.Core.Client;
using NLog;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// PauseProductionMeasurements
    /// </summary>
    public class PauseProductionMeasurements : OperationBase, IOperation
    {
            #region Private Member
            private readonly Logger log = NLog.LogManager.GetCurrentClassLogger();
            #endregion

        public PauseProductionMeasurements(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #region Public Method
        /// <summary>
        /// Execute a PauseProductionMeasurements operation.
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            object value = 1;
            // Nothing is shown to the user on either outcome. A failure appears only in the log
            // and in the false return value, so the caller must report it.
            StatusCode writeStatus = Device.Write("PauseProductionMeasurements", value);


            if (!StatusCode.IsGood(writeStatus))
            {
                log.Error("Fail to Perform - Pause Production Measurements operation");
                return false;
            }

            return true;
        }
        #endregion
    }
}
