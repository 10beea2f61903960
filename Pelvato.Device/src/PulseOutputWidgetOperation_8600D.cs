/*
 * Applies the pulse output mode chosen by radio-button items on the widget. The first selected
 * item in a fixed order decides the mode. Off and Direct are written to the device at once as
 * fixed codes, and a rejection is shown through ShowStatusCode. The three scaled modes write
 * nothing here: they check HART write protection and open a per-mode wizard only if writing is
 * allowed. Any exception is logged and turned into a false result.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using System;
using System.Text;
using System.Windows;

namespace Pelvato.Device
{
    public class PulseOutputWidgetOperation_8600D : OperationBase
    {
        /// <summary>
        /// This static logger is shared by every instance and is used only in Execute's catch
        /// block.
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Constructor Pulse Output Widget Operation 8600D
        /// </summary>
        public PulseOutputWidgetOperation_8600D(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }
        /// <summary>
        /// Execute
        /// </summary>
        /// <returns>True</returns>
        /// <returns>False</returns>
        public override bool Execute()
        {
            // Stays true when no radio item is selected, so the operation succeeds without
            // writing.
            bool Status = true;
            try
            {
                string radioButton = string.Empty;
                StatusCode result;
                // Array order is the priority order. If two items read true, the break keeps the
                // earlier one, so Off wins over Direct.
                string[] PulseOutputMode = { "PulseOutputModeOFF", "PulseOutputModeDirect",
                    "PulseOutputModeScaledVolumetric", "PulseOutputModeScaledVelocity", "PulseOutputModeScaledMass" };
                foreach (string PulseoutPutMode in PulseOutputMode)
                {
                    DataItem pulseOutputMode = _DeviceWidget.GetItem(PulseoutPutMode);
                    // Convert.ToBoolean accepts a bool or the text "True"/"False". Other text
                    // throws a FormatException, which the catch below turns into a false result.
                    if (pulseOutputMode != null && pulseOutputMode.Value != null && Convert.ToBoolean(pulseOutputMode.Value))
                    {
                        radioButton = pulseOutputMode.Name;
                        break;
                    }
                }

                // Only the Off and Direct branches assign result; the scaled branches never read
                // it.
                result = null;
                // An empty radioButton matches no case, so nothing is written or launched.
                switch (radioButton)
                {
                    case "PulseOutputModeOFF":
                        // Code 0 for Off and code 1 for Direct are written directly, and
                        // ShowStatusCode decides the returned status.
                        result = Device.Write("PulseOutputMode", 0);
                        Status = ShowStatusCode(result);
                        break;
                    case "PulseOutputModeDirect":
                        result = Device.Write("PulseOutputMode", 1);
                        Status = ShowStatusCode(result);
                        break;
                    case "PulseOutputModeScaledVolumetric":
                        // A write-protected device shows its own dialog and returns false, so the
                        // wizard is not opened.
                        Status = ReadWriteProtectStatus();
                        if (!Status)
                            break;
                        LaunchWizard("PulseOutputModeScaledVolumetricWizard");
                        break;
                    case "PulseOutputModeScaledVelocity":
                        Status = ReadWriteProtectStatus();
                        if (!Status)
                            break;
                        LaunchWizard("PulseOutputModeScaledVelocityWizard");
                        break;
                    case "PulseOutputModeScaledMass":
                        Status = ReadWriteProtectStatus();
                        if (Status)
                            LaunchWizard("PulseOutputModeScaledMassWizard");
                        break;
                }
            }
            catch (Exception exception)
            {
                // An exception is logged and reported to the caller as a failure.
                log.Error(exception.Message);
                // Any exception from reading items, converting values or writing counts as
                // failure.
                Status = false;
            }
            return Status;
        }
        /// <summary>
        /// Read ProtectStatus of device
        /// </summary>
        private bool ReadWriteProtectStatus()
        {
            bool status = true;
            // Only a value of exactly 1 blocks; 0 or any other byte lets the scaled wizard open.
            if (Device.ReadValue<byte>("HART_EnableWriteProtection") == 1)
            {
                // Uses a single "\n"-separated message with the WriteProtect resource as the only
                // device line, unlike the CRLF format in ShowStatusCode.
                ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n" + _DeviceWidget.ResourceProvider.GetString("Device") + ": " + ResourceProvider.GetString("WriteProtect") + " \n " + DateTime.Now.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                status = false;
            }
            return status;
        }
        /// <summary>
        /// error display
        /// </summary>
        private bool ShowStatusCode(StatusCode Code)
        {
            // A good status returns true with no dialog.
            bool Status = true;
            if (!StatusCode.IsGood(Code))
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                stringBuilder.Append("\r\n");
                // Each CRLF-separated device message line is shown as a resource lookup. The first
                // line is prefixed with "Device: " and later lines are indented to match.
                if (!string.IsNullOrEmpty(Code.Message))
                {
                    string text = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                    bool flag = true;
                    string[] array = Code.Message.Split(new string[]
                    {
                        "\r\n"
                    }, StringSplitOptions.None);
                    foreach (string value in array)
                    {
                        stringBuilder.Append(text);
                        stringBuilder.Append(_DeviceWidget.ResourceProvider.GetString(value));
                        stringBuilder.Append("\r\n");
                        if (flag)
                        {
                            text = new string(' ', text.Length);
                            flag = false;
                        }
                    }
                }
                stringBuilder.Append(DateTime.Now.ToString());
                // The dialog shows the Hand icon, and the method then returns false.
                ProlinkMessageBox.Show(stringBuilder.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                Status = false;
                return Status;
            }
            return Status;
        }
        /// <summary>
        /// this function is used to launch respective widget
        /// </summary>
        private void LaunchWizard(string WizardName)
        {
            // The wizard name goes to the use case controller unchanged.
            Device.Context.UseCaseController.LaunchUseCase(WizardName);
        }
    }
}
