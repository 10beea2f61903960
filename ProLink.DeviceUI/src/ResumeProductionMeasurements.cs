/*
 * Writes 1 to the device item "ResumeProductionMeasurements" without any prompt and returns
 * whether the write status was good, in the same way as PauseProductionMeasurements.
 */
using ProLink.Core;
using ProLink.Core.Client;
using NLog;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// ResumeProductionMeasurements
    /// </summary>
    public class ResumeProductionMeasurements : OperationBase, IOperation
    {
            #region Private Member
            private readonly Logger log = NLog.LogManager.GetCurrentClassLogger();
            #endregion

        public ResumeProductionMeasurements(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #region Public Method
        /// <summary>
        /// Execute a ResumeProductionMeasurements operation.
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            object value = 1;
            // Pausing also writes 1, so the item name alone sets resume apart from pause.
            StatusCode writeStatus = Device.Write("ResumeProductionMeasurements", value);

            // A failure is only logged; the caller must use the false result to tell the user.
            if (!StatusCode.IsGood(writeStatus))
            {
                log.Error("Fail to Perform - Resume Production Measurements operation");
                return false;

            }
            return true;
        }
        #endregion
    }
}
