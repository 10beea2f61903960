/*
 * Runs an inline calibration check on the device and reports the outcome on the widget's
 * CalibrationStatus control. Pending edited values are written first, gated by DeathByStupidity
 * when any exist. The operation then writes 1 to StartInlineCalCheck and polls that flag until the
 * device reads it back as false. Finally it reads PassOrFailInlineCalCheck and sets the status to
 * success or failure. A rejected write shows a message box with the write-protection text and a
 * timestamp, and returns false.
 */
namespace ProLink.Density
{
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.UI;
    using ProLink.DeviceUI;
    using ProLink.MessageBox;
    using System.Threading;
    using System.Windows;

    public class InlineCalibrationCheckOperation : OperationBase
    {
        public InlineCalibrationCheckOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            // send the modified values
            if (_DeviceWidget.GetHotItems().Count > 0)
            {
                // DeathByStupidity is only consulted when hot items exist; a false result ends
                // Execute before anything is written to the device.
                if (!DeathByStupidity())
                {
                    return false;
                }
            }

            // This write is reached with or without hot items, and a non-good status stops the
            // operation before the check is started.
            if (!StatusCode.IsGood(_DeviceWidget.WriteHotItems()))
            {
                ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " +  System.DateTime.Now.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                return false;
            }

            // Start inline calibration check
            var operationSc = Device.Write("StartInlineCalCheck", 1);
           
            var result = true;

            var density = _DeviceWidget.GetControl("CalibrationStatus") as IProLinkStatusControl;

            // The loop runs at least once because result starts true. The status of the start
            // write is only examined inside the loop, after the first read of the flag.
            while (result)
            {
                result = Device.ReadValue<bool>("StartInlineCalCheck");
                //to handle simulation and offline devices, that are not really calibrating the density, allows the button state to proceed properly.
                if (Device.IsFeatureEnabled("IsSimulation") == true || Device.IsFeatureEnabled("IsOffline") == true)
                {
                    System.Threading.Thread.Sleep(1000);
                    Device.Write("StartInlineCalCheck", 0);
                }
                if (!StatusCode.IsGood(operationSc))
                {
                    ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + System.DateTime.Now.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                    return false;
                }
                if (density != null)
                {
                    density.SetStatus("CalibratonStarted");
                }
                else
                {
                    // Leaving here when the status control is missing guarantees that density is
                    // non-null after the loop, where SetStatus is called without a check.
                    return false;
                }
            }

            if (Device.ReadValue<bool>("PassOrFailInlineCalCheck"))
            {
                density.SetStatus("CalibrationSuccess");
            }
            else
            {
                density.SetStatus("CalibrationFailure");
            }

            return true;
        }


    }
    
}
