/*
 * Fixes or releases the secondary milliamp output of the connected device, choosing the action
 * from the operation definition's value. Execute first trims the SetOutputTo text and checks it
 * against the current culture's number format. It then builds a FixMilliamp2 on the device and
 * calls FixMA or UnFixMA on it. In simulation it also writes the actual output item and updates a
 * fixed-status indicator, either the 3_SecondaryMaOutputFixed or the Register5588Bit2 control
 * depending on the device type code. Failures reach the user as message boxes and a false return,
 * and successful writes clear the hot state of SetOutputTo.
 */
using GALRAVIO.Device;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.MessageBox;
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Globalization;

namespace ProLink.DeviceUI
{
    public class FixMilliamp2Operation : OperationBase, IOperation, IDisposable
    {
        #region -   Private Member Variables   -

        /// <summary>
        /// Created anew on each Execute call and bound to the current Device.
        /// </summary>
        private FixMilliamp2 _fixMilliamp2;

        #endregion

        #region -   Constructors   -

        public FixMilliamp2Operation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #endregion

        #region -   Public Operations   -

        public override bool Execute()
        {
            // May be null when the widget has no SetOutputTo item; the text checks are then
            // skipped, the fix case returns false without writing, and the unfix case still runs.
            Core.Client.DataItem setOutputToDataItem = _DeviceWidget.GetItem("SetOutputTo");

            // The pattern below is built from this separator, so under a culture that uses a comma
            // "4,5" is accepted and "4.5" is rejected.
            string decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

            if (null != setOutputToDataItem)
            {
                string maOutput = Convert.ToString(setOutputToDataItem.Text);

                setOutputToDataItem.Text = maOutput.Trim();

                // Accepts an optional minus sign, at least one digit, at most one separator and
                // any trailing digits: with "." as separator, "12", "-3.5" and "4." pass, while
                // "", ".5" and "1.2.3" fail. This check runs before the switch, so invalid text
                // also blocks the unfix operation.
                if (!Regex.IsMatch(setOutputToDataItem.Text, "^-{0,1}\\d+" + Regex.Escape(decimalSeparator) + "{0,1}\\d*$"))
                {
                    //Value has been rejected. This is most likely due to write-protect. Alert the user.
                    string message = _DeviceWidget.Context.ResourceProvider.GetString("TransmitterRejectedValue") +
                        "\n\n" +
                        ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) +
                        " \n " + DateTime.Now.ToString();

                    // The message joins the rejected-value text, the write-protection error text
                    // and the current local time, and false is returned once the box is closed.
                    ProlinkMessageBox.Show(message, _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);

                    return false;
                }

                //Cover the case for one decimal value.
                if (Regex.IsMatch(setOutputToDataItem.Text, "^[0-9]" + Regex.Escape(decimalSeparator) + "$"))
                {
                    // Only text of exactly one digit followed by the separator is padded: "4."
                    // becomes "4.0", while "12." does not match the pattern and is left as it is.
                    setOutputToDataItem.Text = setOutputToDataItem.Text + "0";
                }
            }

            _fixMilliamp2 = new FixMilliamp2(Device);

            if (null == _fixMilliamp2)
            {
                return false;
            }

            // Both start in their failure state, so a fix attempt with no value to write ends with
            // false, and an empty status skips every indicator update.
            bool commandSuccessful = false;
            string status = string.Empty;

            // The definition's Value string picks the action.
            switch (((Core.Configuration.ElementDefinition)OperationDefinition).Value)
            {
                case "FixmA2Operation":
                    //to correct the simulator message to be near sure not same as DTM
                    if (Device.ReadValue<bool>("DiscreteBatchBatching") &&
                        Device.Identity.DeviceTypeCode == 65 &&
                        !Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
                    {
                        // Reached only when DiscreteBatchBatching reads true on a device of type
                        // code 65 that is neither simulated nor offline; the user is told a batch
                        // is running and nothing is written.
                        string message = _DeviceWidget.Context.ResourceProvider.GetString("BatchCurrrentlyInProgress");
                        ProlinkMessageBox.Show(message, _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK,
                                               MessageBoxImage.Information);
                        return false;
                    }


                    // Without a value nothing is fixed; control passes to the status block, where
                    // the empty status skips every update, and the case breaks with false.
                    if (null != setOutputToDataItem && null != setOutputToDataItem.Value)
                    {
                        if (Device.IsFeatureEnabled("IsSimulation"))
                        {
                            //Check that mA value is between 0.0 and 24.0.
                            if (Convert.ToDouble(setOutputToDataItem.Value) < 0.0d || Convert.ToDouble(setOutputToDataItem.Value) > 24.0d)
                            {
                                // The 0 to 24 range is checked here only in simulation; on a live
                                // device the value goes straight to FixMA, and a failed call shows
                                // this same message unless write protection is enabled.
                                DisplayOutofRangeValueMessage();
                                return false;
                            }
                        }

                        // Only a value whose string form is exactly "0" releases the fixed output
                        // instead of fixing it at zero; this branch returns on its own, without
                        // reaching the status block or ClearHotItem below.
                        if (setOutputToDataItem.Value.ToString() == "0")
                        {
                            commandSuccessful = _fixMilliamp2.UnFixMA(out status);

                            if (Device.IsFeatureEnabled("IsSimulation"))
                            {
                                //Simulator to update process mode to normal when user unfix the mA by entering a zero value
                                Device.Write("SecondarymAOutputActual", 2);

                                // The indicator is only updated when UnFixMA returns a non-empty
                                // status, and only "Sucess" clears it; any other status leaves it
                                // unchanged.
                                if (!string.IsNullOrWhiteSpace(status))
                                {
                                    //To cater for the new DevCode HR323, DVC 6013
                                    if (Device.Identity.DeviceTypeCode != 70
                                         && Device.Identity.DeviceTypeCode != 73
                                         && Device.Identity.DeviceTypeCode != 74
                                         && Device.Identity.DeviceTypeCode != 78
                                         && Device.Identity.DeviceTypeCode != 76
                                         && Device.Identity.DeviceTypeCode != 82
                                         && Device.Identity.DeviceTypeCode != 75
                                         && Device.Identity.DeviceTypeCode != 71)
                                    {
                                        // For type codes outside the listed set the fixed flag is
                                        // the 3_SecondaryMaOutputFixed item, written as a bool;
                                        // the listed codes use Register5588Bit2, written as 0 or
                                        // 1, in the else branch.
                                        var setOutputToMilliampStatus = _DeviceWidget.GetControl("3_SecondaryMaOutputFixed") as IProLinkStatusControl;
                                        if (null != setOutputToMilliampStatus)
                                        {
                                            // This update needs the status to equal the exact
                                            // literal "Sucess", so the comparison depends on the
                                            // status text that FixMilliamp2 reports.
                                            if (status == "Sucess")
                                            {
                                                // The item written here and the control updated
                                                // are both
                                                // 3_SecondaryMaOutputFixed.
                                                Device.Write("3_SecondaryMaOutputFixed", false);
                                                setOutputToMilliampStatus.SetStatus("False");
                                            }
                                        }
                                    }
                                    else
                                    {
                                        var setOutputToMilliampStatus = _DeviceWidget.GetControl("Register5588Bit2") as IProLinkStatusControl;
                                        if (null != setOutputToMilliampStatus)
                                        {
                                            if (status == "Sucess")
                                            {
                                                Device.Write("Register5588Bit2", 0);
                                                setOutputToMilliampStatus.SetStatus("False");
                                            }
                                        }
                                    }
                                }
                            }

                            if (commandSuccessful)
                            {
                                // IsHot is cleared only after a successful unfix; a failed unfix
                                // returns false and leaves the item hot.
                                setOutputToDataItem.IsHot = false;
                            }
                            return commandSuccessful;
                        }

                        // Any value other than "0" is sent to the device as the fixed output
                        // level, and status receives the call's status text for the indicator
                        // update below.
                        commandSuccessful = _fixMilliamp2.FixMA(setOutputToDataItem.Value, out status);

                        if (commandSuccessful)
                        {
                            if (Device.IsFeatureEnabled("IsSimulation"))
                            {
                                // In simulation the actual-output item is also written with the
                                // same level.
                                Device.Write("SecondarymAOutputActual", setOutputToDataItem.Value);
                            }
                            
                            setOutputToDataItem.IsHot = false;
                        }
                        else
                        {
                            // A rejected fix shows the write-protection message when protection is
                            // enabled and the out-of-range message otherwise, then returns false
                            // before the status block.
                            if (Device.WriteProtectionErrorMessage.IsWriteProtectionEnabled)
                            {
                                //Value has been rejected. This is most likely due to write-protect. Alert the user.
                                string message = _DeviceWidget.Context.ResourceProvider.GetString("TransmitterRejectedValue") +
                                    "\n\n" +
                                    ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) +
                                    " \n  \n " + DateTime.Now.ToString();

                                ProlinkMessageBox.Show(message, _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                            }
                            else
                            {
                                DisplayOutofRangeValueMessage();
                            }
                            return false;
                        }
                    }

                    // Reached after a successful fix or when there was no value. In simulation a
                    // non-empty status sets the indicator to fixed on "Sucess" and to not fixed
                    // for any other status.
                    if (!string.IsNullOrWhiteSpace(status) && Device.IsFeatureEnabled("IsSimulation"))
                    {
                        //To cater for the new DevCode HR323, DVC 6013
                        if (Device.Identity.DeviceTypeCode != 70
                                     && Device.Identity.DeviceTypeCode != 73
                                     && Device.Identity.DeviceTypeCode != 74
                                     && Device.Identity.DeviceTypeCode != 78
                                     && Device.Identity.DeviceTypeCode != 76
                                     && Device.Identity.DeviceTypeCode != 82
                                     && Device.Identity.DeviceTypeCode != 75
                                     && Device.Identity.DeviceTypeCode != 71)
                        {
                            var setOutputToMilliampStatus = _DeviceWidget.GetControl("3_SecondaryMaOutputFixed") as IProLinkStatusControl;
                            if (null != setOutputToMilliampStatus)
                            {
                                if (status == "Sucess")
                                {
                                    Device.Write("3_SecondaryMaOutputFixed", true);
                                    setOutputToMilliampStatus.SetStatus("True");
                                }
                                else
                                {
                                    Device.Write("3_SecondaryMaOutputFixed", false);
                                    setOutputToMilliampStatus.SetStatus("False");
                                }
                            }
                        }
                        else
                        {
                            if (Device.IsFeatureEnabled("IsSimulation"))
                            {
                                var setOutputToMilliampStatus = _DeviceWidget.GetControl("Register5588Bit2") as IProLinkStatusControl;
                                if (null != setOutputToMilliampStatus)
                                {
                                    if (status == "Sucess")
                                    {
                                        Device.Write("Register5588Bit2", 1);
                                        setOutputToMilliampStatus.SetStatus("True");
                                    }
                                    else
                                    {
                                        Device.Write("Register5588Bit2", 0);
                                        setOutputToMilliampStatus.SetStatus("False");
                                    }
                                }
                            }
                        }
                    }
                    // Clears the hot state through the widget as well as through the IsHot flag
                    // already cleared on the item.
                    if (commandSuccessful)
                    {
                        _DeviceWidget.ClearHotItem("SetOutputTo");
                    }
                    // Leads to the final return, which reports commandSuccessful.
                    break;
                // Releases the fixed output without the batch check or the range check, although
                // the text check at the top of Execute has already run.
                case "UnFixmA2Operation":
                    commandSuccessful = _fixMilliamp2.UnFixMA(out status);
                    if (commandSuccessful)
                    {
                        _DeviceWidget.ClearHotItem("SetOutputTo");
                    }
                    // In simulation the actual output is written as in the zero-value path, and
                    // the indicator follows the status: "Sucess" marks it not fixed, and any other
                    // non-empty status marks it fixed.
                    if (Device.IsFeatureEnabled("IsSimulation"))
                    {
                        //Simulator to update process mode to normal when user unfix the mA
                        Device.Write("SecondarymAOutputActual", 2);

                        if (!string.IsNullOrWhiteSpace(status))
                        {
                            //To cater for the new DevCode HR323, DVC 6013
                            if (Device.Identity.DeviceTypeCode != 70
                                         && Device.Identity.DeviceTypeCode != 73
                                         && Device.Identity.DeviceTypeCode != 74
                                         && Device.Identity.DeviceTypeCode != 78
                                         && Device.Identity.DeviceTypeCode != 76
                                         && Device.Identity.DeviceTypeCode != 82
                                         && Device.Identity.DeviceTypeCode != 75
                                         && Device.Identity.DeviceTypeCode != 71)
                            {
                                var setOutputToMilliampStatus = _DeviceWidget.GetControl("3_SecondaryMaOutputFixed") as IProLinkStatusControl;
                                if (null != setOutputToMilliampStatus)
                                {
                                    if (status == "Sucess")
                                    {
                                        Device.Write("3_SecondaryMaOutputFixed", false);
                                        setOutputToMilliampStatus.SetStatus("False");
                                        // Only this branch clears the hot item again, even when
                                        // the unfix failed; the Register5588Bit2 branch does not,
                                        // so SetOutputTo stays hot there after a failed UnFixMA.
                                        _DeviceWidget.ClearHotItem("SetOutputTo");
                                    }
                                    else
                                    {
                                        Device.Write("3_SecondaryMaOutputFixed", true);
                                        setOutputToMilliampStatus.SetStatus("True");
                                        _DeviceWidget.ClearHotItem("SetOutputTo");
                                    }
                                }
                            }
                            else
                            {
                                var setOutputToMilliampStatus = _DeviceWidget.GetControl("Register5588Bit2") as IProLinkStatusControl;
                                if (null != setOutputToMilliampStatus)
                                {
                                    if (status == "Sucess")
                                    {
                                        Device.Write("Register5588Bit2", 0);
                                        setOutputToMilliampStatus.SetStatus("False");
                                    }
                                    else
                                    {
                                        Device.Write("Register5588Bit2", 1);
                                        setOutputToMilliampStatus.SetStatus("True");
                                    }
                                }

                            }
                        }
                    }
                    return commandSuccessful;
            }

            // Reached after the fix case breaks, or when the operation value matches neither case,
            // in which situation commandSuccessful is still false.
            return commandSuccessful;
        }
        #endregion

        /// <summary>
        /// Shows one error box with the out-of-range text and the rejected-value text on separate
        /// lines, taken from the widget's resource provider; Execute calls it on the simulation
        /// range check and when a fix is rejected without write protection.
        /// </summary>
        public void DisplayOutofRangeValueMessage()
        {
            StringBuilder message = new StringBuilder();
            message.Append(_DeviceWidget.ResourceProvider.GetString("outofrange"));
            message.Append("\r\n");
            message.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
            ProlinkMessageBox.Show(message.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
        }

    }
}
