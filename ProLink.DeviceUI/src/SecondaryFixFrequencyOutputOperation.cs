/*
 * Validates a frequency typed into the secondary frequency-output field, then fixes or unfixes
 * that output on the connected device, depending on which operation definition invoked Execute.
 * Execute first trims and pattern-checks the widget text. It then builds a
 * SecondaryFixFrequencyOutput for the device and calls FixFreq or UnFixFreq on it. When the device
 * has the simulation feature, the code also writes the present output frequency and a status bit
 * itself, and updates the matching status control from the response text. Failures are shown in
 * message boxes, with DisplayOutofRangeValueMessage composing the localized rejection text;
 * exceptions inside the device steps are logged and reported as false.
 */
namespace ProLink.DeviceUI
{
    using System;
    using System.Globalization;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows;
    using NLog;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.Configuration;
    using ProLink.Core.UI;
    using ProLink.MessageBox;

    #region SecondaryFixFrequencyOutputOperation

    /// <summary>
    /// Instances of this class are used to fix or unfix the secondary frequency output.
    /// </summary>
    internal class SecondaryFixFrequencyOutputOperation : OperationBase, IOperation
    {
        /// <summary>
        /// Recreated on every Execute call for the current Device, so nothing carries over between
        /// runs.
        /// </summary>
        private SecondaryFixFrequencyOutput _fixFrequencyOutput;

        /// <summary>
        /// The logger.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Initializes a new instance of the <see cref="SecondaryFixFrequencyOutputOperation"/> class.
        /// </summary>
        /// <param name="deviceDataConfiguration">The device data configuration.</param>
        public SecondaryFixFrequencyOutputOperation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #region IOperation Members

        /// <summary>
        /// Executes this instance.
        /// </summary>
        /// <returns>True if succeed.</returns>
        public override bool Execute()
        {
            // When this item is missing, the text check is skipped and control goes straight to
            // the device steps.
            var setFixedOutputToItem = this._DeviceWidget.GetItem("SecondaryFOSetOutputTo");
            // The accepted decimal separator follows the current culture, so "12,5" passes under a
            // comma culture while "12.5" does not.
            var decimalSeperator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

            if (setFixedOutputToItem != null)
            {
                var set4_20mAOutput1ToValue = System.Convert.ToString(setFixedOutputToItem.Text);

                // The trimmed text is written back to the item before validation, so surrounding
                // spaces are removed even when the value is then rejected.
                setFixedOutputToItem.Text = set4_20mAOutput1ToValue.Trim();

                // Accepts an optional leading minus, at least one digit, an optional separator and
                // optional further digits. With "." as separator, "-12.5" and "12." pass, while
                // ".5", "1e3" and "" fail. On rejection the user sees the transmitter-rejected
                // text, the write-protection message and a timestamp, and false is returned before
                // the device is touched.
                if (!Regex.IsMatch(setFixedOutputToItem.Text, @"^-{0,1}\d+" + Regex.Escape(decimalSeperator) + "{0,1}\\d*$"))
                {
                    ProlinkMessageBox.Show(string.Concat(this._DeviceWidget.Context.ResourceProvider.GetString("TransmitterRejectedValue"),
                        "\n\n",
                        ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()),
                        " \n ",
                        DateTime.Now.ToString()), this._DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);

                    return false;
                }

                // Only a single digit followed by the separator is completed: "5." becomes "5.0",
                // while "12." passed the check above and stays as typed.
                if (Regex.IsMatch(setFixedOutputToItem.Text, @"^[0-9]" + Regex.Escape(decimalSeperator) + "$"))
                {
                    setFixedOutputToItem.Text = setFixedOutputToItem.Text + "0";
                }
            }

            try
            {
                _fixFrequencyOutput = new SecondaryFixFrequencyOutput(this.Device);

                if (_fixFrequencyOutput == null)
                {
                    return false;
                }

                var success = false;
                var response = string.Empty;

                // An operation value matching neither case leaves success false, so Execute
                // returns false without calling FixFreq or UnFixFreq.
                switch (OperationDefinition.Value)
                {
                    case "SecondaryFixFreqOperation":
                        {
                            DataItem fixFrequency = _DeviceWidget.GetItem("SecondaryFOSetOutputTo");
                            // When the item or its Value is null, success stays false and control
                            // falls to the failure branch below, which shows an out-of-range or
                            // write-protection message.
                            if (fixFrequency != null && fixFrequency.Value != null)
                            {
                                // In simulation the range 0 to 15000 is enforced here, before any
                                // device call; outside simulation the range is judged only by
                                // FixFreq's result.
                                if (this.Device.IsFeatureEnabled("IsSimulation"))
                                {
                                    if (Convert.ToDouble(fixFrequency.Value) < 0 || Convert.ToDouble(fixFrequency.Value) > 15000)
                                    {
                                        this.DisplayOutofRangeValueMessage();
                                        return false;
                                    }
                                }

                                // A Value whose string form is exactly "0" is treated as an unfix
                                // request rather than fixing at zero; a Value whose ToString gives
                                // "0.0" does not match and goes to FixFreq.
                                if (fixFrequency.Value.ToString() == "0")
                                {
                                    success = _fixFrequencyOutput.UnFixFreq(out response);

                                    if (this.Device.IsFeatureEnabled("IsSimulation"))
                                    {
                                        if (Convert.ToDouble(fixFrequency.Value) < 0 || Convert.ToDouble(fixFrequency.Value) > 15000)
                                        {
                                            this.DisplayOutofRangeValueMessage();
                                            return false;
                                        }

                                        // In simulation the unfixed state is reported by writing 1
                                        // to PresentOutput2Frequency.
                                        this.Device.Write("PresentOutput2Frequency", 1);

                                        if (!string.IsNullOrWhiteSpace(response))
                                        {
                                            var setFixedFrequency = this._DeviceWidget.GetControl("Register5590Bit2") as IProLinkStatusControl;

                                            if (setFixedFrequency != null)
                                            {
                                                // After an unfix, a "Sucess" response clears
                                                // Register5590Bit2 and shows the status control as
                                                // False; any other non-blank response sets it to 1
                                                // and True. The fix path below uses the opposite
                                                // mapping.
                                                if (response == "Sucess")
                                                {
                                                    this.Device.Write("Register5590Bit2", 0);
                                                    setFixedFrequency.SetStatus("False");
                                                }
                                                else
                                                {
                                                    this.Device.Write("Register5590Bit2", 1);
                                                    setFixedFrequency.SetStatus("True");
                                                }
                                            }
                                        }
                                    }

                                    if (success)
                                    {
                                        fixFrequency.IsHot = false;
                                    }

                                    // The unfix path through a "0" value returns the UnFixFreq
                                    // result; IsHot is cleared only on success.
                                    return success;
                                }

                                // Any other value goes to FixFreq, whose boolean result decides
                                // the rest of this case.
                                success = _fixFrequencyOutput.FixFreq(fixFrequency.Value, out response);
                            }

                            if (success)
                            {
                                if (this.Device.IsFeatureEnabled("IsSimulation"))
                                {
                                    // In simulation the fixed value itself becomes the present
                                    // output frequency.
                                    this.Device.Write("PresentOutput2Frequency", fixFrequency.Value);
                                }

                                fixFrequency.IsHot = false;
                            }

                            if (!success)
                            {
                                // With write protection enabled the failure is reported through
                                // the write-protection message; otherwise it is shown as an
                                // out-of-range value.
                                if (this.Device.WriteProtectionErrorMessage.IsWriteProtectionEnabled)
                                {
                                    ProlinkMessageBox.Show(string.Concat(this._DeviceWidget.Context.ResourceProvider.GetString("TransmitterRejectedValue"),
                               "\n\n",
                                 ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()),
                               " \n  \n ",
                               DateTime.Now.ToString()), this._DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                                }
                                else
                                {
                                    this.DisplayOutofRangeValueMessage();
                                }

                                return false;
                            }

                            if (!string.IsNullOrWhiteSpace(response) && this.Device.IsFeatureEnabled("IsSimulation"))
                            {
                                var setFixedFrequency = this._DeviceWidget.GetControl("Register5590Bit2") as IProLinkStatusControl;

                                if (setFixedFrequency != null)
                                {
                                    // After a fix, "Sucess" sets Register5590Bit2 to 1 and the
                                    // status to True, the reverse of the unfix mapping.
                                    if (response == "Sucess")
                                    {
                                        this.Device.Write("Register5590Bit2", 1);
                                        setFixedFrequency.SetStatus("True");
                                    }
                                    else
                                    {
                                        this.Device.Write("Register5590Bit2", 0);
                                        setFixedFrequency.SetStatus("False");
                                    }
                                }
                            }

                            // success is always true here, since the failure branch above has
                            // already returned.
                            if (success)
                            {
                                this._DeviceWidget.ClearHotItem("SecondaryFOSetOutputTo");
                            }

                            break;
                        }

                    // Direct unfix request: the field's value is neither read nor range-checked,
                    // only the text check at the top applies.
                    case "SecondaryUnFixFreqOperation":
                        {
                            success = _fixFrequencyOutput.UnFixFreq(out response);

                            if (success)
                            {
                                this._DeviceWidget.ClearHotItem("SecondaryFOSetOutputTo");
                            }

                            // A failed unfix returns false without any message box, unlike the fix
                            // case.
                            if (!success)
                            {
                                return false;
                            }

                            // Same simulation handling as the "0" unfix path above, except that
                            // the hot item is cleared again in both status branches.
                            if (this.Device.IsFeatureEnabled("IsSimulation"))
                            {
                                this.Device.Write("PresentOutput2Frequency", 1);

                                if (!string.IsNullOrWhiteSpace(response))
                                {
                                    var setFixedFrequency = this._DeviceWidget.GetControl("Register5590Bit2") as IProLinkStatusControl;

                                    if (setFixedFrequency != null)
                                    {
                                        if (response == "Sucess")
                                        {
                                            this.Device.Write("Register5590Bit2", 0);
                                            setFixedFrequency.SetStatus("False");
                                            this._DeviceWidget.ClearHotItem("SecondaryFOSetOutputTo");
                                        }
                                        else
                                        {
                                            this.Device.Write("Register5590Bit2", 1);
                                            setFixedFrequency.SetStatus("True");
                                            this._DeviceWidget.ClearHotItem("SecondaryFOSetOutputTo");
                                        }
                                    }
                                }
                            }

                            break;
                        }
                }

                return success;
            }
            catch (Exception exception)
            {
                // Returning false keeps the exception from reaching the caller; the user gets no
                // message for it.
                this.log.Error("Exception Captured", exception);
                return false;
            }
        }

        /// <summary>
        /// Displays the out ofrange value message.
        /// </summary>
        public void DisplayOutofRangeValueMessage()
        {
            // The "outofrange" resource holds one or more resource keys separated by CRLF, each
            // looked up again below. An empty result gives only the rejection line and the
            // timestamp.
            string code = this._DeviceWidget.Context.ResourceProvider.GetString("outofrange");
            StringBuilder errorMessage = new StringBuilder();

            errorMessage.Append(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
            errorMessage.Append("\r\n");

            if (!string.IsNullOrEmpty(code))
            {
                string prefix = this._DeviceWidget.ResourceProvider.GetString("Device") + ": ";

                bool first = true;

                // Each key becomes its own line, so a resource string containing two
                // CRLF-separated keys produces two lines under the rejection text.
                foreach (string err in code.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                {
                    errorMessage.Append(prefix);
                    errorMessage.Append(this._DeviceWidget.ResourceProvider.GetString(err));
                    errorMessage.Append("\r\n");

                    if (first)
                    {
                        prefix = new string(' ', prefix.Length);
                        first = false;
                    }
                }
            }

            // The timestamp uses the current culture's default date-time format, matching the
            // other messages shown by Execute.
            errorMessage.Append(DateTime.Now.ToString());

            ProlinkMessageBox.Show(errorMessage.ToString(), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
        }

        #endregion IOperation Members

    }

    #endregion SecondaryFixFrequencyOutputOperation
}
