/*
 * Fixes or releases the transmitter's pulse output at the frequency typed into the widget's
 * "pulse_output_test1" item. Execute takes one of two paths. In simulation or offline mode it
 * checks the range, writes the value and the PULSE_OUT_FIXED flag to local device items, and
 * updates the "PULSE_OUT_FIXED" status control. Online it hands the value to FixAnalogOutput,
 * which writes "pulse_output_test" to the device and shows any rejection in a message box.
 * DisplayErrorMessage reports an out-of-range value on the simulated path.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace Pelvato.Device
{
    /// <summary>
    /// This class brings Fix Pulse Output 8712E Operation
    /// </summary>
    public class FixPulseOutputOperation8712E : OperationBase, IOperation
    {
        /// <summary>
        /// Instance of ExicutableValue
        /// </summary>
        private bool exicutable = false;

        /// <summary>
        /// Initializes a new instance of "FixPulseOutputOperation8712E" class
        /// </summary>
        /// <param name="DeviceDataConfiguration">Device data configuration</param>
        public FixPulseOutputOperation8712E(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        /// <summary>
        /// Executes the operation within.
        /// </summary>
        /// <returns>true if operation succeeded. Otherwise false</returns>
        public override bool Execute()
        {
            // Both paths start from the value the user typed into this widget item; nothing is
            // written until Execute decides which path applies.
            DataItem diPulseValue = this._DeviceWidget.GetItem("pulse_output_test1");

            // Simulation and offline share one path that does not talk to the transmitter: it only
            // updates local device items and the status control.
            if (this.Device.IsFeatureEnabled("IsSimulation") || this.Device.IsFeatureEnabled("IsOffline"))
            {
                // The bounds are inclusive: 0 and 11000 are accepted, while -1 or 11000.5 show the
                // out-of-range box and return false without writing anything.
                if (Convert.ToDouble(diPulseValue.Value) < 0 || Convert.ToDouble(diPulseValue.Value) > 11000)
                {
                    this.DisplayErrorMessage();
                    return false;
                }

                // The control may be absent from the layout, so it is null-checked before its
                // status is set.
                IProLinkControl control = this._DeviceWidget.GetControl("PULSE_OUT_FIXED");
                // Zero means release: the value is stored, PULSE_OUT_FIXED is set to 0 and the
                // indicator shows "false". Any other in-range value is stored with PULSE_OUT_FIXED
                // 1 and the indicator shows "True".
                if (Convert.ToDouble(diPulseValue.Value) == 0)
                {
                    this.Device.Write("pulse_output_value", diPulseValue.Value);
                    // Clearing the hot item after the write keeps the widget from treating the
                    // entered value as still pending.
                    this._DeviceWidget.ClearHotItem("pulse_output_test1");
                    this.Device.Write("PULSE_OUT_FIXED", 0);
                    if (control != null)
                    {
                        (control as IProLinkStatusControl).SetStatus("false");
                    }
                }
                else
                {
                    this.Device.Write("pulse_output_value", diPulseValue.Value);
                    this._DeviceWidget.ClearHotItem("pulse_output_test1");
                    this.Device.Write("PULSE_OUT_FIXED", 1);
                    if (control != null)
                    {
                        (control as IProLinkStatusControl).SetStatus("True");
                    }
                }

                return true;
            }
            else
            {
                // Online the test is a string comparison, so only the exact text "0" takes this
                // branch; "0.0" goes to the non-zero branch, which also writes it.
                if (Convert.ToString(diPulseValue.Value) == "0")
                {
                    // On success the item is marked not hot and true is returned. On rejection the
                    // item is also cleared and false is returned, so a rejected zero is not left
                    // pending.
                    this.exicutable = FixAnalogOutput(diPulseValue.Value);
                    if (this.exicutable)
                    {
                        if (this.Device.IsFeatureEnabled("IsSimulation") || this.Device.IsFeatureEnabled("IsOffline"))
                        {
                            this.Device.Write("pulse_output_value", diPulseValue.Value);
                            diPulseValue.IsHot = false;
                            return true;
                        }

                        diPulseValue.IsHot = false;
                        return true;
                    }
                    else
                    {
                        diPulseValue.IsHot = false;
                        this._DeviceWidget.ClearHotItem("pulse_output_test1");
                        return false;
                    }
                }
                else
                {
                    // The non-zero online path returns whatever FixAnalogOutput reported; the hot
                    // flag is cleared only on success, so a rejected value stays pending.
                    this.exicutable = FixAnalogOutput(diPulseValue.Value);
                    if (this.exicutable)
                    {
                        if (this.Device.IsFeatureEnabled("IsSimulation") || this.Device.IsFeatureEnabled("IsOffline"))
                        {
                            this.Device.Write("pulse_output_value", diPulseValue.Value);
                            this.Device.Write("PULSE_OUT_FIXED", 1);
                            IProLinkControl control = this._DeviceWidget.GetControl("PULSE_OUT_FIXED");
                            if (control != null)
                            {
                                (control as IProLinkStatusControl).SetStatus("True");
                            }
                        }

                        diPulseValue.IsHot = false;
                    }

                    return this.exicutable;
                }
            }
        }

        #region // Fix AnalogOutput Method for both simualtion and online

        /// <summary>
        /// This method will fix the Analog Output Value
        /// </summary>
        /// <param name="p">the Defined is a Varible</param>
        /// <returns>True, if the Analog Output is Fixed</returns>
        private bool FixAnalogOutput(object p)
        {
            // Result stays false unless the device write returns a non-error code.
            bool Result = false;
            short v = 0;
            StatusCode Code1 = StatusCode.Good;

            // The object p is written as given, not the parsed short v; the parse below only
            // checks that the value fits.
            ItemValue itemvalue = new ItemValue
            {
                Name = "pulse_output_test",
                Value = p
            };

            ItemResultCollection results = null;
            DiagnosticInfoCollection debugs = null;
            ItemValueCollection values = new ItemValueCollection();

            // Parsing uses the user's current culture, so the decimal and group separators follow
            // the system settings.
            System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.CurrentCulture;

            // NumberStyles.Float allows a sign, an exponent and a decimal point, but parsing into
            // a short still fails for a non-zero fraction or a value outside -32768..32767. For
            // example, "12.0" passes, while "12.5" and "40000" take the LargeParameter branch.
            if (short.TryParse(p.ToString(), NumberStyles.Float, invariantCulture, out v))
            {
                values.Add(itemvalue);
                Code1 = this.Device.Write(new OperationContext(), values, out results, out debugs);
            }
            else
            {
                // A value that does not fit a short is not written; the result is a forced error
                // with message "LargeParameter".
                // Only the error bit matters to IsError below.
                Code1 = (StatusCode)0x80B10000u;
                Code1.Message = "LargeParameter";
            }

            // Example of the text built here: a Message of "A\r\nB" gives the rejection header,
            // then "Device: " with the resource for A, then the resource for B indented by spaces
            // of the same width, then the current time.
            if (StatusCode.IsError(Code1))
            {
                StringBuilder error = new StringBuilder();
                error.Append(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                error.Append("\r\n");
                if (!string.IsNullOrEmpty(Code1.Message))
                {
                    string indent = this._DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                    bool first = true;
                    foreach (string line in Code1.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                    {
                        error.Append(indent);
                        // Each line of the message is used as a resource key, so device codes are
                        // shown as translated text.
                        error.Append(this._DeviceWidget.ResourceProvider.GetString(line));
                        error.Append("\r\n");

                        if (first)
                        {
                            indent = new string(' ', indent.Length);
                            first = false;
                        }
                    }
                }

                // Appending the local time gives each error box a timestamp.
                error.Append(System.DateTime.Now.ToString());

                ProlinkMessageBox.Show(error.ToString(), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                Result = false;
            }
            else
            {
                Result = true;
            }

            return Result;
        }
        #endregion

        /// <summary>
        /// This Class Displays the error message.
        /// </summary>
        public void DisplayErrorMessage()
        {
            // Uses the widget context's resource provider: the "outofrange" text followed by the
            // current time.
            ProlinkMessageBox.Show(this._DeviceWidget.Context.ResourceProvider.GetString("outofrange") + " \n " + System.DateTime.Now.ToString(), this._DeviceWidget.Context.ResourceProvider.GetString("ProlinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
        }
    }
}
