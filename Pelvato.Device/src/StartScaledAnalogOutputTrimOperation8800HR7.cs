namespace Pelvato.Device
{
    using NLog;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.Configuration;
    using ProLink.DeviceUI;
    using ProLink.MessageBox;
    using System;
    using System.Globalization;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows;

    /// <summary>
    /// The operation which trims the Analog Output.
    /// </summary>
    public class StartScaledAnalogOutputTrimOperation8800HR7 : SequenceOperationBase, IOperation, IDisposable
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Represents the status of the Operation.
        /// </summary>
        private StatusCode _statusCode;

        /// <summary>
        /// It holds the name of the trim.
        /// </summary>
        public string _trimName = string.Empty;     //Used to find which operation to perform during next Operation

        /// <summary>
        /// The constant string for Title.
        /// </summary>
        private readonly string title = string.Empty;
        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="StartScaledAnalogOutputTrimOperation8800HR7"/> class.
        /// </summary>
        /// <param name="deviceDataConfiguration">
        /// The device data Configuration.
        /// </param>
        public StartScaledAnalogOutputTrimOperation8800HR7(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
            this.DeviceDataConfiguration = deviceDataConfiguration;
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
            // The false results come from the early returns below and from a caught exception;
            // otherwise reaching the end yields true.
            bool isStatus = true;
            try
            {
                //
                // It gets the value of trimName
                //
                this._trimName = this.OperationDefinition.Value;

                DataItem setOutputTo = this._DeviceWidget.GetItem("SetOutputTo");

                //
                // Validation of the Text of the Set Output To based on the Regex Expression.
                //
                string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                if (setOutputTo != null)
                {
                    // The pattern accepts an optional leading minus, digits, at most one
                    // current-culture decimal separator and optional trailing digits, so "-3.5"
                    // passes in an en-US culture while "1e3", ".5" and "1,000" are refused.
                    if (!Regex.IsMatch(setOutputTo.Text.Trim(), "^-{0,1}\\d+" + Regex.Escape(separator) + "{0,1}\\d*$"))
                    {

                        ProlinkMessageBox.Show(this._DeviceWidget.Context.ResourceProvider.GetString("TransmitterRejectedValue") +
                                                        "\n\n" + this.ResourceProvider.GetString(this.Device.WriteProtectionErrorMessage
                                                                                                                            .GetWriteProtectionErrorMessage()) + " \n " +
                                                                                                                            System.DateTime.Now.ToString(),
                                                                            this._DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"),
                                                                            MessageBoxButtons.OK,
                                                                            MessageBoxImage.Hand);
                        //
                        // Returns the false if not validated properly.
                        //
                        return false;
                    }

                    // This write runs only when parsing fails, in which case final is 0, so an
                    // unparsable value is written back as 0.
                    if (!float.TryParse(setOutputTo.Value.ToString(), out float final))
                    {
                        this._DeviceWidget.SetValue("SetOutputTo", final);
                    }
                }

                //
                //Checks whether the trim name is Scaled Analog Output Trim.
                //
                if (this.OperationDefinition.Value == "ScaledAnalogOutputTrim")
                {
                    // This repeats the assignment made at the top of Execute and leaves _trimName
                    // unchanged.
                    this._trimName = this.OperationDefinition.Value;    //It gets the value of Operation Definition into trimname.
                    StatusCode status;
                    // The widget name decides between the 4 mA and the 20 mA path; any other
                    // widget name takes the 20 mA path.
                    if (this._DeviceWidget.Name == "4mAScaledTrim1OutputWidget")
                    {
                        // The fixed current must be accepted before the measured level is written;
                        // a rejected fixed current ends the operation with false.
                        status = this.Start_4_MaTrim(); //It performs 4 mA Trim.
                        if (StatusCode.IsGood(status))
                        {
                            status = this.DoMaTrim4NextOperation();     //Operation are performed based on the Operation Definition.
                        }
                        else
                        {
                            return false;   //If not Matched, returns false.
                        }
                    }
                    else
                    {
                        status = this.Start_20_MaTrim();    //It performs 20 mA Trim.
                        if (StatusCode.IsGood(status))
                        {
                            status = this.DoMaTrim20NextOperation();      //Operation are performed based on the Operation Definition.
                        }
                        else
                        {
                            return false;  //If not Matched, returns false.
                        }
                    }

                    // The hot item is cleared only after both steps succeed, so a failed trim
                    // leaves the entered value pending.
                    if (StatusCode.IsGood(status))
                    {
                        //
                        //The database for the Setoutput to is updated and the Hot Item is cleared
                        //
                        var sdi = this._DeviceWidget.GetItem("SetOutputTo");
                        if (sdi != null)
                        {
                            this._DeviceWidget.SetValue("SetOutputTo", sdi.Value);
                            this._DeviceWidget.ClearHotItem("SetOutputTo");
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
                //
                //Adding the Exceptions to the Log file.
                //
                log.Error("Exception Captured while Trimming Analog Output", ex);
                isStatus = false;
            }

            //
            // Returning the Boolean to the UI.
            //
            return isStatus;
        }

        /// <summary>
        /// The method triggered the 4mA Scaled Trim.
        /// </summary>
        /// <returns>The Status Code.</returns>
        public StatusCode Start_4_MaTrim()
        {
            this._statusCode = StatusCode.Good;
            // In simulation or offline mode, or for any other trim name, nothing is written and
            // the status stays Good.
            if (!this.Device.IsFeatureEnabled("IsSimulation")
                && !this.Device.IsFeatureEnabled("IsOffline")
                && this._trimName == "ScaledAnalogOutputTrim")
            {
                this._statusCode = this.Device.Write("PVFixedCurrent", 4.0f);  //After writing, it gives the status code based on the Write Operation
                if (!StatusCode.IsGood(this._statusCode))      //Checks whether Status Code is good or not.
                {
                    var builder = new StringBuilder();
                    builder.Append(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    builder.Append("\r\n");
                    if (!string.IsNullOrEmpty(this._statusCode.Message))    //It changes the status message based on the operation.
                    {
                        string deviceLabel = this._DeviceWidget.ResourceProvider.GetString("Device") + ": ";

                        bool first = true;              //Returns Status codes based to the respective strings.
                        // Each line of the status message is a resource key that is translated
                        // separately.
                        foreach (var reason in this._statusCode.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                        {
                            builder.Append(deviceLabel);
                            builder.Append(this._DeviceWidget.ResourceProvider.GetString(reason));
                            builder.Append("\r\n");

                            if (first)
                            {
                                // After the first line the label is replaced by spaces of the same
                                // length, so following reasons line up under the first one.
                                deviceLabel = new string(' ', deviceLabel.Length);
                                first = false;
                            }
                        }
                    }
                    builder.Append(System.DateTime.Now.ToString());
                    //
                    //Display the status of the status code to the user.
                    //
                    ProlinkMessageBox.Show(builder.ToString(),
                                    this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                    MessageBoxButtons.OK,
                                    MessageBoxImage.Hand);
                    return this._statusCode;
                }
            }
            return this._statusCode;            //Returns Status code.
        }

        /// <summary>
        /// The methoud for the Second step of the 4mA Scale Trim.
        /// </summary>
        /// <returns>The result of the Status Code.</returns>
        private StatusCode DoMaTrim4NextOperation()
        {
            this._statusCode = StatusCode.Good;
            string text = string.Empty;
            object value = 0;
            var setoutput = this.DeviceDataConfiguration.GetItem("SetOutputTo");

            if (setoutput != null && setoutput.Value != null)
            {
                //Store the current value of the AnalogOutput so that we can allow the operator to increment or decrement relative to the current value.
                text = setoutput.Value.ToString();
            }

            // An empty or unparsable value leaves setoutputtovalue at 0.
            float.TryParse(text, out float setoutputtovalue);

            if (this.Device.IsFeatureEnabled("IsHart")
                && !this.Device.IsFeatureEnabled("IsSimulation")
                && !this.Device.IsFeatureEnabled("IsOffline"))
            {
                var itemValueCollection = new ItemValueCollection();      //Item ValueCollection Object
                ItemResultCollection itemResultCollection;
                DiagnosticInfoCollection diagData;
                ItemValue item = new ItemValue();
                // The low and high values come from the scaled range widget, not from this widget.
                var widget = this.Device.Context.GetWidget("SetScaledRangeOutputWidget");
                var lowoutput = widget.GetItem("SetLowOutput");
                var highoutput = widget.GetItem("SetHighOutput");

                if (lowoutput != null && highoutput != null)
                {
                    float lowoutputvalue = 0;
                    float highoutputvalue = 0;
                    if (float.TryParse(lowoutput.Value.ToString(), out lowoutputvalue) && float.TryParse(highoutput.Value.ToString(), out highoutputvalue))
                    {
                        // A zero or reversed range would divide by zero or invert the scale, so it
                        // is refused with Bad and no message.
                        if (highoutputvalue - lowoutputvalue <= 0)
                        {
                            this._statusCode = StatusCode.Bad;
                            return this._statusCode;
                        }
                        // Maps the scaled reading linearly onto 4 to 20 mA; with low 0, high 100
                        // and a reading of 25, 16 / 100 * 25 + 4 gives 8 mA.
                        value = (((16.0f / (highoutputvalue - lowoutputvalue)) * (setoutputtovalue - lowoutputvalue)) + 4.0f);
                    }
                }

                // If the range items are missing or unparsable, value stays the integer 0 and
                // nothing is written.
                if (!(value is float))
                {
                    this._statusCode = StatusCode.Bad;
                    return this._statusCode;
                }
                ItemValue params1 = new ItemValue()
                {
                    Name = "MEAS_PV_CURR_LEVEL",
                    Value = value
                };

                item = params1;
                itemValueCollection.Add(item);
                this._statusCode = this.Device.Write(
                    new OperationContext(),
                    itemValueCollection,
                    out itemResultCollection,
                    out diagData);
                if (!StatusCode.IsGood(this._statusCode))
                {
                    var builder = new StringBuilder();
                    builder.Append(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    builder.Append("\r\n");
                    if (!string.IsNullOrEmpty(this._statusCode.Message))
                    {
                        string deviceLabel = this._DeviceWidget.ResourceProvider.GetString("Device") + ": ";

                        bool first = true;
                        foreach (var reason in this._statusCode.Message.Split(
                            new string[] { "\r\n" },
                            StringSplitOptions.None))
                        {
                            builder.Append(deviceLabel);
                            builder.Append(this._DeviceWidget.ResourceProvider.GetString(reason));
                            builder.Append("\r\n");

                            if (first)
                            {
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
                    return this._statusCode;
                }
            }
            else if (setoutput != null && setoutput.Value != null)
            {
                // This branch is reached only for a simulated or offline device; a live non-HART
                // device falls through and returns Good.
                if (this.Device.IsFeatureEnabled("IsSimulation") || this.Device.IsFeatureEnabled("IsOffline"))
                {
                    var analog = this._DeviceWidget.GetValue("AnalogOutput");

                    if (analog != null)
                    {
                        var widget = this.Device.Context.GetWidget("SetScaledRangeOutputWidget");
                        var lowoutput = widget.GetItem("SetLowOutput");
                        var highoutput = widget.GetItem("SetHighOutput");

                        if (lowoutput != null && highoutput != null)
                        {
                            float lowoutputvalue = 0;
                            float highoutputvalue = 0;

                            // The non-short-circuit & runs both parses even if the first fails, so
                            // both out values are always assigned.
                            if (float.TryParse(lowoutput.Value.ToString(), out lowoutputvalue) & float.TryParse(highoutput.Value.ToString(), out highoutputvalue))
                            {
                                double upperLimit = 7;                 //Upper bound for the low output value
                                double pulseValue = 3.99999;           //Lower bound for the low output value

                                // In simulation the low output must lie in [3.99999, 7); a low of
                                // 4 passes, while 3 or 7 is refused.
                                if (!(lowoutputvalue >= pulseValue && upperLimit > lowoutputvalue))    //If the low output is out of range, we cannot proceed
                                {
                                    ProlinkMessageBox.Show(
                                        string.Format(
                                            this.ResourceProvider.GetString("ProlinkTransmitterrejected")
                                                    + "\n\n" + this.ResourceProvider
                                                                    .GetString(this.Device.WriteProtectionErrorMessage
                                                                                                            .GetWriteProtectionErrorMessage()),
                                                                                                            System.DateTime.Now,
                                                                                                            this.title,
                                                                                                            this.ResourceProvider.GetString("ScaledampTrim")),
                                                                                                            this.title,
                                                                                                            MessageBoxButtons.OK,
                                                                                                            MessageBoxImage.Hand);

                                    return StatusCode.Bad;             //Exit Operation
                                }

                                // With low 4, high 20 and a reading of 12, 16 / 16 * 8 + 4 gives
                                // 12 mA.
                                value = (((16.0f / (highoutputvalue - lowoutputvalue)) * (setoutputtovalue - lowoutputvalue)) + 4.0f);
                                this.Device.Write("AnalogOutput", value);        //The Scale Trim will be trimming Device PV. We are therefore writing to PV mA
                                return StatusCode.Good;
                            }
                        }
                    }
                    // A missing AnalogOutput value or unusable range still reports Good without
                    // writing anything.
                    return StatusCode.Good;
                }
            }
            return this._statusCode;
        }

        /// <summary>
        /// The method that starts 20 mA trim.
        /// </summary>
        /// <returns>The status code of the operation.</returns>
        private StatusCode Start_20_MaTrim()
        {
            this._statusCode = StatusCode.Good;
            // Only a live HART device is written to; otherwise the status stays Good and no
            // message appears.
            if (this.Device.IsFeatureEnabled("IsHart")
                && !this.Device.IsFeatureEnabled("IsSimulation")
                && !this.Device.IsFeatureEnabled("IsOffline"))
            {
                var itemValueCollection = new ItemValueCollection();
                ItemResultCollection itemResultCollection;
                DiagnosticInfoCollection diagData;

                ItemValue parameters = new ItemValue
                {
                    Name = "PVFixedCurrent",
                    Value = 20.0f
                };

                itemValueCollection.Add(parameters);
                this._statusCode = this.Device.Write(
                    new OperationContext(),
                    itemValueCollection,
                    out itemResultCollection,
                    out diagData);
            }

            if (!StatusCode.IsGood(this._statusCode))
            {
                var builder = new StringBuilder();
                builder.Append(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                builder.Append("\r\n");
                if (!string.IsNullOrEmpty(this._statusCode.Message))
                {
                    string deviceLabel = this._DeviceWidget.ResourceProvider.GetString("Device") + ": ";

                    bool first = true;
                    foreach (var reason in this._statusCode.Message.Split(
                        new string[] { "\r\n" },
                        StringSplitOptions.None))
                    {
                        builder.Append(deviceLabel);
                        builder.Append(this._DeviceWidget.ResourceProvider.GetString(reason));
                        builder.Append("\r\n");

                        if (first)
                        {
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
                return this._statusCode;
            }

            return this._statusCode;
        }

        /// <summary>
        /// The method that completes the 20 mA trim.
        /// </summary>
        /// <returns>The status code of the operation.</returns>
        private StatusCode DoMaTrim20NextOperation()
        {
            this._statusCode = StatusCode.Good;
            string text = string.Empty;
            object value = 0;
            var setoutput = this.DeviceDataConfiguration.GetItem("SetOutputTo");

            if (setoutput != null && setoutput.Value != null)
            {
                //Store the current value of the AnalogOutput so that we can allow the operator to increment or decrement relative to the current value.
                text = setoutput.Value.ToString();
            }

            float.TryParse(text, out float setoutputtovalue);

            if (this.Device.IsFeatureEnabled("IsHart")
                && !this.Device.IsFeatureEnabled("IsSimulation")
                && !this.Device.IsFeatureEnabled("IsOffline"))
            {
                var itemValueCollection = new ItemValueCollection();      //Item ValueCollection Object
                ItemResultCollection itemResultCollection;
                DiagnosticInfoCollection diagData;
                ItemValue item = new ItemValue();
                var widget = this.Device.Context.GetWidget("SetScaledRangeOutputWidget");
                var lowoutput = widget.GetItem("SetLowOutput");
                var highoutput = widget.GetItem("SetHighOutput");

                if ((lowoutput != null) && (highoutput != null))
                {
                    if ((lowoutput.Value != null) && (highoutput.Value != null))
                    {
                        float lowoutputvalue = 0;
                        float highoutputvalue = 0;
                        if ((float.TryParse(lowoutput.Value.ToString(), out lowoutputvalue)) && (float.TryParse(highoutput.Value.ToString(), out highoutputvalue)))
                        {
                            // A zero or reversed range would divide by zero or invert the scale,
                            // so it is refused with Bad and no message.
                            if ((highoutputvalue - lowoutputvalue) <= 0)
                            {
                                this._statusCode = StatusCode.Bad;
                                return this._statusCode;
                            }
                            // With low 0, high 50 and a reading of 50, 16 / 50 * 50 + 4 gives 20
                            // mA.
                            value = ((16.0f / (highoutputvalue - lowoutputvalue)) * (setoutputtovalue - lowoutputvalue)) + 4.0f;
                        }
                    }
                }

                // As on the 4 mA path, missing or unparsable range items write nothing.
                if (!(value is float))
                {
                    this._statusCode = StatusCode.Bad;
                    return this._statusCode;
                }
                ItemValue params1 = new ItemValue
                {
                    Name = "MEAS_PV_CURR_LEVEL_20mA",
                    Value = value
                };
                item = params1;
                itemValueCollection.Add(item);
                this._statusCode = this.Device.Write(
                    new OperationContext(),
                    itemValueCollection,
                    out itemResultCollection,
                    out diagData);
                if (!StatusCode.IsGood(this._statusCode))
                {
                    var builder = new StringBuilder();
                    builder.Append(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    builder.Append("\r\n");
                    if (!string.IsNullOrEmpty(this._statusCode.Message))
                    {
                        string deviceLabel = this._DeviceWidget.ResourceProvider.GetString("Device") + ": ";

                        bool first = true;
                        foreach (var reason in this._statusCode.Message.Split(
                            new string[] { "\r\n" },
                            StringSplitOptions.None))
                        {
                            builder.Append(deviceLabel);
                            builder.Append(this._DeviceWidget.ResourceProvider.GetString(reason));
                            builder.Append("\r\n");

                            if (first)
                            {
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
                    return this._statusCode;
                }
            }
            else if (this.Device.IsFeatureEnabled("IsSimulation") ||
                this.Device.IsFeatureEnabled("IsOffline"))
            {
                if (this._DeviceWidget.GetValue("AnalogOutput") != null)
                {
                    // In simulation the entered value is written directly when strictly between
                    // 17.99999 and 23, unlike the 4 mA path which scales it.
                    double pulseValue = 17.99999;          //Lower bound for the output value
                    double upperLimit = 23;                //Upper bound for the output value

                    if (setoutput != null)
                    {
                        double number = Convert.ToDouble(setoutput.Value);

                        if ((number > pulseValue) && (upperLimit > number))     //Proceeds only when the output value is within range
                        {
                            this.Device.Write("AnalogOutput", Convert.ToDouble(setoutput.Value));               //The Scale Trim will be trimming Device PV. We are therefore writing to PV mA
                            return StatusCode.Good;
                        }
                        else
                        {
                            ProlinkMessageBox.Show(
                                string.Format(
                                    this.ResourceProvider.GetString("ProlinkTransmitterrejected")
                                            + "\n\n" + this.ResourceProvider
                                                            .GetString(this.Device.WriteProtectionErrorMessage
                                                            .GetWriteProtectionErrorMessage()),
                                                            System.DateTime.Now,
                                                            this.title,
                                                            this.ResourceProvider.GetString("ScaledampTrim")),
                                                            this.title,
                                                            MessageBoxButtons.OK,
                                                            MessageBoxImage.Hand);

                            return StatusCode.Bad;
                        }
                    }
                }
            }
            return this._statusCode;
        }
    }
}
