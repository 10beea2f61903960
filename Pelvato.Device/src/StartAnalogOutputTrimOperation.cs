/*
 * Runs one milliamp trim of the analog output, at 4 mA or at 20 mA, depending on the widget the
 * operation is built for. Execute first checks that the "SetOutputTo" text is a plain decimal
 * number. Then, only for the operation value "MilliampTrim1", it calls a start method that fixes
 * the output current (at 4 for the widget "4mATrim1OutputWidget", at 20 otherwise). After that it
 * calls a follow-up method that writes the entered value to MEAS_PV_CURR_LEVEL or
 * MEAS_PV_CURR_LEVEL_20mA. The methods share _statusCode and _trimName, so Execute must set
 * _trimName before the step methods run. In simulation or offline mode, the entered value is only
 * compared with "AnalogOutput" and echoed back into it.
 */
using System;
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace Pelvato.Device
{

    public class StartAnalogOutputTrimOperation : SequenceOperationBase, IOperation
    {
        /// <summary>
        /// Status of the latest step. Each step method resets it to Good on entry and returns it,
        /// so no value carries over between calls.
        /// </summary>
        private StatusCode _statusCode;
        /// <summary>
        /// Set by Execute from OperationDefinition.Value; every step method writes to the device
        /// only when it equals MilliampTrim1.
        /// </summary>
        public string _trimName = string.Empty;
        /// <summary>
        /// Stays empty; it serves as the caption and as a format argument of the simulated
        /// rejection message.
        /// </summary>
        readonly string title = string.Empty;
        public StartAnalogOutputTrimOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
            DeviceDataConfiguration = deviceDataConfiguration;
        }

        /// <summary>
        /// Returns false when the text check fails, when a start step or follow-up step is not
        /// good, or when an exception is thrown. In every other case it returns true, including an
        /// operation value other than MilliampTrim1, where no trim is done.
        /// </summary>
        public override bool Execute()
        {
            bool retVal = true;

            try
            {
                _trimName = OperationDefinition.Value;
                var item = _DeviceWidget.GetItem("SetOutputTo");
                // The separator comes from the current culture, so under a culture that uses
                // commas the pattern accepts 12,5 and rejects 12.5.
                var decimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                if (item != null && item.Value != null)
                {
                    float value = 0.0f;
                    // The pattern tests item.Text and allows an optional minus, one or more
                    // digits, at most one separator and then optional digits. With a dot
                    // separator, 12, 12. and -4.25 match, while .5, 1e3 and +4 are refused with
                    // the rejection text and the device's write-protection message.
                    if (!System.Text.RegularExpressions.Regex.IsMatch(item.Text.Trim(), @"^-{0,1}\d+" + System.Text.RegularExpressions.Regex.Escape(decimalSeparator) + "{0,1}\\d*$"))
                    {
                        ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + this.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now,_DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                        return false;
                    }
                    else
                    {
                        // The parse uses item.Value, not the text. If it fails, TryParse has left
                        // value at 0, so the item is reset to 0.
                        if (!float.TryParse(item.Value.ToString(), out value))
                        {
                            _DeviceWidget.SetValue("SetOutputTo", value); //Wrong values entered by user will be changed to default value and will set this.
                        }
                    }
                }
                // Only this operation value runs a trim; any other value skips to the end and
                // returns true.
                if (OperationDefinition.Value == "MilliampTrim1")
            {
                    _trimName = OperationDefinition.Value;
                    StatusCode statusCode;
                    // This widget name selects the 4 mA pair of steps; every other widget name
                    // runs the 20 mA pair.
                    if (_DeviceWidget.Name == "4mATrim1OutputWidget")
                    {
                        statusCode = Start_4_MaTrim();
                        if (StatusCode.IsGood(statusCode))
                        {
                            statusCode = DoMaTrim4NextOperation();
                        }
                        else return false;
                }
                else
                    {
                        statusCode = Start_20_MaTrim();
                        if (StatusCode.IsGood(statusCode))
                        {
                            statusCode = DoMaTrim20NextOperation();
                        }
                        else return false;
                    }
                    // After a good follow-up step, the item is set again to its own value and its
                    // hot mark is cleared.
                    if (StatusCode.IsGood(statusCode))
                    {
                        var di = _DeviceWidget.GetItem("SetOutputTo");
                        if (di != null)
                        {
                            _DeviceWidget.SetValue("SetOutputTo", di.Value);
                            _DeviceWidget.ClearHotItem("SetOutputTo");
                         }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and make Execute return false.
                log.Error("Exception Captured while Trimming Analog Output", ex);
                retVal = false;
            }
            return retVal;
            
        }

        /// <summary>
        /// Fixes the output current at 4 through PVFixedCurrent, but only on a live HART device
        /// (HART feature on, simulation and offline features off) with _trimName MilliampTrim1;
        /// otherwise it returns Good without writing. Unlike the other steps, it treats any
        /// non-good status as failure, not only errors.
        /// </summary>
        public StatusCode Start_4_MaTrim()
        {
            _statusCode = StatusCode.Good;
            if (Device.IsFeatureEnabled("IsHart") &&
                    !Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline") &&
                    (_trimName == "MilliampTrim1"))
            {
                _statusCode = Device.Write("PVFixedCurrent", 4f);
                if (!StatusCode.IsGood(_statusCode))
                {

                    // Same message layout as the other steps: a localized header, then each
                    // CRLF-separated device message looked up as a resource key, with the Device
                    // label on the first line and matching spaces after it, then the time.
                    var statusBuilder = new System.Text.StringBuilder();
                    statusBuilder.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue")); statusBuilder.Append("\r\n");

                    if (!string.IsNullOrEmpty(_statusCode.Message))
                    {
                        var label = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        bool doOnce = true;
                        foreach (string message in _statusCode.Message.Split(new[] { "\r\n" }, StringSplitOptions.None))
                        {
                            statusBuilder.Append(label);
                            statusBuilder.Append(_DeviceWidget.ResourceProvider.GetString(message));
                            statusBuilder.Append("\r\n");
                            if (doOnce)
                            {
                                label = new string(' ', label.Length);
                                doOnce = false;
                            }
                        }
                    }
                    statusBuilder.Append(DateTime.Now.ToString());
                    ProlinkMessageBox.Show(statusBuilder.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                    return _statusCode;
                }
            }
            return _statusCode;
        }       
        
        /// <summary>
        /// Second step of the 4 mA trim. On a live HART device it writes the entered value to
        /// MEAS_PV_CURR_LEVEL; in simulation or offline mode it compares the entry with
        /// AnalogOutput. It returns Bad for an unparsable entry on the live path and the error
        /// status for a failed write. Otherwise it returns Good, including when _trimName differs
        /// and nothing is written.
        /// </summary>
        private StatusCode DoMaTrim4NextOperation()
        {
            _statusCode = StatusCode.Good;
            string OutputCurrent = string.Empty;
            var item = DeviceDataConfiguration.GetItem("SetOutputTo");
            if (item != null && item.Value != null)
            {
                OutputCurrent = item.Value.ToString();
            }
            float valueToSet;
            // A null item or unparsable text stops the write, so no 0 is sent to the device.
            bool parsed = float.TryParse(OutputCurrent, out valueToSet);
            if (Device.IsFeatureEnabled("IsHart") && !Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
            {
                if (_trimName == "MilliampTrim1")
                {
                    if (!parsed)
                    {
                        return StatusCode.Bad;
                    }
                    ItemValueCollection writeItemValues = new ItemValueCollection();
                    ItemResultCollection writeReults;
                    DiagnosticInfoCollection writeDiagnositics;
                    // Only the overall status of this write is checked; the per-item results and
                    // diagnostics are not read.
                    ItemValue item1 = new ItemValue { Name = "MEAS_PV_CURR_LEVEL", Value = valueToSet };
                    writeItemValues.Add(item1);
                    _statusCode = Device.Write(new OperationContext(), writeItemValues, out writeReults, out writeDiagnositics);

                    if (StatusCode.IsError(_statusCode))
                    {
                        var statusBuilder = new System.Text.StringBuilder();
                        statusBuilder.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue")); statusBuilder.Append("\r\n");

                        if (!string.IsNullOrEmpty(_statusCode.Message))
                        {
                            var label = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                            bool doOnce = true;
                            foreach (string message in _statusCode.Message.Split(new[] { "\r\n" }, StringSplitOptions.None))
                            {
                                statusBuilder.Append(label);
                                statusBuilder.Append(_DeviceWidget.ResourceProvider.GetString(message));
                                statusBuilder.Append("\r\n");
                                if (doOnce)
                                {
                                    label = new string(' ', label.Length);
                                    doOnce = false;
                                }
                            }
                        }
                        statusBuilder.Append(DateTime.Now.ToString());                        
                        ProlinkMessageBox.Show(statusBuilder.ToString(),_DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                        return _statusCode;
                    }
                }
            }
            else
            {
                // For simulation Mode of device no write operation is carried Out.
                if (item != null && item.Value != null)
                {
                    // The else branch also runs on a device without the HART feature. There, with
                    // neither simulation nor offline on, nothing is written and Good is returned.
                    if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
                    {
                        // AnalogOutput is read from the widget; a null value skips the comparison
                        // and returns Good.
                        var outputvalue = _DeviceWidget.GetValue("AnalogOutput");
                        if (outputvalue != null)
                        {
                            // The entry must lie within 0.5 of AnalogOutput. Example: with
                            // AnalogOutput at 4.0, entering 4.3 passes and writes 4.29 back to
                            // AnalogOutput, while entering 4.6 is refused.
                            if (Convert.ToDouble(outputvalue) - 0.5 <= Convert.ToDouble(item.Value) && Convert.ToDouble(item.Value) <= Convert.ToDouble(outputvalue) + 0.5)
                            {
                                Device.Write("AnalogOutput", Convert.ToDouble(item.Value) - .01);
                                return StatusCode.Good;
                            }
                            else
                            {
                                // The format string is built from resource text, so its
                                // placeholders decide which of the time, the localized
                                // AnalogampTrim text and the empty title appear.
                                ProlinkMessageBox.Show(string.Format(ResourceProvider.GetString("ProlinkTransmitterrejectedValue") + "\n\n" + this.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()), DateTime.Now, ResourceProvider.GetString("AnalogampTrim"), title),title, MessageBoxButtons.OK, MessageBoxImage.Error);                               
                                return StatusCode.Bad;
                            }
                        }
                        return StatusCode.Good;
                    }
                }
            }
            return _statusCode;
        }

        /// <summary>
        /// Fixes the output current at 20 through a one-item batch write to PVFixedCurrent when the
        /// HART feature is on and _trimName is MilliampTrim1. Unlike Start_4_MaTrim, its condition
        /// does not test the simulation or offline features, and only an error status counts as
        /// failure.
        /// </summary>
        private StatusCode Start_20_MaTrim()
        {
            _statusCode = StatusCode.Good;
            if (Device.IsFeatureEnabled("IsHart") && (_trimName == "MilliampTrim1"))
            {
                ItemValueCollection writeItemValues_Trim20MA = new ItemValueCollection();
                ItemResultCollection writeReults1;
                DiagnosticInfoCollection writeDiagnositics1;
                ItemValue item1_Trim20MA = new ItemValue { Name = "PVFixedCurrent", Value = 20f };
                writeItemValues_Trim20MA.Add(item1_Trim20MA);
                _statusCode = Device.Write(new OperationContext(), writeItemValues_Trim20MA, out writeReults1,out writeDiagnositics1);
                
            }

            // When the write was skipped, _statusCode is still Good, so this check passes.
            if (StatusCode.IsError(_statusCode))
            {

                var statusBuilder = new System.Text.StringBuilder();
                statusBuilder.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue")); statusBuilder.Append("\r\n");

                if (!string.IsNullOrEmpty(_statusCode.Message))
                {
                    var label = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                    bool doOnce = true;
                    foreach (string message in _statusCode.Message.Split(new[] { "\r\n" }, StringSplitOptions.None))
                    {
                        statusBuilder.Append(label);
                        statusBuilder.Append(_DeviceWidget.ResourceProvider.GetString(message));
                        statusBuilder.Append("\r\n");
                        if (doOnce)
                        {
                            label = new string(' ', label.Length);
                            doOnce = false;
                        }
                    }
                }
                statusBuilder.Append(DateTime.Now.ToString());
                ProlinkMessageBox.Show(statusBuilder.ToString(),_DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                return _statusCode;
            }
            return _statusCode;
        }

        /// <summary>
        /// Second step of the 20 mA trim. It follows DoMaTrim4NextOperation but writes the entered
        /// value to MEAS_PV_CURR_LEVEL_20mA.
        /// </summary>
        private StatusCode DoMaTrim20NextOperation()
        {
            _statusCode = StatusCode.Good;
            string OutputCurrent = string.Empty;
            var item = DeviceDataConfiguration.GetItem("SetOutputTo");
            if (item != null && item.Value != null)
            {
                OutputCurrent = item.Value.ToString();
            }
            float valueToSet;
            // A missing or unparsable entry leaves parsed false; this stops only the live HART
            // write below.
            bool parsed = float.TryParse(OutputCurrent, out valueToSet);

            if (Device.IsFeatureEnabled("IsHart") && !Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
            {
                if (_trimName == "MilliampTrim1")
                {
                    if (!parsed)
                    {
                        return StatusCode.Bad;
                    }
                    ItemValueCollection writeItemValues = new ItemValueCollection();
                    ItemResultCollection writeReults;
                    DiagnosticInfoCollection writeDiagnositics;
                    ItemValue item1 = new ItemValue { Name = "MEAS_PV_CURR_LEVEL_20mA", Value = valueToSet };
                    writeItemValues.Add(item1);
                    _statusCode = Device.Write(new OperationContext(), writeItemValues, out writeReults, out writeDiagnositics);

                    if (StatusCode.IsError(_statusCode))
                    {
                        var statusBuilder = new System.Text.StringBuilder();
                        statusBuilder.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue")); statusBuilder.Append("\r\n");

                        if (!string.IsNullOrEmpty(_statusCode.Message))
                        {
                            var label = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                            bool doOnce = true;
                            foreach (string message in _statusCode.Message.Split(new[] { "\r\n" }, StringSplitOptions.None))
                            {
                                statusBuilder.Append(label);
                                statusBuilder.Append(_DeviceWidget.ResourceProvider.GetString(message));
                                statusBuilder.Append("\r\n");
                                if (doOnce)
                                {
                                    label = new string(' ', label.Length);
                                    doOnce = false;
                                }
                            }
                        }
                        statusBuilder.Append(DateTime.Now.ToString());
                        ProlinkMessageBox.Show(statusBuilder.ToString(),_DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                        return _statusCode;
                    }
                }
            }
            else
            {
                // For simulation Mode of device no write operation is carried Out.
                if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
                {
                    var outputvalue = _DeviceWidget.GetValue("AnalogOutput");
                    if (outputvalue != null)
                    {
                        if (item != null && outputvalue != null)
                        {
                            // Same 0.5 window as the 4 mA step: with AnalogOutput at 20.0,
                            // entering 19.7 writes 19.69, while entering 21.0 is refused.
                            if (Convert.ToDouble(outputvalue) - 0.5 <= Convert.ToDouble(item.Value) && Convert.ToDouble(item.Value) <= Convert.ToDouble(outputvalue) + 0.5)
                            {
                                Device.Write("AnalogOutput", Convert.ToDouble(item.Value) - .01);
                                return StatusCode.Good;
                            }
                            else
                            {
                                ProlinkMessageBox.Show(string.Format(ResourceProvider.GetString("ProlinkTransmitterrejectedValue") + "\n\n" + this.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()), DateTime.Now, ResourceProvider.GetString("AnalogampTrim"), title),title, MessageBoxButtons.OK, MessageBoxImage.Error);    
                                return StatusCode.Bad;
                            }
                        }
                    }
                    return StatusCode.Good;
                }
            }
            return _statusCode;
        }
        
        /// <summary>
        /// Class logger, written to by the catch block in Execute.
        /// </summary>
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
    }
}
