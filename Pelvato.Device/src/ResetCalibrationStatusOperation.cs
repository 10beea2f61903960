using ProLink.Core;
using ProLink.MessageBox;
using System.Windows;

namespace Pelvato.Device
{
    /// <summary>
    /// On clicking Reset Calibration Transmitter Status button reset all status bits
    /// in Device Status register MV178
    /// This class handled the write for MV178 parameter in HART widget and MV64 in legacy widget
    /// </summary>
    internal class ResetCalibrationStatusOperation : ProLink.DeviceUI.OperationBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResetCalibrationStatusOperation"/> class.
        /// </summary>
        /// <param name="DeviceDataConfiguration">The device data configuration.</param>
        public ResetCalibrationStatusOperation(ProLink.Core.Client.IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        /// <summary>
        /// Execute write operation for MV178/64 parameter.
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            object reset;
            Device.Read("ResetCalibrationStatus", out reset);
            return true;
        }
    }
}
