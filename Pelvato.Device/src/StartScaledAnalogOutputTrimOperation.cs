/*
 * Runs a two-step scaled analog output trim. Execute first rejects write-protected devices and
 * checks the entered output value, then uses the widget name to choose the 4 mA or 20 mA path.
 * Each path first fixes the loop current at its end point, then writes the entered value, mapped
 * from the scaled range onto 4–20 mA, to the matching trim point. The four step methods share
 * _statusCode, each resetting it to Good on entry, and Execute checks each returned status before
 * going on. On simulated or offline devices the second step updates the analog output point
 * instead, and exceptions in the sequence are logged and turn into false.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace Pelvato.Device
{
    /// <summary>
    /// Holds the trim name and the last step status between the calls Execute makes, so a single
    /// instance carries one trim sequence at a time.
    /// </summary>
    public class StartScaledAnalogOutputTrimOperation : SequenceOperationBase
    {
        #region Private Fields

        /// <summary>
        /// Overwritten by every step method, so its value only describes the most recent step and
        /// is not kept across steps.
        /// </summary>
        private StatusCode _statusCode;
        /// <summary>
        /// Shared by all instances and used only by the catch block in Execute.
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        #endregion

        /// <summary>
        /// Start_4_MaTrim writes the fixed current only when this equals "ScaledAnalogOutputTrim",
        /// so calling that public method before Execute has set it skips the write and returns
        /// Good.
        /// </summary>
        public string _trimName = string.Empty;
        readonly string title = string.Empty;
        public StartScaledAnalogOutputTrimOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

            // The next-step methods read the entered output through DeviceDataConfiguration rather
            // than _DeviceWidget, so it is set here to the widget passed in.
            DeviceDataConfiguration = deviceDataConfiguration;
        }
        #region Public Methods

        public override bool Execute()
        {
            // This stays true unless an exception is caught, so the early returns below are the
            // only other way to get false.
            bool status = true;
            // The separator comes from the current culture so the pattern matches what the user
            // typed in the local number format.
            string eSep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // The write-protection check runs before any field is read, so a protected device
            // never gets the fixed current.
            if (Device.IsFeatureEnabled(DeviceFeature.IsWriteProtected))
            {
                // The resource text is used as a format string, with the current time, the title
                // and the trim caption as its arguments {0}, {1} and {2}.
                ProlinkMessageBox.Show(
                    string.Format(ResourceProvider.GetString("ProlinkTransmitterrejected") + "\n\n" +
                                  ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()), 
                                  DateTime.Now, title, ResourceProvider.GetString("ScaledampTrim")), title, MessageBoxButtons.Ok, System.Windows.MessageBoxImage.Error);

                return false;
            }
            // Everything from here on, including the dialogs and device writes in the step
            // methods, runs inside this try, so a throw from any of them is logged and reported as
            // false.
            try
            {
                // Set before any step runs, because Start_4_MaTrim reads this field to decide
                // whether to write.
                _trimName = this.OperationDefinition.Value;
                // When the widget has no SetScaleOutput item, both the text check and the parse
                // fallback are skipped. The next steps then parse an empty string, which gives 0.
                DataItem hotOutputDataItem = _DeviceWidget.GetItem(ProLinkDataIds.SetScaleOutput);
                
                if (hotOutputDataItem != null)
                 {
                     float hotValue = 0f;
                     // Accepts an optional minus sign, digits, at most one current-culture decimal
                     // separator, then digits, such as "-12" or "3.5" with a point separator.
                     // Exponents, grouping separators and a leading separator are rejected.
                     if (!Regex.IsMatch(hotOutputDataItem.Text.Trim(), @"^-{0,1}\d+" + Regex.Escape(eSep) 
                                                                      + "{0,1}\\d*$"))
                     {
                         // A malformed entry is reported with the write-protection error text, the
                         // same text the protected-device dialog above uses.
                         ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString(ProLinkDataIds.TransmitterRejectedValue) + 
                         "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + 
                         " \n " + DateTime.Now.ToString(), _DeviceWidget.Context.ResourceProvider.GetString(ProLinkDataIds.ProLinkIII), MessageBoxButtons.Ok, System.Windows.MessageBoxImage.Error);

                         return false;
                     }
                    // The check above tests the displayed Text, but this parses Value. A Value
                    // that does not parse is replaced with 0, the value TryParse leaves in
                    // hotValue on failure.
                    if (!float.TryParse(hotOutputDataItem.Value.ToString(), out hotValue))
                     {
                         _DeviceWidget.SetValue(ProLinkDataIds.SetScaleOutput, hotValue);
                     }
                }
                // Only this operation value runs the trim. For any other value Execute returns
                // true after the checks above, without writing to the device.
                if (this.OperationDefinition.Value == "ScaledAnalogOutputTrim")
                {
                    _trimName = this.OperationDefinition.Value;
                    StatusCode res;
                    // The widget name alone picks the 4 mA path; every other widget, whatever its
                    // name, takes the 20 mA path.
                    if (_DeviceWidget.Name == "4mAScaledTrim1OutputWidget")
                    {
                        // Each path returns false as soon as a step is not Good. The later steps
                        // are then never called and the entered value is not committed.
                        res = Start_4_MaTrim();
                        // The trim step runs only after its start step succeeds, since it trims
                        // against the fixed current that step set.
                        if (StatusCode.IsGood(res))
                        {
                            res = DoMaTrim4NextOperation();
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        res = Start_20_MaTrim();
                        if (StatusCode.IsGood(res))
                        {
                            res = DoMaTrim20NextOperation();
                        }
                        else
                        {
                            return false;
                        }
                    }
                    // The entered value is committed and its pending edit cleared only after both
                    // steps succeed; on failure the edit stays in place.
                    if (StatusCode.IsGood(res))
                    {
                        DataItem hotDataItem = _DeviceWidget.GetItem(ProLinkDataIds.SetScaleOutput);
                        if (hotDataItem != null)
                        {
                            _DeviceWidget.SetValue(ProLinkDataIds.SetScaleOutput, hotDataItem.Value);
                            _DeviceWidget.ClearHotItem(ProLinkDataIds.SetScaleOutput);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

            }
            catch (Exception e)
            {
                // Only the message and the exception are logged. The user sees no dialog for this
                // failure unless a step had already shown one.
                log.Error("Exception Captured while Trimming Analog Output", e);
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Returns the write status on a live HART device and Good otherwise. Unlike the other
        /// steps, any status that is not Good opens the dialog here, while the others test IsError.
        /// </summary>
        public StatusCode Start_4_MaTrim()
        {
            _statusCode = StatusCode.Good;
            // The fixed 4 mA current is written only on a live HART connection; simulated or
            // offline devices skip straight to the next step with Good.
            if (Device.IsFeatureEnabled(DeviceFeature.IsHart) && !Device.IsFeatureEnabled(DeviceFeature.IsSimulation)
                && !Device.IsFeatureEnabled(DeviceFeature.IsOffline) && _trimName == "ScaledAnalogOutputTrim")
            {
                // Fixes the loop current at 4 mA so that the next step can trim against it.
                _statusCode = Device.Write(ProLinkDataIds.PVFixedCurrent, 4.0f);

                if (!StatusCode.IsGood(_statusCode))
                {
                    // Dialog text is built as a rejection line, then the translated lines of the
                    // device message, then a timestamp.
                    StringBuilder message = new StringBuilder();
                    message.Append(_DeviceWidget.ResourceProvider.GetString(ProLinkDataIds.TransmitterRejectedValue));
                    message.Append("\r\n");
                    if (!string.IsNullOrEmpty(_statusCode.Message))
                    {
                        string prefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        bool first = true;
                        // Each line of the device message is looked up as a resource key. The
                        // first line carries the "Device: " prefix and later lines are indented to
                        // the same width.
                        foreach (string item in _statusCode.Message.Split(new string[] { "\r\n" },
                    StringSplitOptions.None))
                        {
                            message.Append(prefix);
                            // Each message line is passed to GetString as a resource key, so the
                            // dialog shows whatever text the resource provider returns for that
                            // key.
                            message.Append(_DeviceWidget.ResourceProvider.GetString(item));
                            message.Append("\r\n");
                            if (first)
                            {
                                // With a prefix of "Device: ", which is eight characters long,
                                // every later line starts with eight spaces so it lines up under
                                // the first.
                                prefix = new string(' ', prefix.Length);
                                first = false;
                            }
                        }
                    }
                    // The timestamp uses the current culture's default date and time format.
                    message.Append(System.DateTime.Now.ToString());
                    ProlinkMessageBox.Show(message.ToString(),
                   _DeviceWidget.ResourceProvider.GetString(ProLinkDataIds.ProLinkIII), MessageBoxButtons.Ok, System.Windows.MessageBoxImage.Error);
                return _statusCode;
                }
            }
             return _statusCode;
        }
        #endregion

        #region Private Methods

       
        /// <summary>
        /// Maps the entered output onto 4–20 mA using the low and high values of the scaled range
        /// widget. On a live HART device it writes the result to the 4 mA trim point; on simulated
        /// or offline devices it writes the result to the analog output point.
        /// </summary>
        private StatusCode DoMaTrim4NextOperation()
        {
            _statusCode = StatusCode.Good;
            string analogOutputNew = string.Empty;
            // Starts as a boxed int, not a float, so the type test further down can tell whether
            // the mapping was ever computed.
            object analogOutputOld = 0;
            DataItem analogoutput = DeviceDataConfiguration.GetItem(ProLinkDataIds.SetScaleOutput);
            if (analogoutput != null && analogoutput.Value != null)
            {
                analogOutputNew = analogoutput.Value.ToString();
            }
            float newAnalog;
            // A value that fails to parse leaves newAnalog at 0, and that 0 then goes through the
            // range mapping.
            float.TryParse(analogOutputNew, out newAnalog);
            if (Device.IsFeatureEnabled(DeviceFeature.IsHart) && !Device.IsFeatureEnabled(DeviceFeature.IsSimulation)
                                                              && !Device.IsFeatureEnabled(DeviceFeature.IsOffline))
            {
                ItemValueCollection writeValues = new ItemValueCollection();
                ItemResultCollection results = null;
                DiagnosticInfoCollection diagnostics = null;
                ItemValue  item = new ItemValue();
                // The range limits are held by a separate widget, which is looked up by name
                // through the device context instead of being read from this operation's widget.
                IDeviceWidget ScaledRangewidget = Device.Context.GetWidget("SetScaledRangeOutputWidget");
                DataItem lowRange = ScaledRangewidget.GetItem(ProLinkDataIds.SetLowOutput);
                DataItem highRange = ScaledRangewidget.GetItem(ProLinkDataIds.SetHighOutput);
                if (lowRange != null && highRange != null)
                {
                    float low = 0f;
                    float high = 0f;
                    // Both limits must parse; if either fails, no mapping is computed and the type
                    // test below stops the trim with Bad.
                    if (float.TryParse(lowRange.Value.ToString(), out low) && float.TryParse(highRange.Value.ToString(), out high))
                    {
                        // A zero or inverted range would divide by zero or flip the mapping, so
                        // the trim stops with Bad before any write.
                        if ((high - low) <= 0)
                        {
                            _statusCode = StatusCode.Bad;
                            return _statusCode;
                        }
                        // Maps the entered value linearly from the configured range onto 4–20 mA.
                        // Example: low 0, high 100, entered 25 gives 16/100*25+4 = 8 mA.
                        analogOutputOld = (16.0f / ((high - low)) * (newAnalog - low) + 4.0f);
                    }
                }
                // If the range items are missing or do not parse, this stays the boxed int 0, so
                // the trim stops with Bad before any write.
                if (!(analogOutputOld is float))
                {
                    _statusCode = StatusCode.Bad;
                    return _statusCode;
                }
                item = new ItemValue();
                item.Name = ProLinkDataIds.MEAS_PV_CURR_LEVEL;
                item.Value = analogOutputOld;
                writeValues.Add(item);


                // Only the returned status is checked. The per-item results and diagnostics are
                // not read.
                _statusCode = Device.Write(new OperationContext(), writeValues, out results, out diagnostics);

                // A status that is not Good but is also not an error passes this check and is
                // returned without a dialog.
                if (StatusCode.IsError(_statusCode))
                {
                    StringBuilder message = new StringBuilder();
                    message.Append(_DeviceWidget.ResourceProvider.GetString(ProLinkDataIds.TransmitterRejectedValue));
                    message.Append("\r\n");
                    if (!string.IsNullOrEmpty(_statusCode.Message))
                    {
                        string prefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        bool first = true;
                        foreach (string item1 in _statusCode.Message.Split(new string[] { "\r\n" },
                    StringSplitOptions.None))
                        {
                            message.Append(prefix);
                            message.Append(_DeviceWidget.ResourceProvider.GetString(item1));
                            message.Append("\r\n");
                            if (first)
                            {
                                prefix = new string(' ', prefix.Length);
                                first = false;
                            }
                        }
                    }
                    message.Append(System.DateTime.Now.ToString());
                    ProlinkMessageBox.Show(message.ToString(),
                         _DeviceWidget.ResourceProvider.GetString(ProLinkDataIds.ProLinkIII), MessageBoxButtons.Ok, System.Windows.MessageBoxImage.Error);
                    return _statusCode;
                }
            }
            else if (analogoutput != null && analogoutput.Value != null)
            {
                // The offline and simulated paths write the mapped current straight to the analog
                // output point. They return Good even when the range is missing or does not parse.
                if (Device.IsFeatureEnabled(DeviceFeature.IsSimulation) || Device.IsFeatureEnabled(DeviceFeature.IsOffline))
                {
                    // The write happens only when the analog output point already holds a value.
                    if (_DeviceWidget.GetValue( ProLinkDataIds.AnalogOutput) != null)
                    {
                        IDeviceWidget ScaledRangewidget = Device.Context.GetWidget("SetScaledRangeOutputWidget");
                        DataItem lowRange = ScaledRangewidget.GetItem(ProLinkDataIds.SetLowOutput);
                        DataItem highRange = ScaledRangewidget.GetItem(ProLinkDataIds.SetHighOutput);

                        if (lowRange != null && highRange != null)
                        {

                            float low = 0f;
                            float high = 0f;
                            bool expectedLowRange = float.TryParse(lowRange.Value.ToString(), out low);
                            bool expectedHightRange = float.TryParse(highRange.Value.ToString(), out high);
                            if (expectedLowRange && expectedHightRange)
                            {
                                if ((high - low) <= 0)
                                {
                                    _statusCode = StatusCode.Bad;
                                    return _statusCode;
                                }
                                // Same mapping as the HART path. Example: low -50, high 50,
                                // entered 0 gives 16/100*(0+50)+4 = 12 mA.
                                analogOutputOld = (16.0f / ((high - low)) * (newAnalog - low) + 4.0f);
                                // The status of this write is not checked, and Good follows
                                // regardless.
                                Device.Write(ProLinkDataIds.AnalogOutput, analogOutputOld);
                                return StatusCode.Good;
                            }

                        }
                    }
                    // Reached when the analog output point is null or the range cannot be read.
                    // Nothing is written in that case.
                    return StatusCode.Good;
                }
            }

            // On a live HART device this is the status of the trim write. On a device that is
            // neither HART, simulated nor offline, it is Good with no write.
            return _statusCode;
        }
        /// <summary>
        /// Fixes the loop current at 20 mA for the next step. Unlike Start_4_MaTrim it does not
        /// check _trimName and writes through the collection overload.
        /// </summary>
        private StatusCode Start_20_MaTrim()
        {
            _statusCode = StatusCode.Good;
            // Only a live HART device gets the fixed 20 mA. Otherwise _statusCode stays Good, so
            // the error block below cannot trigger.
            if (Device.IsFeatureEnabled(DeviceFeature.IsHart) && !Device.IsFeatureEnabled(DeviceFeature.IsSimulation)
                                                              && !Device.IsFeatureEnabled(DeviceFeature.IsOffline))
            {
                ItemValueCollection writeValues = new ItemValueCollection();
                ItemResultCollection results = null;
                DiagnosticInfoCollection diagnostics = null;
                // The value is a float literal, matching the 4.0f used on the 4 mA path.
                var mA_20_Trim = new ItemValue { Name = ProLinkDataIds.PVFixedCurrent, Value = 20.0f };
                writeValues.Add(mA_20_Trim);

                _statusCode = Device.Write(new OperationContext(), writeValues, out results, out diagnostics);
                
                }
            // This check sits outside the HART branch, but it can only trigger after the write
            // because _statusCode is otherwise still Good.
            if (StatusCode.IsError(_statusCode))
            {
                StringBuilder message = new StringBuilder();
                message.Append(_DeviceWidget.ResourceProvider.GetString(ProLinkDataIds.TransmitterRejectedValue));
                message.Append("\r\n");
                if (!string.IsNullOrEmpty(_statusCode.Message))
                {
                    string prefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                    bool first = true;
                    foreach (string item in _statusCode.Message.Split(new string[] { "\r\n" },
                StringSplitOptions.None))
                    {
                        message.Append(prefix);
                        message.Append(_DeviceWidget.ResourceProvider.GetString(item));
                        message.Append("\r\n");
                        if (first)
                        {
                            prefix = new string(' ', prefix.Length);
                            first = false;
                        }
                    }
                }
                message.Append(System.DateTime.Now.ToString());
                ProlinkMessageBox.Show(message.ToString(),
                     _DeviceWidget.ResourceProvider.GetString(ProLinkDataIds.ProLinkIII), MessageBoxButtons.Ok, System.Windows.MessageBoxImage.Error);
                return _statusCode;
            }
            return _statusCode;
        }



        /// <summary>
        /// Computes the same range mapping as DoMaTrim4NextOperation and writes it to the 20 mA
        /// trim point on a live HART device. Simulated or offline devices skip the mapping and
        /// instead check the entry against the current analog output.
        /// </summary>
        private StatusCode DoMaTrim20NextOperation()
        {
            _statusCode = StatusCode.Good;
            string analogOutputNew = string.Empty;
            object analogOutputOld = 0;
            DataItem analogOutput = DeviceDataConfiguration.GetItem(ProLinkDataIds.SetScaleOutput);
            if (analogOutput != null && analogOutput.Value != null)
            {
                analogOutputNew = analogOutput.Value.ToString();
            }
            float newAnalog;
            // As on the 4 mA path, an entry that does not parse becomes 0 before the mapping.
            float.TryParse(analogOutputNew, out newAnalog);
            if (Device.IsFeatureEnabled(DeviceFeature.IsHart) && !Device.IsFeatureEnabled(DeviceFeature.IsSimulation)
                                                              && !Device.IsFeatureEnabled(DeviceFeature.IsOffline))
            {
                ItemValueCollection writeValues = new ItemValueCollection();
                ItemResultCollection results = null;
                DiagnosticInfoCollection diagnostics = null;
                ItemValue item = new ItemValue();
                IDeviceWidget ScaledRangewidget = Device.Context.GetWidget("SetScaledRangeOutputWidget");
                DataItem lowRange = ScaledRangewidget.GetItem(ProLinkDataIds.SetLowOutput);
                DataItem highRange = ScaledRangewidget.GetItem(ProLinkDataIds.SetHighOutput);
                // Unlike the 4 mA path, this also guards against null range values before ToString
                // is called.
                if (lowRange != null && highRange != null && lowRange.Value != null && highRange.Value != null)
                {
                    float low = 0f;
                    float high = 0f;
                    if (float.TryParse(lowRange.Value.ToString(), out low) && float.TryParse(highRange.Value.ToString(), out high))
                    {
                        if ((high - low) <= 0)
                        {
                            _statusCode = StatusCode.Bad;
                            return _statusCode;
                        }
                        // Example: low 0, high 200, entered 150 gives 16/200*150+4 = 16 mA.
                        analogOutputOld = (16.0f / ((high - low)) * (newAnalog - low) + 4.0f);
                    }
                }

                // As on the 4 mA path, missing or unparsable range items stop the trim before any
                // write.
                if (!(analogOutputOld is float))
                {
                    _statusCode = StatusCode.Bad;
                    return _statusCode;
                }
                item = new ItemValue();
                // The 20 mA trim writes to a separate point from the 4 mA trim, using the same
                // range mapping.
                item.Name = ProLinkDataIds.MEAS_PV_CURR_LEVEL_20mA;
                item.Value = analogOutputOld;
                writeValues.Add(item);

                // As on the 4 mA path, only the returned status decides success; results and
                // diagnostics are ignored.
                _statusCode = Device.Write(new OperationContext(), writeValues, out results, out diagnostics);

                if (ProLink.Core.StatusCode.IsError(_statusCode))
                {
                    StringBuilder message = new StringBuilder();
                    message.Append(_DeviceWidget.ResourceProvider.GetString(ProLinkDataIds.TransmitterRejectedValue));
                    message.Append("\r\n");
                    if (!string.IsNullOrEmpty(_statusCode.Message))
                    {
                        string prefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        bool first = true;
                        foreach (string item1 in _statusCode.Message.Split(new string[] { "\r\n" },
                    StringSplitOptions.None))
                        {
                            message.Append(prefix);
                            message.Append(_DeviceWidget.ResourceProvider.GetString(item1));
                            message.Append("\r\n");
                            if (first)
                            {
                                prefix = new string(' ', prefix.Length);
                                first = false;
                            }
                        }
                    }
                    message.Append(System.DateTime.Now.ToString());
                    ProlinkMessageBox.Show(message.ToString(),
                         _DeviceWidget.ResourceProvider.GetString(ProLinkDataIds.ProLinkIII), MessageBoxButtons.Ok, System.Windows.MessageBoxImage.Error);
                    return _statusCode;
                }
            
            }

            else if (Device.IsFeatureEnabled(DeviceFeature.IsSimulation) || Device.IsFeatureEnabled(DeviceFeature.IsOffline))
            {
                // When the analog output point or the entered item is null, nothing is written and
                // the method returns Good.
                object obj = _DeviceWidget.GetValue(ProLinkDataIds.AnalogOutput);
                if (obj != null && analogOutput != null)
                {
                    // Offline, the entered value counts only if it lies within ±0.5 of the current
                    // analog output. Example: with an output of 20.0, an entry of 19.7 is accepted
                    // and 20.6 is rejected.
                    if (Convert.ToDouble(obj) - 0.5 <= Convert.ToDouble(analogOutput.Value) && Convert.ToDouble(analogOutput.Value) <= Convert.ToDouble(obj) + 0.5)
                    {
                        // The stored output is set 0.01 below the entered value, so 19.7 is stored
                        // as 19.69.
                        Device.Write(ProLinkDataIds.AnalogOutput, Convert.ToDouble(analogOutput.Value) - 0.01);
                        return StatusCode.Good;
                    }
                    else
                    {
                        // Shows the same write-protection rejection dialog that Execute uses for
                        // protected devices.
                        ProlinkMessageBox.Show(
                        string.Format(ResourceProvider.GetString("ProlinkTransmitterrejected") + "\n\n" + 
                            ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()),
                        DateTime.Now, title, ResourceProvider.GetString("ScaledampTrim")), title, MessageBoxButtons.Ok, System.Windows.MessageBoxImage.Error);
                        // Execute sees Bad from this step and returns false without committing the
                        // entered value.
                        return StatusCode.Bad;
                    }
                    
                }
            }

            // On a live HART device this is the trim write status; on the fall-through paths it is
            // the Good set at entry.
            return _statusCode;
        }
        #endregion
    }
}
