/*
 * Releases the fixed pulse output through the pulse_output_test parameter. Simulated or offline
 * sessions only zero pulse_output_value and set PULSE_OUT_FIXED false locally. Online, it writes 0
 * to pulse_output_test, and on a status that is not good it builds a localized error box, using a
 * write-protect message on Modbus when HART_EnableWriteProtection is on.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using System;
using System.Text;
using System.Windows;

namespace Pelvato.Device
{
    // Responsible for handling "UNFIX PULSE OUTPUT" operation for 8732E
    class UnFixPulseOutputOperation8732E : OperationBase, IOperation
    {
        public UnFixPulseOutputOperation8732E(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration) { }


        public override bool Execute()
        {
            StatusCode status = null;
            bool isExecutedSuccessfully = false;
            // No transmitter is contacted here, and the results of the local writes are not
            // checked.
            if (this.Device.IsFeatureEnabled("IsSimulation") || this.Device.IsFeatureEnabled("IsOffline"))
            {
                Device.Write("pulse_output_value", 0);
                Device.Write("PULSE_OUT_FIXED", false);
            }
            else
            {
                // This is the same parameter FixPulseOutputOperation8732E writes to fix the
                // output; 0 is the value that releases it.
                status = Device.Write("pulse_output_test", 0);

                if (!StatusCode.IsGood(status))
                {
                    if (Device.IsFeatureEnabled("IsModbus"))
                    {
                        // The write-protect flag is read only after a failure and only on Modbus.
                        // When it is true, the device text is replaced by the WriteProtect
                        // resource key.
                        bool writeProtect = Device.Context.Device.ReadValue<bool>("HART_EnableWriteProtection");
                        if (writeProtect)
                        {
                            status.Message = "WriteProtect";
                        }
                    }
                    StringBuilder sb = new StringBuilder();
                    sb.Append(base._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    sb.Append(Environment.NewLine);

                    if (!String.IsNullOrEmpty(status.Message))
                    {
                        String prefix = base._DeviceWidget.ResourceProvider.GetString("Device") + ": ";

                        bool firstPass = true;
                        // Lines are split on Environment.NewLine and localized one by one. Lines
                        // after the first are indented to match the Device label's width.
                        foreach (String s in status.Message.Split(new String[] { Environment.NewLine }, StringSplitOptions.None))
                        {
                            sb.Append(prefix);
                            sb.Append(base._DeviceWidget.ResourceProvider.GetString(s));
                            sb.Append(Environment.NewLine);

                            if (firstPass)
                            {
                                prefix = new String(' ', prefix.Length);
                                firstPass = false;
                            }
                        }
                    }

                    sb.Append(DateTime.Now.ToString());

                    ProlinkMessageBox.Show(sb.ToString(),
                        base._DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                        MessageBoxButtons.OK, MessageBoxImage.Error);
                }

                

                
            }
            return isExecutedSuccessfully;
        }
    }
}
