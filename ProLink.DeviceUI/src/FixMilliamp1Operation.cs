/*
 * Validates output values typed into the device widget, then has a FixMilliamp1 helper fix the
 * output at a value or release it, depending on the operation name and the device's type code.
 * Execute first checks the entered text against the current culture's decimal separator. It then
 * branches by operation and type code: codes 58 and 7 have their own paths, and codes 70, 71, 75,
 * 76, 79 and 82 report through a different status control. After each device call, an errorStatus
 * string decides whether a status control shows "True" or "False", and that status counts as
 * success only when it is exactly "Sucess". In simulation mode the same state is also written back
 * into device values, and rejections end with a ProlinkMessageBox and a false return.
 */
#region Using...
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.MessageBox;
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
#endregion Using...

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation that ties one device widget to the fix and release actions; its only state of its
    /// own is the FixMilliamp1 instance that Execute creates.
    /// </summary>
    public class FixMilliamp1Operation : OperationBase
    {
        /// <summary>
        /// Replaced on every Execute call that passes the text checks, so no helper state from an
        /// earlier run is reused through this field.
        /// </summary>
        FixMilliamp1 _fixMilliamp1;

        /// <summary>
        /// Adds no state; the widget goes to the base class, and _DeviceWidget, Device,
        /// OperationDefinition and ResourceProvider used below come through it.
        /// </summary>
        public FixMilliamp1Operation(Core.Client.IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }


        /// <summary>
        /// Returns false after rejected input, a refused device call or an unknown operation name.
        /// Type code 7 returns true even though no fix is sent. The text checks run before any
        /// device call, so text that fails them never reaches FixMilliamp1.
        /// </summary>
        public override bool Execute()
        {
            // The separator comes from the current culture, so the pattern accepts "12.5" under a
            // dot culture and "12,5" under a comma culture, but not both.
            string nfiHost = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // Set-point item used by every type code except 58; it may be absent from the widget,
            // so later uses guard it against null.
            DataItem SetOutputTo = _DeviceWidget.GetItem("SetOutputTo");

            if (SetOutputTo != null)
            {
                // The trimmed text is written back into the item, so the stored text loses its
                // surrounding spaces before it is matched and read later.
                SetOutputTo.Text = SetOutputTo.Text.Trim();
                // The pattern allows an optional minus, one or more digits, at most one separator
                // and any digits after it. With "." as separator, "-4", "12.5" and "12." pass,
                // while ".5", "1e3" and "12,5" fail.
                if (!Regex.IsMatch(SetOutputTo.Text, "^-{0,1}\\d+" + Regex.Escape(nfiHost) + @"{0,1}\d*$"))
                {
                    // The rejection text is combined with the device's write-protection message
                    // and the local time, the same layout most rejections below use; returning
                    // here means nothing was sent.
                    ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                    return false;
                }
                // A single digit followed by the separator, such as "4.", becomes "4.0"; "12." has
                // two digits, so it does not match and stays as typed.
                if (Regex.IsMatch(SetOutputTo.Text, "^[0-9]" + Regex.Escape(nfiHost) + "$"))
                    SetOutputTo.Text += "0";
            }

            // Declared here but only assigned and checked inside the code 58 block below.
            DataItem Level_Shifted_4_20mASetOutputTo;
            DataItem Direct_12_20mASetOutputTo;

            // Type code 58 takes its values from two separate items instead of SetOutputTo, and
            // each is checked with the same pattern and padding rule.
            if (((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 58)
            {
                Level_Shifted_4_20mASetOutputTo = _DeviceWidget.GetItem("Level_Shifted_4_20mASetOutputTo");
                if (Level_Shifted_4_20mASetOutputTo != null)
                {
                    // Unlike SetOutputTo, this text is matched without trimming, so leading or
                    // trailing spaces make it fail.
                    if (!Regex.IsMatch(Level_Shifted_4_20mASetOutputTo.Text, "^-{0,1}\\d+" + Regex.Escape(nfiHost) + @"{0,1}\d*$"))
                    {
                        ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                        return false;
                    }
                    if (Regex.IsMatch(Level_Shifted_4_20mASetOutputTo.Text, "^[0-9]" + Regex.Escape(nfiHost) + "$"))
                        Level_Shifted_4_20mASetOutputTo.Text += "0";
                }

                // The direct item is checked the same way; if either item fails, Execute stops
                // before any device call.
                Direct_12_20mASetOutputTo = _DeviceWidget.GetItem("Direct_12_20mASetOutputTo");
                if (Direct_12_20mASetOutputTo != null)
                {
                    if (!Regex.IsMatch(Direct_12_20mASetOutputTo.Text, "^-{0,1}\\d+" + Regex.Escape(nfiHost) + @"{0,1}\d*$"))
                    {
                        ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                        return false;
                    }
                    if (Regex.IsMatch(Direct_12_20mASetOutputTo.Text, "^[0-9]" + Regex.Escape(nfiHost) + "$"))
                        Direct_12_20mASetOutputTo.Text += "0";
                }
            }


            // Created after every text check has passed and before the switch, so each branch
            // below works with a helper bound to the current Device.
            _fixMilliamp1 = new FixMilliamp1(Device);
            // Records whether the last FixMilliamp1 call succeeded; paths that never call it leave
            // it false, so the shared exit below returns false for them.
            bool isExecute = false;
            // Filled by FixMA and UnFixMA, and may be overwritten with "Sucess" or "FailtoFix" by
            // the loop mode check; any other text, including empty, counts as failure in the
            // status updates.
            string errorStatus = string.Empty;

            // Any operation name other than the two cases goes to default and ends with false.
            switch (OperationDefinition.Value)
            {
                case "FixmA1Operation":
                    // Type code 7 only clears the pending SetOutputTo edit and reports success;
                    // nothing is sent to the device.
                    if (((Core.Device)Device).Identity.DeviceTypeCode == 7)
                    {
                        _DeviceWidget.ClearHotItem("SetOutputTo");
                        return true;
                    }

                    // Code 58 first requires CheckValueRange to accept at least one of its two
                    // inputs, then works only from the Direct_12_20mASetOutputTo value.
                    if (((Core.Device)Device).Identity.DeviceTypeCode == 58)
                    {
                        if (!CheckValueRange())
                        {
                            DisplayOutofRangeValueMessage();
                            return false;
                        }
                        // If this item or its value is null, no device call is made here and
                        // isExecute stays false.
                        DataItem Direct_12_20mASetOutputToActualValue = _DeviceWidget.GetItem("Direct_12_20mASetOutputTo");
                        if (Direct_12_20mASetOutputToActualValue != null)
                        {
                            if (Direct_12_20mASetOutputToActualValue.Value != null)
                            {
                                if (Convert.ToDouble(Direct_12_20mASetOutputToActualValue.Value) == 0)
                                {
                                    // Unfix when not toggled, but value is 0
                                    isExecute = _fixMilliamp1.UnFixMA(out errorStatus);

                                    // In simulation the actual output is set to 2 after the
                                    // release, and the fixed flag is cleared only when the release
                                    // reported "Sucess".
                                    if (Device.IsFeatureEnabled("IsSimulation"))
                                    {
                                        Device.Write("PrimarymAOutputActual", 2);
                                        var control = _DeviceWidget.GetControl("2_PrimaryMaOutputFixed") as IProLinkStatusControl;
                                        if (control != null)
                                        {
                                            if (errorStatus == "Sucess")
                                            {
                                                Device.Write("2_PrimaryMaOutputFixed", false);
                                                control.SetStatus("False");
                                                Direct_12_20mASetOutputToActualValue.IsHot = false;
                                            }
                                        }
                                    }
                                    // Outside simulation the same success test clears the hot
                                    // flag. This break skips SetPresentOutputValue and the fixed
                                    // status update below and goes to the shared exit.
                                    if (errorStatus == "Sucess")
                                    {
                                        Direct_12_20mASetOutputToActualValue.IsHot = false;
                                    }
                                    break;
                                }
                                else
                                {
                                    // A nonzero value is sent as the fixed output; a refused call
                                    // shows the rejection message, not the range message.
                                    isExecute = _fixMilliamp1.FixMA(Direct_12_20mASetOutputToActualValue.Value, out errorStatus);
                                    if (!isExecute)
                                    {
                                        ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n  \n " + DateTime.Now.ToString(), _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                                        return false;
                                    }

                                    // On success this refreshes the level-shifted present output;
                                    // execution then reaches the call below as well, so
                                    // SetPresentOutputValue runs again on this path.
                                    if (!SetPresentOutputValue(isExecute))
                                        return false;
                                }
                            }
                        }

                        // Also reached when the direct item or its value is null. isExecute is
                        // then false, so SetPresentOutputValue shows the range message and Execute
                        // returns false.
                        if (!SetPresentOutputValue(isExecute))
                            return false;

                        //Updating the Fixed Status
                        if (Device.IsFeatureEnabled("IsSimulation"))
                        {
                            // After a fix in simulation, the fixed flag follows errorStatus:
                            // "Sucess" writes true, and anything else writes false.
                            var control = _DeviceWidget.GetControl("2_PrimaryMaOutputFixed") as IProLinkStatusControl;
                            if (control != null)
                            {
                                if (errorStatus == "Sucess")
                                {
                                    Device.Write("2_PrimaryMaOutputFixed", true);
                                    control.SetStatus("True");
                                }
                                else
                                {
                                    Device.Write("2_PrimaryMaOutputFixed", false);
                                    control.SetStatus("False");
                                }
                            }
                        }

                        // clear all hot items 
                        break;
                    }
                    else
                    {
                        // For other types, a null item or value skips the device call and falls
                        // through with isExecute false and errorStatus empty, so the shared exit
                        // returns false.
                        if (SetOutputTo != null)
                        {
                            if (SetOutputTo.Value != null)
                            {
                                // Because && evaluates left to right, the batching flag is read
                                // first for every type that reaches here. The refusal applies only
                                // to type 65 on a device that is neither simulated nor offline.
                                if (Device.ReadValue<bool>("DiscreteBatchBatching") && ((Core.Device)Device).Identity.DeviceTypeCode == 65 &&
                    !Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
                                {
                                    // Shown as an informational box rather than an error; nothing
                                    // is sent and the pending edit is kept.
                                    ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("BatchCurrrentlyInProgress"), _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                                    return false;
                                }
                                if (Device.IsFeatureEnabled("IsSimulation"))
                                {
                                    // Simulation allows 0 to 24 inclusive: 24 passes, while 24.5
                                    // and -1 are refused with the range message.
                                    if (Convert.ToDouble(SetOutputTo.Value) < 0 || Convert.ToDouble(SetOutputTo.Value) > 24)
                                    {
                                        DisplayOutofRangeValueMessage();
                                        return false;
                                    }
                                }
                                // The release path is chosen by text, so it takes a value that
                                // prints as "0"; a string value such as "0.0" goes to FixMA
                                // instead.
                                if (SetOutputTo.Value.ToString() == "0")
                                {
                                    // Unlike the code 58 release, the entered text is passed along
                                    // with the request.
                                    isExecute = _fixMilliamp1.UnFixMA(out errorStatus, SetOutputTo.Value.ToString());
                                    if (Device.IsFeatureEnabled("IsSimulation"))
                                    {
                                        Device.Write("PrimarymAOutputActual", 2);
                                    }
                                    // The loop mode check and indicator updates run only when
                                    // UnFixMA left a non-blank status; with a blank status they
                                    // are skipped, and the return below depends on isExecute
                                    // alone.
                                    if (!string.IsNullOrWhiteSpace(errorStatus))
                                    {
                                        DataItem Bell202HARTLoopCurrentMode = _DeviceWidget.GetItem("Bell202HARTLoopCurrentMode");

                                        if (Bell202HARTLoopCurrentMode != null)
                                        {
                                            if (Bell202HARTLoopCurrentMode.Value != null)
                                            {
                                                string value = Bell202HARTLoopCurrentMode.Value.ToString();
                                                // A loop mode of "False" or "0" turns the result
                                                // into "FailtoFix" whatever UnFixMA reported, shows
                                                // the rejection message and keeps the pending edit;
                                                // any other mode counts as "Sucess" and clears the
                                                // edit. If the item or its value is null, the status
                                                // from UnFixMA is kept.
                                                if (value == "False" || value == "0")
                                                {
                                                    errorStatus = "FailtoFix";
                                                    ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                                                }
                                                else
                                                {
                                                    errorStatus = "Sucess";
                                                    _DeviceWidget.ClearHotItem("SetOutputTo");
                                                }
                                            }

                                        }


                                        // Types 70, 71, 75, 76, 79 and 82 report the fixed state
                                        // through the Register5587Bit6 control, written in
                                        // simulation as 0 or 1; all other types use
                                        // 2_PrimaryMaOutputFixed, written as a bool.
                                        if (((Core.Device)Device).Identity.DeviceTypeCode != 70 && ((Core.Device)Device).Identity.DeviceTypeCode != 71
                                            && ((Core.Device)Device).Identity.DeviceTypeCode != 76 && ((Core.Device)Device).Identity.DeviceTypeCode != 79 &&
                                        ((Core.Device)Device).Identity.DeviceTypeCode != 82 && ((Core.Device)Device).Identity.DeviceTypeCode != 75)
                                        {
                                            var fixedDataItem = _DeviceWidget.GetControl("2_PrimaryMaOutputFixed") as IProLinkStatusControl;

                                            if (fixedDataItem != null)
                                            {
                                                if (errorStatus == "Sucess")
                                                {
                                                    // Only a success clears the indicator; with any
                                                    // other status the control keeps its previous state.
                                                    fixedDataItem.SetStatus("False");

                                                    if (Device.IsFeatureEnabled("IsSimulation"))
                                                    {
                                                        Device.Write("2_PrimaryMaOutputFixed", false);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {

                                            var fixedDataItem = _DeviceWidget.GetControl("Register5587Bit6") as IProLinkStatusControl;

                                            if (fixedDataItem != null)
                                            {
                                                if (errorStatus == "Sucess")
                                                {
                                                    fixedDataItem.SetStatus("False");

                                                    if (Device.IsFeatureEnabled("IsSimulation"))
                                                        Device.Write("Register5587Bit6", 0);
                                                }
                                            }
                                        }
                                    }

                                    // The release path returns true only when isExecute is set and
                                    // the loop mode did not refuse. Only the hot flag depends on isExecute.
                                    if (isExecute)
                                    {
                                        SetOutputTo.IsHot = false;
                                    }
                                    return isExecute && errorStatus != "FailtoFix";
                                }
                                else
                                {
                                    // Any value that does not print as "0" goes to FixMA; a
                                    // refusal shows the range message, which includes the
                                    // out-of-range line only when the value lies outside the
                                    // type's limits.
                                    isExecute = _fixMilliamp1.FixMA(SetOutputTo.Value, out errorStatus);

                                    if (isExecute)
                                    {
                                        if (Device.IsFeatureEnabled("IsSimulation"))
                                        {
                                            // In simulation the entered value itself becomes the
                                            // actual output, so later reads of
                                            // PrimarymAOutputActual see the fixed value.
                                            Device.Write("PrimarymAOutputActual", SetOutputTo.Value);
                                        }
                                        else
                                        {
                                            // Outside simulation only type 30 sets its indicator
                                            // here; the status update below also runs only in
                                            // simulation, so other live types get no indicator
                                            // change from this method.
                                            if (((Core.Device)Device).Identity.DeviceTypeCode == 30)
                                            {
                                                var fixedDataItem = _DeviceWidget.GetControl("2_PrimaryMaOutputFixed") as IProLinkStatusControl;
                                                if (fixedDataItem != null)
                                                    fixedDataItem.SetStatus("True");
                                            }
                                        }

                                        SetOutputTo.IsHot = false;
                                    }
                                    else
                                    {
                                        DisplayOutofRangeValueMessage();
                                        return false;
                                    }
                                }
                            }

                        }

                        //Updating the Fixed Status
                        if (Device.IsFeatureEnabled("IsSimulation") && ((((Core.Device)Device).Identity.DeviceTypeCode != 70) && (((Core.Device)Device).Identity.DeviceTypeCode != 71) &&
                              ((Core.Device)Device).Identity.DeviceTypeCode != 76 && ((Core.Device)Device).Identity.DeviceTypeCode != 79 &&
                              ((Core.Device)Device).Identity.DeviceTypeCode != 82 && ((Core.Device)Device).Identity.DeviceTypeCode != 75))
                        {
                            // Reached after a fix, or when no value was entered; in the second
                            // case errorStatus is still empty, so the indicator is written as
                            // false.
                            var control = _DeviceWidget.GetControl("2_PrimaryMaOutputFixed") as IProLinkStatusControl;
                            if (control != null)
                            {
                                if (errorStatus == "Sucess")
                                {
                                    Device.Write("2_PrimaryMaOutputFixed", true);
                                    control.SetStatus("True");
                                }
                                else
                                {
                                    Device.Write("2_PrimaryMaOutputFixed", false);
                                    control.SetStatus("False");
                                }
                            }
                        }
                        else if (Device.IsFeatureEnabled("IsSimulation"))
                        {
                            // The type list is tested again, so only the six listed codes reach
                            // Register5587Bit6 here, written as 1 on "Sucess" and 0 otherwise.
                            if (((Core.Device)Device).Identity.DeviceTypeCode == 70 || (((Core.Device)Device).Identity.DeviceTypeCode == 71) ||
                           ((Core.Device)Device).Identity.DeviceTypeCode == 76 || ((Core.Device)Device).Identity.DeviceTypeCode == 79 ||
                           ((Core.Device)Device).Identity.DeviceTypeCode == 82 || ((Core.Device)Device).Identity.DeviceTypeCode == 75)
                            {
                                var control = _DeviceWidget.GetControl("Register5587Bit6") as IProLinkStatusControl;
                                if (control != null)
                                {
                                    if (errorStatus == "Sucess")
                                    {
                                        Device.Write("Register5587Bit6", 1);
                                        control.SetStatus("True");
                                    }
                                    else
                                    {
                                        Device.Write("Register5587Bit6", 0);
                                        control.SetStatus("False");
                                    }
                                }
                            }
                        }


                        // clear all hot items 
                        break;
                    }
                // A direct release request: no range check is applied, and type 7 reaches its
                // early return only after UnFixMA has run below.
                case "UnFixmA1Operation":
                    if (((Core.Device)Device).Identity.DeviceTypeCode != 58)
                    {
                        // Every type except 58 passes the entered text along with the release
                        // request; with no set-point value none is passed.
                        isExecute = _fixMilliamp1.UnFixMA(out errorStatus, SetOutputTo?.Value?.ToString());
                        _DeviceWidget.ClearHotItem("SetOutputTo");

                        // Type 30 clears its fixed indicator right after a successful release,
                        // before the loop mode check below can set it again.
                        if (isExecute && ((Core.Device)Device).Identity.DeviceTypeCode == 30)
                        {
                            var fixedDataItem = _DeviceWidget.GetControl("2_PrimaryMaOutputFixed") as IProLinkStatusControl;

                            if (fixedDataItem != null)
                                fixedDataItem.SetStatus("False");
                        }
                    }
                    else
                    {
                        // Type 58 releases without passing any entered text.
                        isExecute = _fixMilliamp1.UnFixMA(out errorStatus);
                    }

                    // This return comes after the release call above, so for type 7 a release
                    // request is sent and its result is ignored.
                    if (((Core.Device)Device).Identity.DeviceTypeCode == 7)
                    {
                        _DeviceWidget.ClearHotItem("SetOutputTo");
                        return true;
                    }

                    // In simulation the actual output is set back to 2 after every release
                    // request, whatever its result.
                    if (Device.IsFeatureEnabled("IsSimulation"))
                    {
                        Device.Write("PrimarymAOutputActual", 2);
                    }


                    // Same loop mode rule as in the fix path, but here it runs whenever the item
                    // has a value, regardless of the status UnFixMA returned.
                    DataItem Bell202HARTLoopCurrentMode1 = _DeviceWidget.GetItem("Bell202HARTLoopCurrentMode");

                    if (Bell202HARTLoopCurrentMode1 != null)
                    {
                        if (Bell202HARTLoopCurrentMode1.Value != null)
                        {
                            string value = Bell202HARTLoopCurrentMode1.Value.ToString();
                            if (value == "False" || value == "0")
                            {
                                errorStatus = "FailtoFix";

                                // Here only types 70 and 71 use Register5587Bit6; types 75, 76, 79
                                // and 82 update 2_PrimaryMaOutputFixed in this branch, unlike in
                                // the status blocks below.
                                if (((Core.Device)Device).Identity.DeviceTypeCode != 70 && ((Core.Device)Device).Identity.DeviceTypeCode != 71)
                                {
                                    var fixedDataItem = _DeviceWidget.GetControl("2_PrimaryMaOutputFixed") as IProLinkStatusControl;

                                    if (fixedDataItem != null)
                                    {
                                        if (errorStatus == "FailtoFix")
                                        {
                                            // A refused release shows the output as still fixed,
                                            // in the control and, in simulation, in the device
                                            // flag.
                                            fixedDataItem.SetStatus("True");
                                            if (Device.IsFeatureEnabled("IsSimulation"))
                                            {
                                                Device.Write("2_PrimaryMaOutputFixed", true);
                                            }
                                        }
                                    }
                                }
                                else
                                {

                                    var fixedDataItem = _DeviceWidget.GetControl("Register5587Bit6") as IProLinkStatusControl;

                                    if (fixedDataItem != null)
                                    {
                                        if (errorStatus == "FailtoFix")
                                        {
                                            fixedDataItem.SetStatus("True");
                                            if (Device.IsFeatureEnabled("IsSimulation"))
                                            {
                                                Device.Write("Register5587Bit6", 1);
                                            }
                                        }
                                    }
                                }
                                ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                            }
                            else
                            {
                                errorStatus = "Sucess";
                            }
                        }
                    }


                    if (Device.IsFeatureEnabled("IsSimulation") &&
                               ((((Core.Device)Device).Identity.DeviceTypeCode != 70) && (((Core.Device)Device).Identity.DeviceTypeCode != 71) &&
                                 ((Core.Device)Device).Identity.DeviceTypeCode != 76 && ((Core.Device)Device).Identity.DeviceTypeCode != 79 &&
                                 ((Core.Device)Device).Identity.DeviceTypeCode != 82 && ((Core.Device)Device).Identity.DeviceTypeCode != 75))
                    {
                        // On "Sucess" the indicator and the device flag show released; any other
                        // status, including whatever UnFixMA left when the loop mode item is
                        // absent, shows fixed.
                        var control = _DeviceWidget.GetControl("2_PrimaryMaOutputFixed") as IProLinkStatusControl;
                        if (control != null)
                        {
                            if (errorStatus == "Sucess")
                            {
                                Device.Write("2_PrimaryMaOutputFixed", false);
                                control.SetStatus("False");
                            }
                            else
                            {
                                Device.Write("2_PrimaryMaOutputFixed", true);
                                control.SetStatus("True");
                            }
                        }
                    }
                    else if (Device.IsFeatureEnabled("IsSimulation"))
                    {
                        if (((Core.Device)Device).Identity.DeviceTypeCode == 70 || (((Core.Device)Device).Identity.DeviceTypeCode == 71) ||
                        ((Core.Device)Device).Identity.DeviceTypeCode == 76 || ((Core.Device)Device).Identity.DeviceTypeCode == 79 ||
                        ((Core.Device)Device).Identity.DeviceTypeCode == 82 || ((Core.Device)Device).Identity.DeviceTypeCode == 75)
                        {
                            // For the six listed types the register bit follows the same rule: 0
                            // on "Sucess", 1 otherwise.
                            var control = _DeviceWidget.GetControl("Register5587Bit6") as IProLinkStatusControl;
                            if (control != null)
                            {
                                if (errorStatus == "Sucess")
                                {
                                    Device.Write("Register5587Bit6", 0);
                                    control.SetStatus("False");
                                }
                                else
                                {
                                    Device.Write("Register5587Bit6", 1);
                                    control.SetStatus("True");
                                }

                            }
                        }
                    }

                    // Only type 30 gets a message for a failed release here; other types without a
                    // loop mode refusal return false with no message.
                    if (!isExecute && ((Core.Device)Device).Identity.DeviceTypeCode == 30)
                    {
                        ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                    }
                    // For example, UnFixMA succeeding while the loop mode reads "0" still returns
                    // false.
                    return isExecute && errorStatus != "FailtoFix";
                default:
                    break;
            }

            // Reached only from the FixmA1Operation breaks and the default case; a success there
            // also clears the pending SetOutputTo edit.
            if (isExecute)
                _DeviceWidget.ClearHotItem("SetOutputTo");
            return isExecute;
        }

        /// <summary>
        /// When isExecute is false, shows the range message and returns false; a success on any
        /// type other than 58 does nothing and returns true.
        /// </summary>
        private bool SetPresentOutputValue(bool isExecute)
        {
            if (isExecute)
            {
                if (((Core.Device)Device).Identity.DeviceTypeCode == 58)
                {
                    // Convert_To_4_20 turns a direct value into the level-shifted present output,
                    // formatted with six decimals in the current culture; a result of 12, for
                    // example, shows as "12.000000".
                    ConvertValue4_12_20 convertvalue = new ConvertValue4_12_20();
                    if (Device.IsFeatureEnabled("IsSimulation"))
                    {
                        DataItem Direct_12_20mASetOutputToActualValue = _DeviceWidget.GetItem("Direct_12_20mASetOutputTo");
                        if (Direct_12_20mASetOutputToActualValue.Value != null)
                        {
                            // In simulation the direct set-point is written as the actual output
                            // and converted from that value; a null value leaves the present
                            // output and hot items untouched.
                            Device.Write("PrimarymAOutputActual", Direct_12_20mASetOutputToActualValue.Value);


                            //updated the Present Level shift after setting the values in Pseudo Direct address
                            string convertedvalue = string.Format("{0:0.000000}", convertvalue.Convert_To_4_20(Convert.ToDouble(Direct_12_20mASetOutputToActualValue.Value)));
                            _DeviceWidget.SetValue("Level_Shifted_4_20mAPresentOutput", convertedvalue);
                            _DeviceWidget.ClearAllHotItems();
                        }
                    }
                    else
                    {
                        // On a live device, the value read back from PrimarymAOutputActual is
                        // converted instead of the entered one, so the display follows what the
                        // device reports.
                        double CurrentOutput = Device.ReadValue<double>("PrimarymAOutputActual");
                        string convertedvalue = string.Format("{0:0.000000}", convertvalue.Convert_To_4_20(CurrentOutput));
                        _DeviceWidget.SetValue("Level_Shifted_4_20mAPresentOutput", convertedvalue);
                        // Clears every hot item in the widget, not just SetOutputTo.
                        _DeviceWidget.ClearAllHotItems();
                    }
                }
            }
            else
            {
                DisplayOutofRangeValueMessage();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the rejection text from SetOutputTo alone, even on the code 58 paths whose values
        /// are in other items. The write-protection message is always appended; the out-of-range
        /// line is added only when the value is outside the type's limits.
        /// </summary>
        public void DisplayOutofRangeValueMessage()
        {
            DataItem Set = _DeviceWidget.GetItem("SetOutputTo");
            string outofrange = _DeviceWidget.Context.ResourceProvider.GetString("outofrange");
            StringBuilder message = new StringBuilder();
            // Types 70 and 71 accept 1 to 23 and all others 1 to 24, both inclusive: 23.5 adds the
            // out-of-range line for type 70 but not for type 30, and 0.5 adds it for both. A null
            // value converts to 0 and so counts as out of range.
            if (((Core.Device)Device).Identity.DeviceTypeCode == 70 || ((Core.Device)Device).Identity.DeviceTypeCode == 71)
            {
                if ((Convert.ToDouble(Set.Value) < 1 || Convert.ToDouble(Set.Value) > 23))
                {
                    message.Append(outofrange);
                    message.Append("\r\n");
                }
                message.Append("\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()));
            }
            else
            {
                if ((Convert.ToDouble(Set.Value) < 1 || Convert.ToDouble(Set.Value) > 24))
                {
                    message.Append(outofrange);
                    message.Append("\r\n");
                }
                message.Append("\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()));
            }

            // The final text is the rejection message, the built lines and the current local time.
            ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("TransmitterRejectedValue") + "\n" + message + "\n \n " + DateTime.Now.ToString(), _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);

        }

        /// <summary>
        /// The result is true when either code 58 input passes its check. A null item or value
        /// leaves that input's flag false. A direct value of 0 passes, since it releases the output.
        /// </summary>
        private bool CheckValueRange()
        {
            // Each flag becomes true only when its input is present and inside its range; both
            // start false.
            bool B_ValueOutofRange = false;
            bool A_ValueOutofRange = false;

            DataItem Level_Shifted_4_20mASetOutputTo = _DeviceWidget.GetItem("Level_Shifted_4_20mASetOutputTo");
            if (Level_Shifted_4_20mASetOutputTo != null && Level_Shifted_4_20mASetOutputTo.Value != null)
            {
                double value_lvlout = Convert.ToDouble(Level_Shifted_4_20mASetOutputTo.Value);
                // Level bounds are exclusive: 1 and 24 fail, while 1.5 and 23.9 pass.
                if ((value_lvlout > 1 && value_lvlout < 24))
                {
                    B_ValueOutofRange = true;
                }
            }
            DataItem Direct_12_20mASetOutputTo = _DeviceWidget.GetItem("Direct_12_20mASetOutputTo");
            if (Direct_12_20mASetOutputTo != null && Direct_12_20mASetOutputTo.Value != null)
            {
                double value_12_20 = Convert.ToDouble(Direct_12_20mASetOutputTo.Value);
                // Direct bounds are exclusive, so 10 and 22 fail, and exactly 0 passes. With a
                // level value of 25 and a direct value of 12 the result is true; with 0.5 and 22
                // it is false.
                if ((value_12_20 > 10 && value_12_20 < 22) || value_12_20 == 0)
                {
                    A_ValueOutofRange = true;
                }
            }
            if (B_ValueOutofRange || A_ValueOutofRange)
            {
                return true;
            }
            return false;
        }
    }
}
