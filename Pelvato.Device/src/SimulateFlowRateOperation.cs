/*
 * Validates the simulated flow values entered on a screen and sends them to the device in one
 * batch write. Execute first reads the flow-type and unit-type selections from other widgets in
 * the device context, falling back to the Task7 widgets when the first ones are absent. It then
 * takes one of two paths: the fixed-flow path, where minimum and maximum get the same value and
 * ramp time is 0, or the ramping path, with separate minimum, maximum and ramp time. Each path
 * checks text with InputValidation, then range, writes the simulation items, and finally writes
 * the widget's pending hot items. Any rejection shows a message and returns false.
 */
namespace Pelvato.Device
{
    using System;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.DeviceUI;
    using ProLink.MessageBox;

    /// <summary>
    /// This class is designed to simulate flow rate
    /// </summary>
    internal class SimulateFlowRateOperation : PropertyGridWriteHotItemsOperation
    {
        /// <summary>
        /// Initializes a new instance of the SimulateFlowRateOperation class.
        /// </summary>
        /// <param name="DeviceDataConfiguration">DeviceDataConfiguration</param>
        public SimulateFlowRateOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        /// <summary>
        /// Overridden method
        /// </summary>
        /// <returns>true if success.</returns>
        public override bool Execute()
        {
            // Hot items are read before anything is written. Their count later decides whether
            // WriteHotItems runs after the simulation write.
            ItemValueCollection hotItems = this._DeviceWidget.GetHotItems();
            DataItem flowPercentUnitConfighotItem = null; // Flow Units selection on the Simulate Flow Screen
            DataItem flowVariableConfighotItem = null; // Flow Rate selection on the Simulate Flow Screen
            bool simulateKey;

            // Getting the corresponding object of the Flow Unit widget on the Simulate Flow Screen from Context
            IDeviceWidget simulationUnitWidgetContext = this.Device.Context.GetWidget("SimulationUnitType_CW");
            // The plain unit widget takes precedence. The Task7 widget is used only when the plain
            // one is not in the context.
            IDeviceWidget task7simulationUnitWidgetContext = this.Device.Context.GetWidget("Task7SimulationUnitType_CW");

            if (simulationUnitWidgetContext != null)
            {
                flowPercentUnitConfighotItem = simulationUnitWidgetContext.GetItem("PercentageUnit");
            }
            else if (task7simulationUnitWidgetContext != null)
            {
                flowPercentUnitConfighotItem = task7simulationUnitWidgetContext.GetItem("PercentageUnit");
            }

            // Getting the corresponding object of the Flow Rate widget on the Simulate Flow Screen from Context
            IDeviceWidget flowVariableConfighotItemDevice = this.Device.Context.GetWidget("SimulationType_CW");
            // Same precedence as for the unit widget: FixedFlow comes from the Task7 widget only
            // when SimulationType_CW is absent.
            IDeviceWidget task7flowVariableConfighotItemDevice = this.Device.Context.GetWidget("Task7SimulationType_CW");

            if (flowVariableConfighotItemDevice != null)
            {
               flowVariableConfighotItem = flowVariableConfighotItemDevice.GetItem("FixedFlow");
            }
            else if (task7flowVariableConfighotItemDevice != null)
            {
                flowVariableConfighotItem = task7flowVariableConfighotItemDevice.GetItem("FixedFlow");
            }

            ushort simulationUnitLocal = 0;

            // To hold widget value of SimulationFlow_Screen
            float simulationFlowLocal = 0;
            // The fixed-flow path never sets the maximum or the ramp time, so it writes a ramp
            // time of 0. The ramping path assigns both before writing.
            float simulationMaximumFlowLocal = 0;
            float simulationRampTimeValue = 0;
            // A true FixedFlow selection sends one constant value. Otherwise the else branch reads
            // minimum, maximum and ramp time.
            if (Convert.ToBoolean(flowVariableConfighotItem.Value))
            {
                // A true PercentageUnit selection bounds the entry by SensorUpperLimit and sends
                // unit code 57. Otherwise the entry is bounded by simUpperLimitPV and sent with
                // the code read from PVUnitsCode.
                if (Convert.ToBoolean(flowPercentUnitConfighotItem.Value))
                {
                    // On clicking next we will take the value from SimulationFlowmin_Screen
                    DataItem simulationFlowUserValue = this._DeviceWidget.GetItem("SimulationFlowmin_Screen");
                    DataItem maxFlowValue = this._DeviceWidget.GetItem("SensorUpperLimit");

                    // Checking syntax of the user input
                    if (!this.InputValidation(simulationFlowUserValue, "InvalidPercentageFlowOutofRange"))
                    {
                        return false;
                    }

                    // Syntax was checked on UserValue, but the number sent is parsed from Value. A
                    // failed parse leaves 0 with simulateKey false, which the range check then
                    // rejects.
                    simulateKey = float.TryParse(simulationFlowUserValue.Value.ToString(), out simulationFlowLocal);
                    simulationUnitLocal = 57;

                    // The accepted range is 0 to the upper limit inclusive. With SensorUpperLimit
                    // at 100, an entry of 100 passes, while 100.5 or -1 shows
                    // PercentageFlowOutofRange.
                    if ((simulationFlowLocal > Convert.ToDouble(maxFlowValue.Value)) || (simulationFlowLocal < 0) || (!simulateKey))
                    {
                       ProlinkMessageBox.Show(this.Device.ResourceProvider.GetString("PercentageFlowOutofRange"), this.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Exclamation);
                       return false;
                    }
                }
                else
                {
                    DataItem pvunitscode = this._DeviceWidget.GetItem("PVUnitsCode");
                    DataItem simUserValue = this._DeviceWidget.GetItem("SimulationFlowmin_Screen");
                    DataItem simPVUpperLimit = this._DeviceWidget.GetItem("simUpperLimitPV");

                    if (!this.InputValidation(simUserValue, "InvalidPercentageFlowOutofRange"))
                    {
                        return false;
                    }

                    simulateKey = float.TryParse(simUserValue.Value.ToString(), out simulationFlowLocal);
                    if ((simulationFlowLocal > Convert.ToDouble(simPVUpperLimit.Value)) || (simulationFlowLocal < 0) || (!simulateKey))
                    {
                        ProlinkMessageBox.Show(this.Device.ResourceProvider.GetString("FlowValueOutofRange"), this.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Exclamation);
                        return false;
                    }

                    simulationUnitLocal = Convert.ToUInt16(pvunitscode.Value);
                }

               // Five items go into one write call, in this order: SimulationEnable set to 1,
               // units, minimum, maximum and ramp time.
               ItemValueCollection simWritevalues = new ItemValueCollection();
               ItemResultCollection failures = null;
               DiagnosticInfoCollection diagnostics = null;

                // We will write SimulationFlowmin_Screen value to SimulationFlowmin value because
               // we want to send same flow value forever.
               ItemValue itemValue = new ItemValue
               {
                   Name = "SimulationEnable",
                   Value = 1
               };
               simWritevalues.Add(itemValue);

                itemValue = new ItemValue
                {
                    Name = "simulation_units",
                    Value = simulationUnitLocal
                };
                simWritevalues.Add(itemValue);

                itemValue = new ItemValue
                {
                    Name = "SimulationFlowmin",
                    Value = simulationFlowLocal
                };
                simWritevalues.Add(itemValue);

               // Maximum gets the same value as minimum, so an entry of 40 writes 40 to both,
               // together with a ramp time of 0.
               itemValue = new ItemValue
               {
                   Name = "SimulationFlowmax",
                   Value = simulationFlowLocal
               };
               simWritevalues.Add(itemValue);

               itemValue = new ItemValue
               {
                   Name = "SimulationRampTime",
                   Value = simulationRampTimeValue
               };
               simWritevalues.Add(itemValue);

               // The failures and diagnostics outputs are not inspected. Only the returned status
               // decides what happens next.
               var result = this.Device.Write(new OperationContext(), simWritevalues, out failures, out diagnostics);

                // Hot items are written only after a good simulation write and only when some are
                // pending. If DeathByStupidity returns false, Execute stops with false even though
                // the simulation values have already been sent.
                if (StatusCode.IsGood(result) && hotItems.Count > 0)
                {
                    if (!this.DeathByStupidity())
                    {
                        return false;
                    }

                    // The hot item status replaces the simulation status, so the check below
                    // reports whichever write ran last.
                    result = this._DeviceWidget.WriteHotItems();
                }

                if (!StatusCode.IsGood(result))
                {
                    StringBuilder message = new StringBuilder();
                    message.Append(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    message.Append("\r\n");
                    if (!string.IsNullOrEmpty(result.Message))
                    {
                        string prefix = this._DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        bool first = true;
                        // Each line of the status message is looked up as a resource key. The
                        // first line is shown after the localized Device label, and later lines
                        // are indented by spaces of the same width.
                        foreach (string line in result.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                        {
                            message.Append(prefix);
                            message.Append(this._DeviceWidget.ResourceProvider.GetString(line));
                            message.Append("\r\n");
                            if (first)
                            {
                                prefix = new string(' ', prefix.Length);
                                first = false;
                            }
                        }
                    }

                    // The local time ends the message before the error dialog is shown and Execute
                    // returns false.
                    message.Append(DateTime.Now.ToString());
                    ProlinkMessageBox.Show(message.ToString(), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                    return false;
                }
            }
            else
            {
                DataItem simulationMaxUserValue;
                DataItem simulationMiniFlowUserValue;
                DataItem rampTime;
                DataItem maxFlowValue;

                // The unit choice works as on the fixed-flow path, but minimum, maximum and ramp
                // time are each validated in that order. The first failure stops Execute with its
                // own message.
                if (Convert.ToBoolean(flowPercentUnitConfighotItem.Value))
                {
                    // On clicking next we will take the minimum flow, maximum flow and ramp time values from the screen.
                    rampTime = this._DeviceWidget.GetItem("SimulationRampTime_Screen");
                    simulationMiniFlowUserValue = this._DeviceWidget.GetItem("SimulationFlowmin_Screen");
                    maxFlowValue = this._DeviceWidget.GetItem("SensorUpperLimit");

                    if (!this.InputValidation(simulationMiniFlowUserValue, "InvalidMinimumFlowValueOutofRange"))
                    {
                        return false;
                    }

                    simulateKey = float.TryParse(simulationMiniFlowUserValue.Value.ToString(), out simulationFlowLocal);
                    simulationUnitLocal = 57;
                    // Minimum must lie between 0 and SensorUpperLimit inclusive.
                    if ((simulationFlowLocal > Convert.ToDouble(maxFlowValue.Value)) || (simulationFlowLocal < 0) || (!simulateKey))
                    {
                        ProlinkMessageBox.Show(this.Device.ResourceProvider.GetString("MinimumFlowValueOutofRange"), this.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Exclamation);
                        return false;
                    }

                    simulationMaxUserValue = this._DeviceWidget.GetItem("SimulationFlowmax_Screen");
                    if (!this.InputValidation(simulationMaxUserValue, "InvalidMaximumFlowValueOutofRange"))
                    {
                        return false;
                    }

                    simulateKey = float.TryParse(simulationMaxUserValue.Value.ToString(), out simulationMaximumFlowLocal);
                    DataItem maxFlow = this._DeviceWidget.GetItem("SensorUpperLimit");
                    // Maximum must be no less than minimum and no more than the limit. With a
                    // limit of 100 and a minimum of 20, a maximum of 10 or 120 shows
                    // MaximumFlowValueOutofRange, while 20 is accepted. No separate zero check is
                    // needed because minimum is already at least 0.
                    if ((simulationMaximumFlowLocal < simulationFlowLocal) || (simulationMaximumFlowLocal > Convert.ToSingle(maxFlow.Value)) || !simulateKey)
                    {
                        ProlinkMessageBox.Show(this.Device.ResourceProvider.GetString("MaximumFlowValueOutofRange"), this.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Exclamation);
                        return false;
                    }

                    if (!this.InputValidation(rampTime, "InvalidRampValue"))
                    {
                        return false;
                    }

                    // Ramp time passes only the syntax check in InputValidation; no range is
                    // applied to it here.
                    simulationRampTimeValue = Convert.ToSingle(rampTime.Value);
                }
                else
                {
                    DataItem pvunitscode = this._DeviceWidget.GetItem("PVUnitsCode");
                    rampTime = this._DeviceWidget.GetItem("SimulationRampTime_Screen");
                    simulationMiniFlowUserValue = this._DeviceWidget.GetItem("SimulationFlowmin_Screen");
                    if (!this.InputValidation(simulationMiniFlowUserValue, "InvalidMinimumFlowValueOutofRange"))
                    {
                        return false;
                    }

                    simulateKey = float.TryParse(simulationMiniFlowUserValue.Value.ToString(), out simulationFlowLocal);
                    DataItem simUpperLimitPV = this._DeviceWidget.GetItem("simUpperLimitPV");
                    if ((simulationFlowLocal > Convert.ToDouble(simUpperLimitPV.Value)) || (simulationFlowLocal < 0) || (!simulateKey))
                    {
                        ProlinkMessageBox.Show(this.Device.ResourceProvider.GetString("MinimumFlowValueOutofRange"), this.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Exclamation);
                        return false;
                    }

                    simulationMaxUserValue = this._DeviceWidget.GetItem("SimulationFlowmax_Screen");
                    if (!this.InputValidation(simulationMaxUserValue, "InvalidMaximumFlowValueOutofRange"))
                    {
                        return false;
                    }

                    simulateKey = float.TryParse(simulationMaxUserValue.Value.ToString(), out simulationMaximumFlowLocal);
                    if ((simulationMaximumFlowLocal < simulationFlowLocal) || (simulationMaximumFlowLocal > Convert.ToSingle(simUpperLimitPV.Value)) || !simulateKey)
                    {
                        ProlinkMessageBox.Show(this.Device.ResourceProvider.GetString("MaximumFlowValueOutofRange"), this.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Exclamation);
                        return false;
                    }

                    // In the PV-unit branch, the unit code is read after both flow limits pass and
                    // before the ramp time is checked.
                    simulationUnitLocal = Convert.ToUInt16(pvunitscode.Value);

                    if (!this.InputValidation(rampTime, "InvalidRampValue"))
                    {
                        return false;
                    }

                    simulationRampTimeValue = Convert.ToSingle(rampTime.Value);
                }

               ItemValueCollection simWritevalues = new ItemValueCollection();
               ItemResultCollection failures = null;
               DiagnosticInfoCollection diagnostics = null;

               ItemValue itemValue = new ItemValue
               {
                   Name = "SimulationEnable",
                   Value = 1
               };
               simWritevalues.Add(itemValue);

               itemValue = new ItemValue
                {
                    Name = "simulation_units",
                    Value = simulationUnitLocal
                };
                simWritevalues.Add(itemValue);

                itemValue = new ItemValue
                {
                    Name = "SimulationFlowmin",
                    Value = simulationFlowLocal
                };
                simWritevalues.Add(itemValue);

                itemValue = new ItemValue
                {
                    Name = "SimulationFlowmax",
                    Value = simulationMaximumFlowLocal
                };
                simWritevalues.Add(itemValue);

                itemValue = new ItemValue
                {
                    Name = "SimulationRampTime",
                    Value = simulationRampTimeValue
                };
                simWritevalues.Add(itemValue);

               // This is the same five-item write as on the fixed-flow path, but with distinct
               // minimum and maximum values and the entered ramp time.
               var result = this.Device.Write(new OperationContext(), simWritevalues, out failures, out diagnostics);

                // As on the fixed-flow path, hot items are written only when the simulation write
                // succeeded, and only when there are pending hot items.
                if (StatusCode.IsGood(result) && hotItems.Count > 0)
                {
                    if (!this.DeathByStupidity())
                    {
                        return false;
                    }

                    result = this._DeviceWidget.WriteHotItems();
                }

                if (!StatusCode.IsGood(result))
                {
                    // Here the dialog shows the device's write-protection message rather than the
                    // lines of the status text.
                    ProlinkMessageBox.Show(
                        this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") +
                        "\n\n" + this.ResourceProvider.GetString(this.Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " +
                        DateTime.Now.ToString(), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);

                    return false;
                }
            }

            // Reached only when every write in the chosen path reported a good status.
            return true;
        }

        /// <summary>
        /// Method to validate user input for SimulationFlow_Screen
        /// </summary>
        /// <param name="simulationFlowUserValue">Flow value</param>
        /// <param name="messageString">Resource String key</param>
        /// <returns>true if input is valid for SimulationFlow_Screen</returns>
        public bool InputValidation(DataItem simulationFlowUserValue, string messageString)
        {
            // A missing item or a null UserValue counts as valid and shows no message.
            if (simulationFlowUserValue != null)
            {
                if (simulationFlowUserValue.UserValue != null)
                {
                    // The text is trimmed and commas become dots before matching. The pattern
                    // takes an optional sign, then digits with an optional decimal part that needs
                    // at least one digit after the point, then an optional exponent. So "12,5",
                    // ".5" and "1e3" pass, while "5." and "abc" show the given message.
                    if (!Regex.IsMatch(Convert.ToString(simulationFlowUserValue.UserValue).Trim().Replace(",", "."), @"^[-+]?[0-9]*\.?[0-9]+([eE][-+]?[0-9]+)?$"))
                    {
                        ProlinkMessageBox.Show(this.Device.ResourceProvider.GetString(messageString), this.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Exclamation);

                        return false;
                    }
                }
            }

            return true;
        }
    }
}
