/*
 * Applies the pulse output mode picked on a widget's radio buttons. Execute scans six button items
 * in a fixed order, takes the first checked one and switches on its name. Off and Direct write 0
 * or 1 to PulseOutputMode and report the device's status through ShowStatusCode. Each scaled mode
 * first calls ReadWriteProtectStatus and launches its matching wizard only when the device is not
 * write protected. Rejections show a message box and make Execute return false, and exceptions are
 * logged and also return false.
 */
using System;
using System.Text;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace Pelvato.Device
{
    /// <summary>
    /// Applies the selected pulse output mode: Off and Direct are written straight to the device,
    /// while the scaled modes open their own wizards after a write-protection check.
    /// </summary>
    public class PulseOutputWidgetOperation : OperationBase
    {
        /// <summary>
        /// Used only by the catch block in Execute.
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public PulseOutputWidgetOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }             

        public override bool Execute()
        {
            // Status starts as true, so a run where no button is checked counts as success.
            bool Status = true;
            try
            {

                // An empty string matches no case in the switch below.
                string PulseOutputMode = string.Empty;
                // The first checked button wins. If none is checked, no case matches and the
                // method returns true without writing anything.
                foreach (var radBtn in new string[] { "PulseOutputModeOFF", "PulseOutputModeDirect", "PulseOutputModeScaledVolumetric", "PulseOutputModeScaledVelocity", "PulseOutputModeScaledMass", "PulseOutputModeCorrectedScaledVol" })
                {
                    var dataItem = this._DeviceWidget.GetItem(radBtn);
                    // A missing item or a null value is treated as unchecked instead of being
                    // passed to Convert.ToBoolean.
                    if (dataItem != null && dataItem.Value != null && System.Convert.ToBoolean(dataItem.Value))
                    {
                        // The switch matches on the item's Name, not on the lookup key, so both
                        // must be the same string for a case to run.
                        PulseOutputMode = dataItem.Name;
                        break;
                    }
                }
               StatusCode statusCode = null;
                Status = true;
                switch (PulseOutputMode)
                {
                    case "PulseOutputModeOFF":
                        // Off writes 0 and Direct writes 1. ShowStatusCode turns the write status
                        // into the return value and shows any rejection.
                        statusCode = base.Device.Write("PulseOutputMode", (int)0);
                        Status = ShowStatusCode(statusCode);
                        break;

                    case "PulseOutputModeDirect":
                        statusCode = base.Device.Write("PulseOutputMode", (int)1);
                        Status =  ShowStatusCode(statusCode);
                        break;

                    case "PulseOutputModeScaledVolumetric":
                        // Scaled modes are set up in a wizard, so write protection is checked
                        // first to avoid opening a wizard whose writes would be rejected.
                        Status = ReadWriteProtectStatus();
                        // On a protected device Status is already false and no wizard opens.
                        if (!Status)
                        {
                            break;
                        }
                        // Status stays true here, so Execute reports success as soon as the wizard
                        // is launched.
                        this.LaunchWizard("PulseOutputModeScaledVolumetricWizard");
                        break;

                    case "PulseOutputModeScaledVelocity":
                        Status = ReadWriteProtectStatus();
                        if (!Status)
                        {
                            break;
                        }
                       this.LaunchWizard("PulseOutputModeScaledVelocityWizard");
                        break;

                    case "PulseOutputModeScaledMass":
                        Status = ReadWriteProtectStatus();
                        if (!Status)
                        {
                            break;
                        }
                        this.LaunchWizard("PulseOutputModeScaledMassWizard");
                        break;
                    // Uses an if instead of an early break, but behaves the same as the three
                    // scaled cases above.
                    case "PulseOutputModeCorrectedScaledVol":

                            Status = ReadWriteProtectStatus();
                            if (Status)
                            {
                                this.LaunchWizard("PulseOutputModeCorrectedScaledVolWizard");
                            }
                            break;

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and the operation reports failure.
                log.Error(ex.Message);
                Status = false;
            }
            return Status;
        }

        /// <summary>
        /// Returns true without any UI unless the device reads back 1.
        /// </summary>
        private bool ReadWriteProtectStatus()
        {
            bool Status = true;
            // Only the value 1 counts as write protected.
            if (Device.ReadValue<byte>("HART_EnableWriteProtection") == 1)
            {
                // The message is the rejected-value text, then "Device: " with the write-protect
                // text, then the local time.
                ProlinkMessageBox.Show(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") +
                    "\n" +
                    this._DeviceWidget.ResourceProvider.GetString("Device") + ": " +
                    this.ResourceProvider.GetString("WriteProtect") + " " + "\n " + DateTime.Now.ToString(),
                    this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK,
                    System.Windows.MessageBoxImage.Hand);
                Status = false;
            }
            return Status;
        }

        /// <summary>
        /// A good code returns true and shows nothing. Any other code shows the device's reason and
        /// returns false.
        /// </summary>
        private bool ShowStatusCode(StatusCode Code)
        {
            bool Status = true;
            if ((!StatusCode.IsGood(Code)))
            {
                var message = new StringBuilder();
                message.Append(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                message.Append("\r\n");
                // An empty device message leaves only the header line and the timestamp.
                if (!string.IsNullOrEmpty(Code.Message))
                {
                    string prefix =
                        this._DeviceWidget.ResourceProvider.GetString("Device") + ": ";

                    bool first = true;
                    // Each line of the device message is turned into text through the resource
                    // provider; later lines are indented to line up under the first.
                    foreach (var line in Code.Message.Split(new string[] { "\r\n" },
StringSplitOptions.None))
                    {
                        message.Append(prefix);
                        // Each line of the device message is used as a resource key, so the box
                        // shows its translated text.
                        message.Append(_DeviceWidget.ResourceProvider.GetString(line));
                        message.Append("\r\n");
                        if (first)
                        {
                            // For example, if the prefix is "Device: " (8 characters), the second
                            // and later lines start with 8 spaces.
                            prefix = new string(' ', prefix.Length);
                            first = false;
                        }
                    }
                }
                // The timestamp is always the last line.
                message.Append(DateTime.Now.ToString());

                ProlinkMessageBox.Show(message.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                Status = false;
                return Status;
               
            }
            return Status;
        }

        private void LaunchWizard(string WizardName)
        {
            // Hands the wizard name to the use case controller, the same way
            // PulseOutputModeOperation does.
            base.Device.Context.UseCaseController.LaunchUseCase(WizardName);
        }
    }
}
