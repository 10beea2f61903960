/*
 * Trims the analog output at 4 or 20 mA, with the widget name choosing the level. On a live
 * connection it fixes the output current, writes 0 to eeprom_select if that fails, and reports
 * whichever status failed; otherwise it writes the entered value to the matching measured-level
 * item and clears the hot item. In simulation or offline mode, TrimMa instead accepts an entered
 * value within 0.5 of the current AnalogOutput and writes it back. DisplayErrorMessage builds the
 * rejection dialog that all live-path failures share, and any exception is logged and turns into
 * false.
 */
namespace Pelvato.Device
{
    using NLog;
    using System.Windows;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.DeviceUI;
    using ProLink.MessageBox;
    using System;
    using System.Text;

    /// <summary>
    /// The operation which trims the Analog Output.
    /// </summary>
    public class StartAnalogOutputTrim8712H : OperationBase, IOperation, IDisposable
    {
        /// <summary>
        /// The catch block in Execute is the only user of this shared class logger.
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="StartAnalogOutputTrim8712H"/> class.
        /// </summary>
        /// <param name="deviceDataConfiguration">
        /// The device data Configuration.
        /// </param>
        public StartAnalogOutputTrim8712H(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// The execute method triggered by the Operation manager that executes
        /// the various steps for the current operation after pass code
        /// verification.
        /// </summary>
        /// <returns>
        /// Whether the operation was executed successfully <c>true</c> or not
        /// <c>false</c>.
        /// </returns>
        public override bool Execute()
        {
            try
            {
                // The 4 mA item is looked up first, even on the 20 mA path, so a missing 4 mA
                // widget throws, is logged and the method returns false.
                DataItem setOutputTo = this.Device.Context.GetWidget("4mATrim1OutputWidget").GetItem("SetOutputTo");
                // A widget name that matches neither case skips both branches, so Execute returns
                // true with nothing written.
                switch (this._DeviceWidget.Name)
                {
                    case "4mATrim1OutputWidget":
                        {
                            // Simulation and offline skip the device writes, and Execute returns
                            // TrimMa's result directly.
                            if (this.Device.IsFeatureEnabled("IsSimulation") || this.Device.IsFeatureEnabled("IsOffline"))
                            {
                                return this.TrimMa(setOutputTo);
                            }
                            else
                            {
                                // The output is fixed at 4 before the measured level is written; a
                                // bad status leads to the eeprom_select write below.
                                StatusCode stat = this.Device.Write("PVFixedCurrent", (float)4);
                                if (!StatusCode.IsGood(stat))      //Checks whether Status Code is good or not.
                                {
                                    // If this fallback write also fails, its status is shown
                                    // instead of the fixed-current failure; otherwise the original
                                    // failure is shown. Both paths return false.
                                    var statusCode = this.Device.Write("eeprom_select", 0);      //If the PVFixedCurrent failed, write 0 to eeprom_select
                                    if (!StatusCode.IsGood(statusCode))
                                    {
                                        this.DisplayErrorMessage(statusCode);
                                        return false;
                                    }
                                    else
                                    {
                                        this.DisplayErrorMessage(stat);
                                        return false;
                                    }
                                }
                                else
                                {
                                    // The entered value goes to the device as it is, without
                                    // conversion.
                                    StatusCode writeStatus = this.Device.Write("MEAS_PV_CURR_LEVEL", setOutputTo.Value);

                                    // Only an error status stops here, which differs from the
                                    // !IsGood test used for the fixed-current write.
                                    if (StatusCode.IsError(writeStatus))
                                    {
                                        bool isSucess = false;

                                        this.DisplayErrorMessage(writeStatus);

                                        return isSucess;
                                    }

                                    // The hot item is cleared only after the level write passes
                                    // the error check.
                                    this._DeviceWidget.ClearHotItem(setOutputTo.Name);
                                }
                                break;
                            }
                        }

                    case "20mATrim1OutputWidget":
                        {
                            // The 20 mA item comes from its own widget. If that widget is missing,
                            // the exception is caught and the method returns false.
                            var setOutputTo20 = this.Device.Context.GetWidget("20mATrim1OutputWidget").GetItem("SetOutputTo20");
                            if (this.Device.IsFeatureEnabled("IsSimulation") || this.Device.IsFeatureEnabled("IsOffline"))
                            {
                                return this.TrimMa(setOutputTo20);
                            }
                            else
                            {
                                // This repeats the 4 mA steps at 20, writing to the 20 mA
                                // measured-level item.
                                StatusCode status = this.Device.Write("PVFixedCurrent", (float)20);
                                if (!StatusCode.IsGood(status))      //Checks whether Status Code is good or not.
                                {
                                    var statusCode = this.Device.Write("eeprom_select", 0);      //If the PVFixedCurrent failed, write 0 to eeprom_select

                                    if (!StatusCode.IsGood(statusCode))
                                    {
                                        this.DisplayErrorMessage(statusCode);
                                        return false;
                                    }
                                    else
                                    {
                                        this.DisplayErrorMessage(status);
                                        return false;
                                    }
                                }
                                else
                                {
                                    var writeStatus = this.Device.Write("MEAS_PV_CURR_LEVEL_20mA", setOutputTo20.Value);

                                    if (StatusCode.IsError(writeStatus))
                                    {
                                        bool isSucess = false;

                                        this.DisplayErrorMessage(writeStatus);

                                        return isSucess;
                                    }

                                    this._DeviceWidget.ClearHotItem(setOutputTo20.Name);
                                }

                                break;
                            }
                        }
                }
            }
            catch (Exception ex)
            {
                // Every exception thrown in the try block, including a missing widget, ends up
                // here as false.
                log.Error("Exception Captured while Trimming Analog Output", ex);
                return false;
            }

            // Reached after a completed trim or an unmatched widget name.
            return true;
        }

        /// <summary>
        /// Sets the trimming output value.
        /// </summary>
        /// <param name="setOutputTo">Gets the param as data item value.</param>
        /// <returns>Returns the status code.</returns>
        public bool TrimMa(DataItem setOutputTo)
        {
            // A null item or a null value falls through to false.
            if (setOutputTo != null)
            {
                if (setOutputTo.Value != null)
                {
                    if (this.Device.IsFeatureEnabled("IsSimulation") || this.Device.IsFeatureEnabled("IsOffline"))
                    {
                        // With no AnalogOutput value to compare against, TrimMa returns true
                        // without writing.
                        var analog = this._DeviceWidget.GetValue("AnalogOutput");
                        if (analog != null)
                        {
                            // The window is inclusive at ±0.5. For example, with analog 4.0, an
                            // entry of 4.3 passes (3.5 ≤ 4.3 ≤ 4.5) and 4.29 is written, while 4.6
                            // goes to the rejection dialog.
                            if (((Convert.ToDouble(analog) - 0.5) <= Convert.ToDouble(setOutputTo.Value)) && (Convert.ToDouble(setOutputTo.Value) <= (Convert.ToDouble(analog) + 0.5)))
                            {
                                // The value written is 0.01 below the entered value.
                                this.Device.Write("AnalogOutput", Convert.ToDouble(setOutputTo.Value) - 0.01);
                                this._DeviceWidget.ClearHotItem(setOutputTo.Name);

                                return true;
                            }
                            else
                            {
                                // The format arguments are the current time, the "AnalogampTrim"
                                // text and an empty string, placed wherever the resource text has
                                // placeholders; the caption is empty.
                                ProlinkMessageBox.Show(
                                string.Format(
                                    this.ResourceProvider.GetString("ProlinkTransmitterrejectedValue")
                                            + "\n\n" + this.ResourceProvider
                                                            .GetString(this.Device.WriteProtectionErrorMessage
                                                            .GetWriteProtectionErrorMessage()),
                                                            System.DateTime.Now,
                                                            this.ResourceProvider.GetString("AnalogampTrim"),
                                                            string.Empty),
                                                            string.Empty,
                                                            MessageBoxButtons.OK,
                                                            MessageBoxImage.Hand);
                                return false;
                            }
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
            }

            // This is also reached on a live connection, because only the simulation or offline
            // branch returns anything else.
            return false;
        }

        /// <summary>
        /// Builds the header line, then one line for each reason in the status message, and finally
        /// a timestamp, and shows them in a Hand-icon dialog. Callers in Execute ignore the
        /// returned status and return false themselves.
        /// </summary>
        private StatusCode DisplayErrorMessage(StatusCode _statusCode)
        {
            var builder = new StringBuilder();
            builder.Append(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
            builder.Append("\r\n");
            // A null or empty message leaves only the header and the timestamp.
            if (!string.IsNullOrEmpty(_statusCode.Message))
            {
                string deviceLabel = this._DeviceWidget.ResourceProvider.GetString("Device") + ": ";

                bool first = true;
                foreach (var reason in _statusCode.Message.Split(
                    new string[] { "\r\n" },
                    StringSplitOptions.None))
                {
                    builder.Append(deviceLabel);
                    builder.Append(this._DeviceWidget.ResourceProvider.GetString(reason));
                    builder.Append("\r\n");

                    if (first)
                    {
                        // "Device: " is 8 characters long, so the lines after the first are
                        // indented by 8 spaces, which keeps the reasons aligned.
                        deviceLabel = new string(' ', deviceLabel.Length);
                        first = false;
                    }
                }
            }

            builder.Append(System.DateTime.Now.ToString());
            ProlinkMessageBox.Show(
                builder.ToString(),
                this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                MessageBoxButtons.OK,
                MessageBoxImage.Hand);
            // The status is returned unchanged.
            return _statusCode;
        }
    }
}
