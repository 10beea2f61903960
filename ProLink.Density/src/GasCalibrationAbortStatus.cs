/*
 * Enables or disables the three accept buttons together, following the device value
 * FlowCalibrationGasStatus. True enables them and false disables them. The change is made only
 * when all three controls are found. Errors are logged, and Execute always returns true.
 */
using NLog;
using ProLink.Controls;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace ProLink.Density
{
    public class GasCalibrationAbortStatus : OperationBase
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        public GasCalibrationAbortStatus(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            // Each call reads the flag from the device again, so button state tracks the device at
            // the moment Execute runs.
            var BooleanValue = Device.ReadValue<bool>("FlowCalibrationGasStatus");
            var AcceptGas1calibration = _DeviceWidget.GetControl("AcceptGas1calibration");
            var AcceptGas2calibration = _DeviceWidget.GetControl("AcceptGas2calibration");
            var AcceptGas3calibration = _DeviceWidget.GetControl("AcceptGas3calibration");

            if (BooleanValue == true)
            {
                // If any one of the three controls is missing, none of the buttons is touched.
                if ((AcceptGas1calibration != null) && (AcceptGas2calibration != null) && (AcceptGas3calibration != null))
                {
                    // The as cast gives null for a control that is not a ProLinkButton, and the
                    // exception this causes is caught and logged. Buttons set before that point
                    // keep their new state.
                    try
                    {
                        (AcceptGas1calibration as ProLinkButton).Enabled = true;
                        (AcceptGas2calibration as ProLinkButton).Enabled = true;
                        (AcceptGas3calibration as ProLinkButton).Enabled = true;
                    }
                    catch (System.Exception ex)
                    {
                        log.Error(@"SGMCalibrationWidget2Mediator.cs :: GasCalibrationAbortStatus : Execute() - " + ex.Message);
                    }
                }
            }
            else
            {
                if ((AcceptGas1calibration != null) && (AcceptGas2calibration != null) && (AcceptGas3calibration != null))
                {
                        // This is the same as the enable branch: a cast failure partway through
                        // leaves the earlier buttons disabled.
                        try
                        {
                            (AcceptGas1calibration as ProLinkButton).Enabled = false;
                            (AcceptGas2calibration as ProLinkButton).Enabled = false;
                            (AcceptGas3calibration as ProLinkButton).Enabled = false;
                        }
                        catch(System.Exception ex)
                        {
                            log.Error(@"SGMCalibrationWidget2Mediator.cs :: GasCalibrationAbortStatus : Execute() - " + ex.Message);
                        }
                }
            }
            return true;
        }
    }
}
