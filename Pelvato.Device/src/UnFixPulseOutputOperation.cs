/*
 * Releases a fixed pulse output. In simulation or offline mode it zeroes the local
 * pulse_output_value and, for the Magmaster4000, 4000Ex and 4000Exd types, sets POFIXED_FREQ
 * false. Online, it writes 0 to POFIXED_FREQ on the transmitter and shows a localized error box
 * when the status is not good.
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
    /// <summary>
    /// Responsible for handling  "UNFIX POV ON" operation for 8712 Y mount
    /// </summary>
    class UnFixPulseOutputOperation : OperationBase, IOperation
    {
        public UnFixPulseOutputOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration) { }

        #region IOperation Members

        public override bool Execute()
        {
            // Stays null in simulation or offline mode, where no status is checked.
            StatusCode status = null;
            bool isExecutedSuccessfully = false;
            if (this.Device.IsFeatureEnabled("IsSimulation") || this.Device.IsFeatureEnabled("IsOffline"))
            {
                // The results of these local writes are not checked.
                Device.Write("pulse_output_value", 0);
                

                //Un fix PO value using 0
                if (this.Device.Identity.DeviceTypeCode == DeviceTypeCode.Magmaster4000 || this.Device.Identity.DeviceTypeCode == DeviceTypeCode.Magmaster4000Ex || this.Device.Identity.DeviceTypeCode == DeviceTypeCode.Magmaster4000Exd)
                {
                    Device.Write("POFIXED_FREQ", false);
                }

            }
            else
            {
                status = Device.Write("POFIXED_FREQ", 0);

                // IsGood is tested here, so the box appears for any status IsGood rejects.
                if (!StatusCode.IsGood(status))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(base._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    sb.Append(Environment.NewLine);

                    if (!String.IsNullOrEmpty(status.Message))
                    {
                        String prefix = base._DeviceWidget.ResourceProvider.GetString("Device") + ": ";

                        bool firstPass = true;
                        // Each line of the device message is looked up as a resource key. Lines
                        // after the first are indented to line up under the first line's Device
                        // label.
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


        #endregion
    }
}
