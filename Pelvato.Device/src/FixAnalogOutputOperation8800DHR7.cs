/*
 * Fixes the analog output at the value the user entered in the widget's "SetOutputTo" item.
 * Execute picks a path from the device features. In simulation or offline mode it range-checks the
 * value, lets FixAnalogOutput succeed without a device write, and mirrors the result into the
 * "AnalogOutput" and "PVFixed_byDeviceStatus_3" items and their status control. In HART mode it
 * writes the value to "PVFixedCurrent" through FixAnalogOutput. On success "SetOutputTo" is
 * cleared from the hot list, and a rejected write shows a message box built from the device's
 * status lines.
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
    /// Fix Analog Output 
    /// </summary>
    public class FixAnalogOutputOperation8800DHR7 : SequenceOperationBase, IOperation
    {
        /// <summary>
        /// FixAnalogOutputOperation8800DHR7 Constructor
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public FixAnalogOutputOperation8800DHR7(IDeviceWidget deviceDataConfiguration)  : base(deviceDataConfiguration) 
        {          
            this.DeviceDataConfiguration = deviceDataConfiguration;
        }

        #region IOperation Members

        /// <summary>
        /// Execute operation to fix analog output value
        /// </summary>
        /// <returns>fix analog output execution status</returns>
        public override bool Execute()
        {
            IProLinkStatusControl statusControl;          
            bool status = false;
            string strResult = string.Empty;
            string Reason = string.Empty;
            // Returns false at once if the widget has no "SetOutputTo" item. A null value skips
            // every write below and leaves status false.
            DataItem _AOFixingValue = this._DeviceWidget.GetItem("SetOutputTo");
            if (_AOFixingValue == null) { return false; }
            if (_AOFixingValue.Value != null)
            {

                #region AOfixingvalue range checking
                // Range checks run only in simulation or offline mode. The bounds are inclusive,
                // so 3.5 and 23.25 both pass. A value outside them fails unless it is exactly 0,
                // which this code accepts as the request to release the fixed output.
                if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
                {
                    //ranged checking
                    if (Convert.ToDouble(_AOFixingValue.Value) < 3.5 || Convert.ToDouble(_AOFixingValue.Value) > 23.25)
                    {
                        // Example: 0 reaches here, FixAnalogOutput returns true without a device
                        // write, and AnalogOutput is set to 4.0. The nonzero branch below is then
                        // skipped. A value such as 2.0 goes to the out-of-range message instead
                        // and returns false.
                        if (Convert.ToDouble(_AOFixingValue.Value) == 0)
                        {
                            status = FixAnalogOutput(_AOFixingValue.Value);
                            if (status)
                            {
                                if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
                                {
                                    Device.Write("AnalogOutput",4.0);
                                }
                              // Clearing both the hot flag and the widget's hot-item entry keeps
                              // the applied value from being treated as a pending edit.
                              _AOFixingValue.IsHot = false;
                              this._DeviceWidget.ClearHotItem("SetOutputTo");
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            DisplayOutofRangeValueMessage();
                            return false;
                        }
                    }
                    // An in-range value lands here. For example, 12 is passed to FixAnalogOutput,
                    // and on success the simulated AnalogOutput is set to that same 12.
                    if (Convert.ToDouble(_AOFixingValue.Value) != 0)
                    {
                        status = FixAnalogOutput(_AOFixingValue.Value);
                        if (status)
                        {
                            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
                            {
                                Device.Write("AnalogOutput", _AOFixingValue.Value);
                            }
                            _AOFixingValue.IsHot = false;
                            this._DeviceWidget.ClearHotItem("SetOutputTo");
                        }
                        else
                        {
                            return false;
                        }
                    }

                }
                #endregion

                #region HART
                // The HART path runs only when online and does no range check of its own, so the
                // device's status code decides acceptance. If neither HART nor simulation/offline
                // is enabled, status stays false and Execute returns false.
                if (Device.IsFeatureEnabled("IsHart") && !Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
                {
                    status = FixAnalogOutput(_AOFixingValue.Value);
                    if (status)
                    {
                        _AOFixingValue.IsHot = false;
                        this._DeviceWidget.ClearHotItem("SetOutputTo");
                    }
                    else
                    {
                        return false;
                    }
                }
                #endregion 
            }
            #region SimulationCode
            // Mirrors the outcome in simulation or offline mode. The flag becomes true only when
            // the fix succeeded with a nonzero value; a failure or a 0 writes false. This also
            // runs when the value was null, in which case status is false.
            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                statusControl = this._DeviceWidget.GetControl("PVFixed_byDeviceStatus_3") as IProLinkStatusControl;
                if (statusControl != null)
                {
                    if (System.Convert.ToBoolean(status))
                    {
                        if (Convert.ToDouble(_AOFixingValue.Value) == 0)
                        {
                            Device.Write("PVFixed_byDeviceStatus_3", false);
                            statusControl.SetStatus("False");
                        }
                        else
                        {
                            Device.Write("PVFixed_byDeviceStatus_3", true);
                            statusControl.SetStatus("True");
                        }
                    }
                    else
                    {
                        Device.Write("PVFixed_byDeviceStatus_3", false);
                        statusControl.SetStatus("False");
                    }
                }
            }
            #endregion
            return status;
        }

        /// <summary>
        /// Alert message displaying for out of range
        /// </summary>
        public void DisplayOutofRangeValueMessage()
        {
            // The out-of-range alert appends the current local time after the localized text.
            ProlinkMessageBox.Show(this._DeviceWidget.Context.ResourceProvider.GetString("outofrange") + " \n " + DateTime.Now.ToString(),
                                    this._DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.None, System.Windows.MessageBoxImage.Hand);
            IProLinkStatusControl statusControl = this._DeviceWidget.GetControl("") as IProLinkStatusControl;
            if (statusControl != null)
            {
                statusControl.SetStatus("");
            }
        }

        /// <summary>
        /// UnFix Analog Output
        /// </summary>
        /// <returns>status</returns>
        public bool UnFixAnalogOutput()
        {
            // Writes 0 to PVFixedCurrent through the single-item Write overload. It reports only
            // whether the status code is good and shows no message.
            if (!StatusCode.IsGood(this.Device.Write("PVFixedCurrent", 0)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fix analog output value
        /// </summary>
        /// <param name="fixingValue"></param>
        /// <returns>Execution status</returns>
        public bool FixAnalogOutput(object fixingValue)
        {
            StatusCode code = StatusCode.Good;
            bool bolReturnStatus = false;

            // Simulation and offline succeed without touching the device, because the callers
            // write the simulated items themselves.
            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                bolReturnStatus = true;
            }
            else
            {
                ItemValueCollection itemValues = new ItemValueCollection();
                ItemResultCollection results = null;
                DiagnosticInfoCollection diagnosticInfos = null;
                itemValues.Add((new ItemValue { Name = "PVFixedCurrent", Value = fixingValue }));
                // Sends a one-item batch. Only the overall status code is checked; results and
                // diagnostics are not read.
                code = Device.Write(new OperationContext(), itemValues, out results, out diagnosticInfos);
                if (!StatusCode.IsGood(code))
                {
                    System.Text.StringBuilder message = new System.Text.StringBuilder();
                    message.Append(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    message.Append("\r\n");
                    if (!string.IsNullOrEmpty(code.Message))
                    {
                        string preMessage = this._DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        bool first = true;
                        // Each line of the device message is used as a resource key. The first
                        // line is prefixed with the localized Device label plus ": ", and later
                        // lines with the same number of spaces so they align. For "A\r\nB" the box
                        // shows the label and A's text, then B's text indented beneath it, and
                        // then a timestamp.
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
