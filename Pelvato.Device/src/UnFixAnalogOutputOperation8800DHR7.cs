/*
 * Releases a fixed analog output by passing 0 to FixAnalogOutput. In simulation or offline mode it
 * writes 4.0 to "AnalogOutput", clears "PVFixed_byDeviceStatus_3" and sets its status control to
 * "False", without contacting the device. Otherwise it writes the value to "PVFixedCurrent" and
 * shows the device's status lines if the write is rejected.
 */
using System;
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace Pelvato.Device
{ 
    /// <summary>
    /// UnFix Analog Output 
    /// </summary>
    public class UnFixAnalogOutputOperation8800DHR7 : OperationBase, IOperation       
    {
        /// <summary>
        /// UnFixAnalogOutputOperation8800DHR7 Constructor
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public UnFixAnalogOutputOperation8800DHR7(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration) { }

        #region IOperation Members

        /// <summary>
        /// Execute operation to unfix analog output
        /// </summary>
        /// <returns>UnFix analog output status</returns>
        public override bool Execute()
        {
            // Sends 0 as the fixed current, the value this code uses to release the fix.
            return this.FixAnalogOutput(0);
        }

        /// <summary>
        /// Unfix analog output value
        /// </summary>
        /// <param name="fixingValue">0</param>
        /// <returns>Execution status</returns>
        public bool FixAnalogOutput(object fixingValue)
        {
            bool bolReturnStatus = false;
            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                // This branch needs a "PVFixed_byDeviceStatus_3" control on the widget, because
                // SetStatus is called directly on the result of the cast.
                IProLinkStatusControl statusControl = this._DeviceWidget.GetControl("PVFixed_byDeviceStatus_3") as IProLinkStatusControl;
                // This branch does not assign bolReturnStatus, so the method returns false here
                // after these writes.
                Device.Write("AnalogOutput", 4.0);
                Device.Write("PVFixed_byDeviceStatus_3", false);
                statusControl.SetStatus("False");
            }
            else
            {
                ItemValueCollection itemValues = new ItemValueCollection();
                ItemResultCollection results = null;
                DiagnosticInfoCollection diagnosticInfos = null;
                itemValues.Add((new ItemValue { Name = "PVFixedCurrent", Value = fixingValue }));
                // Sends a one-item batch, and only the overall status code decides the result.
                StatusCode code = Device.Write(new OperationContext(), itemValues, out results, out diagnosticInfos);
                if (!StatusCode.IsGood(code))
                {
                    System.Text.StringBuilder message = new System.Text.StringBuilder();
                    message.Append(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    message.Append("\r\n");
                    if (!string.IsNullOrEmpty(code.Message))
                    {
                        string preMessage = this._DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        bool first = true;
                        // Each message line is looked up as a resource key. The first line follows
                        // the localized Device label, and later lines are indented by the label's
                        // length so they align.
                        foreach (string m in code.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                        {
                            message.Append(preMessage);
                            message.Append(this._DeviceWidget.ResourceProvider.GetString(m));
                            message.Append("\r\n");
                            if (first)
                            {
                                preMessage = new string(' ', preMessage.Length);
                                first = false;
                            }
                        }
                    }
                    message.Append(DateTime.Now.ToString());

                    ProlinkMessageBox.Show(message.ToString(),
                                this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                 MessageBoxButtons.None,
                                System.Windows.MessageBoxImage.Hand);
                    bolReturnStatus = false;
                }
                else
                {
                    bolReturnStatus = true;
                }
            }
            return bolReturnStatus;
        }
        #endregion
    }
}
