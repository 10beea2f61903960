/*
 * Fixes or unfixes the tertiary milliamp output, choosing the action from the operation
 * definition's value. Execute trims and pattern-checks the TertiarySetOutputTo entry, then wraps
 * Device in a new FixMilliamp3 and sends FixMA or UnFixMA through it. An entry of exactly "0"
 * turns a fix request into an unfix. In simulation it also writes TertiaryMAOActualValue and
 * Register5590Bit4 and sets the Register5590Bit4 status control, so the screen follows the command
 * result. DisplayOutofRangeValueMessage gives the error box for out-of-range entries and rejected
 * fixes.
 */
using GALRAVIO.Device;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.MessageBox;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Windows;
using System;

namespace ProLink.DeviceUI
{
    public class FixMilliamp3Operation : OperationBase, IOperation, IDisposable
    {
        #region -   Private Member Variables   -

        /// <summary>
        /// Replaced on every Execute call with a helper over the Device current at that time, so
        /// nothing from an earlier run is reused.
        /// </summary>
        private FixMilliamp3 _fixMilliamp3;

        #endregion

        #region -   Constructors   -

        public FixMilliamp3Operation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #endregion

        #region -   Public Operations   -

        /// <summary>
        /// Same flow as the secondary output, but for the tertiary output, which has a single
        /// status bit for every device type.
        /// </summary>
        public override bool Execute()
        {
            // When the widget has no such item, the entry checks are skipped, and a fix request
            // sends no command and returns false.
            Core.Client.DataItem setTertiaryOutputToDataItem = _DeviceWidget.GetItem("TertiarySetOutputTo");
            // Read once so that both patterns below use the separator of the current culture, for
            // example "," where that is the decimal mark.
            string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            if (null != setTertiaryOutputToDataItem)
            {
                // Trimming first lets an entry such as " 4.5 " pass the pattern as "4.5", and the
                // trimmed text is stored back in the item.
                string maOutput = Convert.ToString(setTertiaryOutputToDataItem.Text);
                
                setTertiaryOutputToDataItem.Text = maOutput.Trim();

                // Same culture-dependent pattern as the secondary output. For example "4.25"
                // passes and ".5" fails.
                if (!Regex.IsMatch(setTertiaryOutputToDataItem.Text, "^-{0,1}\\d+" + Regex.Escape(decimalSeparator) + "{0,1}\\d*$"))
                {
                    //Value has been rejected. This is most likely due to write-protect. Alert the user.
                    string message = _DeviceWidget.Context.ResourceProvider.GetString("TransmitterRejectedValue") +
                        "\n\n" +
                        ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) +
                        " \n " + DateTime.Now.ToString();

                    ProlinkMessageBox.Show(message, _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);

                    // Nothing is sent to the device when the entry fails the pattern.
                    return false;
                }

                //Cover the case for one decimal value.
                if (Regex.IsMatch(setTertiaryOutputToDataItem.Text, "^[0-9]" + Regex.Escape(decimalSeparator) + "$"))
                {
                    // Only one digit followed by the separator qualifies, so "7." becomes "7.0"
                    // while "12." is left unchanged.
                    setTertiaryOutputToDataItem.Text = setTertiaryOutputToDataItem.Text + "0";
                }
            }

            _fixMilliamp3 = new FixMilliamp3(Device);

            // Stays false unless a command succeeds, so a definition value that matches neither
            // case returns false.
            bool commandSuccessful = false;
            // Stays empty until FixMA or UnFixMA fills it, and an empty status skips every
            // status-control update.
            string status = string.Empty;
            // Only FixmA3Operation and UnFixmA3Operation act. Any other value returns false.
            switch (((Core.Configuration.ElementDefinition)OperationDefinition).Value)
            {
                case "FixmA3Operation":
                    //to correct the simulator message to be near sure not same as DTM
                    if (Device.ReadValue<bool>("DiscreteBatchBatching") &&
                        Device.Identity.DeviceTypeCode == 65 &&
                        !Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
                    {
                        // This is reached only for a live, online device of type 65 whose
                        // DiscreteBatchBatching reads true, and no command is sent.
                        string message = _DeviceWidget.Context.ResourceProvider.GetString("BatchCurrrentlyInProgress");
                        ProlinkMessageBox.Show(message, _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK,
                                               MessageBoxImage.Information);
                        return false;
                    }


                    // A missing item or a null Value sends nothing. The status stays empty, so the
                    // status block below is skipped and the case ends with false.
                    if ((null != setTertiaryOutputToDataItem) && (null != setTertiaryOutputToDataItem.Value))
                    {
                        // The 0 to 24 bound is checked in simulation only and is inclusive at both
                        // ends: 24 passes, while 24.5 and -1 are refused.
                        if (Device.IsFeatureEnabled("IsSimulation"))
                        {
                            //Check that mA value is between 0.0 and 24.0.
                            if (Convert.ToDouble(setTertiaryOutputToDataItem.Value) < 0.0d || Convert.ToDouble(setTertiaryOutputToDataItem.Value) > 24.0d)
                            {
                                DisplayOutofRangeValueMessage();
                                return false;
                            }
                        }

                        // Exactly "0" unfixes the output, and the method then returns
                        // whatever UnFixMA reported.
                        if (setTertiaryOutputToDataItem.Value.ToString() == "0")
                        {
                            // The test above compares Value.ToString(), so an entry such as "0.0"
                            // or "00" goes through FixMA instead of reaching this unfix.
                            commandSuccessful = _fixMilliamp3.UnFixMA(out status);
                            if (Device.IsFeatureEnabled("IsSimulation"))
                            {
                                // Writes the value 2 into the tertiary actual-output item in
                                // simulation when the output is unfixed.
                                Device.Write("TertiaryMAOActualValue", 2);

                                if (!string.IsNullOrWhiteSpace(status))
                                {
                                    // When the control is missing, Register5590Bit4 is not written
                                    // either, because the write sits inside the lookup.
                                    var setOutputToMilliampStatus = _DeviceWidget.GetControl("Register5590Bit4") as IProLinkStatusControl;
                                    if (null != setOutputToMilliampStatus)
                                    {
                                        if (status == "Sucess")
                                        {
                                            // Only a "Sucess" status clears the bit here, and any
                                            // other status leaves it as it was. The
                                            // UnFixmA3Operation case instead writes 1 on any other
                                            // non-blank status.
                                            Device.Write("Register5590Bit4", 0);
                                            setOutputToMilliampStatus.SetStatus("False");
                                        }
                                    }
                                }
                            }

                            if (commandSuccessful)
                            {
                                setTertiaryOutputToDataItem.IsHot = false;
                            }
                            // Returning here skips the shared status block and the ClearHotItem
                            // call at the end of the case.
                            return commandSuccessful;
                        }

                        // Reached for any nonzero entry, and the item's Value, not its Text, is
                        // handed to FixMA.
                        commandSuccessful = _fixMilliamp3.FixMA(setTertiaryOutputToDataItem.Value, out status);

                        if (commandSuccessful)
                        {
                            if (Device.IsFeatureEnabled("IsSimulation"))
                            {
                                // In simulation the actual-output item takes the entered value
                                // only after the fix succeeds.
                                Device.Write("TertiaryMAOActualValue", setTertiaryOutputToDataItem.Value);
                            }
                            
                            setTertiaryOutputToDataItem.IsHot = false;
                        }
                        else
                        {
                            //Value has been rejected. This is most likely a range issue. Alert the user.
                            DisplayOutofRangeValueMessage();

                            // A rejected fix returns before the status block, so Register5590Bit4
                            // and its control keep their previous state.
                            return false;
                        }
                    }

                    // In simulation, Register5590Bit4 follows the result: 1 on "Sucess", 0 for any
                    // other non-blank status.
                    if (!string.IsNullOrWhiteSpace(status) && Device.IsFeatureEnabled("IsSimulation"))
                    {
                        // Reached only after a successful fix, since a failed fix has already
                        // returned and an unsent command leaves the status empty.
                        var setOutputToMilliampStatus = _DeviceWidget.GetControl("Register5590Bit4") as IProLinkStatusControl;
                        if (null != setOutputToMilliampStatus)
                        {
                            if (status == "Sucess")
                            {
                                Device.Write("Register5590Bit4", 1);
                                setOutputToMilliampStatus.SetStatus("True");
                            }
                            else
                            {
                                Device.Write("Register5590Bit4", 0);
                                setOutputToMilliampStatus.SetStatus("False");
                            }
                        }
                    }
                    if (commandSuccessful)
                    {
                        // Clears the hot state by item name, on top of the IsHot reset above.
                        _DeviceWidget.ClearHotItem("TertiarySetOutputTo");
                    }
                    break;
                case "UnFixmA3Operation":
                    // Unfixes without a batch check and without reading any entered value.
                    commandSuccessful = _fixMilliamp3.UnFixMA(out status);
                    // The hot item is cleared on success before any simulation update, and again
                    // in both status branches below.
                    if (commandSuccessful)
                    {
                        _DeviceWidget.ClearHotItem("TertiarySetOutputTo");
                    }
                    if (Device.IsFeatureEnabled("IsSimulation"))
                    {
                        // Written before the status is examined, so the value 2 is stored whatever
                        // UnFixMA reports.
                        Device.Write("TertiaryMAOActualValue", 2);

                        if (!string.IsNullOrWhiteSpace(status))
                        {
                            var setOutputToMilliampStatus = _DeviceWidget.GetControl("Register5590Bit4") as IProLinkStatusControl;
                            if (null != setOutputToMilliampStatus)
                            {
                                // A status other than "Sucess" leaves the bit marked fixed, and
                                // the hot item is cleared either way.
                                if (status == "Sucess")
                                {
                                    Device.Write("Register5590Bit4", 0);
                                    setOutputToMilliampStatus.SetStatus("False");
                                    _DeviceWidget.ClearHotItem("TertiarySetOutputTo");
                                }
                                else
                                {
                                    Device.Write("Register5590Bit4", 1);
                                    setOutputToMilliampStatus.SetStatus("True");
                                    _DeviceWidget.ClearHotItem("TertiarySetOutputTo");
                                }
                            }
                        }
                    }
                    return commandSuccessful;
            }

            // Reached through the fix case's break, or with false when the definition value
            // matches neither case.
            return commandSuccessful;
        }

        #endregion

        /// <summary>
        /// Called both for a simulated entry outside 0 to 24 and for every rejected FixMA, so one
        /// box covers range and device rejections.
        /// </summary>
        public void DisplayOutofRangeValueMessage()
        {
            StringBuilder message = new StringBuilder();
            // The two resource strings are joined with a CRLF, so the out-of-range text shows
            // above the rejection text.
            message.Append(_DeviceWidget.ResourceProvider.GetString("outofrange"));
            message.Append("\r\n");
            message.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
            ProlinkMessageBox.Show(message.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
        }

    }
}
