using System.Threading.Tasks;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Controls;
using ProLink.MessageBox;
using PLog;

namespace ProLink.DeviceUI
{
    /// <class> IFT9701RFT9712DOZeroCalibration </class>
    /// <description>
    /// This class is used to do zero calibration operation.
    /// </description>
    /// <notes>
    /// N/A
    /// </notes>
    public class IFT9701RFT9712DOZeroCalibration : CalibrationOperationBase
    {
        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public IFT9701RFT9712DOZeroCalibration(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {

        }

        /// <summary>
        /// Return value based on calibration success
        /// </summary>
        /// <returns>Calibration success</returns>
        protected override bool CalibrationCompleted()
        {
            // This override always reports the zero calibration as completed.
            return true;
        }

        /// <summary>
        /// StartCalibration - Write zero to below variable to start zero calibration
        /// </summary>
        /// <returns></returns>
        protected override bool StartCalibration()
        {
            // Writing 0 to this item starts the zero. Success depends only on the status of this
            // write, not on the in-progress flag read next.
            var status = Device.Write("SetPVZeroDummyParam", 0);
            var flag = Device.ReadValue<bool>("StatusCalibrationInProgress", new OperationContext(IOPriority.Medium));
            if (!StatusCode.IsGood(status))
            {
                return false;
            }
            return true;
        }
    }
}
