/*
 * Drives the analog output to its alarm level so the alarm response can be observed. The
 * "AlarmDirection" value picks high or low. In simulation or offline a fixed current is written
 * locally. Online, the configured alarm level is read, shown in "SetOutputTo" and written to
 * "PVFixedCurrent"; a rejection is shown in an error box and false is returned.
 */
namespace Pelvato.Device
{
    using System;
    using System.Text;
    using System.Windows;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.DeviceUI;
    using ProLink.MessageBox;
   
    /// <summary>
    /// This Class Brings the Simulate Alarm Method,which will simulate the 8712E.
    /// </summary>
    public class SimulateAlarm8712E : OperationBase, IOperation
    {
        /// <summary>
        /// Initializes a new instance of "SimulateAlarm8712E" class
        /// </summary>
        /// <param name="DeviceDataConfiguration">Device Data Configuration</param>
        public SimulateAlarm8712E(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }
       
        /// <summary>
        /// Executes the operation within.
        /// </summary>
        /// <returns>true if operation succeeded. Otherwise false</returns>
        public override bool Execute()
        {
            bool status = true;
            // 0 selects the high alarm and 1 the low alarm; any other value skips both branches
            // and leaves alarmvalue at 0, which the online write below then sends.
            int alarm = this.Device.ReadValue<int>("AlarmDirection");
            float alarmvalue = 0;

            if (alarm == 0)
            {
                if (this.Device.IsFeatureEnabled("IsSimulation") || this.Device.IsFeatureEnabled("IsOffline"))
                {
                    // Without a device, the fixed values 22.6 (high) and 3.75 (low) are written to
                    // AnalogOutput and shown.
                    this.Device.Write("AnalogOutput", 22.6);
                    this._DeviceWidget.SetValue("SetOutputTo", 22.6);
                }
                else
                {
                    // Online the level comes from the transmitter's own configuration, so the
                    // displayed and written values match its setting.
                    float value = this.Device.ReadValue<float>("high_alarm_level");
                    this._DeviceWidget.SetValue("SetOutputTo", value);
                    alarmvalue = value;
                }
            }
            else if (alarm == 1)
            {
                if (this.Device.IsFeatureEnabled("IsSimulation") || this.Device.IsFeatureEnabled("IsOffline"))
                {
                    this.Device.Write("AnalogOutput", 3.75);
                    this._DeviceWidget.SetValue("SetOutputTo", 3.75);
                }
                else
                {
                    float value = this.Device.ReadValue<float>("low_alarm_level");
                    this._DeviceWidget.SetValue("SetOutputTo", value);
                    alarmvalue = value;
                }
            }

            // Only the online path writes to the transmitter; simulation and offline have already
            // written AnalogOutput above.
            if (!this.Device.IsFeatureEnabled("IsSimulation") && !this.Device.IsFeatureEnabled("IsOffline"))
            {
                StatusCode Code1 = this.Device.Write("PVFixedCurrent", alarmvalue);
                if (!StatusCode.IsGood(Code1))
                {
                    StringBuilder error = new StringBuilder();
                    error.Append(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    error.Append("\r\n");
                    if (!string.IsNullOrEmpty(Code1.Message))
                    {
                        string indent = this._DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        bool first = true;
                        // Each line of the status message is a resource key; the first gets the
                        // "Device: " label and the rest are indented to the same width.
                        foreach (string line in Code1.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                        {
                            error.Append(indent);
                            error.Append(this._DeviceWidget.ResourceProvider.GetString(line));
                            error.Append("\r\n");

                            if (first)
                            {
                                indent = new string(' ', indent.Length);
                                first = false;
                            }
                        }
                    }

                    error.Append(System.DateTime.Now.ToString());

                    ProlinkMessageBox.Show(error.ToString(), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                    status = false;
                }
            }

            // True unless the online write was rejected.
            return status;
        }
    }
}
