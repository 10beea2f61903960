/*
 * Reads the FOSetOutputTo text, trims it in place and checks its number format against the current
 * culture's decimal separator before any device call. Inside a try, it dispatches on the operation
 * definition's value. FixFreqOperation runs the type 58 milliamp check, the batch and simulation
 * checks, and then releases through UnFixFreq when the value text is "0" or fixes through FixFreq
 * otherwise. UnFixFreqOperation releases directly. In simulation both operations mirror the result
 * into PresentOutputFrequency and a fixed-status indicator, chosen by Gen5 flag and type code, and
 * only success clears the pending FOSetOutputTo edit. Any exception inside the try is logged and
 * Execute returns false.
 */
using System;
using System.Windows;
using System.Text.RegularExpressions;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using StatusCode = ProLink.Core.StatusCode;
using ProLink.MessageBox;
using System.Globalization;


namespace ProLink.DeviceUI
{
    /// <summary>
    /// Validates the typed frequency, then fixes, or releases on an entry of "0", the frequency
    /// output; in simulation it mirrors the result into the fixed-status indicator and
    /// PresentOutputFrequency.
    /// </summary>
    class FixFrequencyOutputOperation : OperationBase, IOperation
    {
        /// <summary>
        /// Reassigned on every Execute, so it holds the FixFrequencyOutput for the current call
        /// only.
        /// </summary>
        private FixFrequencyOutput _fixFrequencyOutput;
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public FixFrequencyOutputOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Returns false after any rejected format, range or batch check, failed write or
        /// exception; otherwise it returns the status of the fix or release call.
        /// </summary>
        public override bool Execute()
        {
            // The format check below runs for every operation, so a malformed entry also blocks
            // UnFixFreqOperation.
            DataItem item = _DeviceWidget.GetItem("FOSetOutputTo");
            // item is dereferenced here before the null check below, so a missing FOSetOutputTo
            // item throws NullReferenceException out of Execute, since this runs before the try.
            string strValue = Convert.ToString(item.Text);
            // Taken from the current culture, so where the separator is "," the entry "1,5" passes
            // and "1.5" is rejected.
            var separotor = NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
            if (item != null)
            {
                // The trimmed text is written back, so " 12 " is checked and later used as "12".
                item.Text = strValue.Trim();
                // Accepts an optional minus, digits, then at most one culture decimal separator
                // and more digits: "12", "-3" and "1.5" pass; "1e3", ".5" and "1,000" (with '.' as
                // separator) fail.
                if (!Regex.IsMatch(item.Text, @"^-{0,1}\d+" + Regex.Escape(separotor) + "{0,1}\\d*$"))
                {
                    // The dialog joins the rejection text, the device's write-protection message
                    // and the current time, and it appears for any format failure.
                    ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now, _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"),
                    MessageBoxButtons.OK, MessageBoxImage.Error);
                    return false;
                }
                // A single digit followed by the separator, such as "7.", becomes "7.0" so it
                // parses as a complete number.
                if (Regex.IsMatch(item.Text, @"^[0-9]" + Regex.Escape(separotor) + "$"))
                {
                    // Only one leading digit matches, so "12." is left unchanged and goes on as
                    // typed.
                    item.Text = item.Text+"0";
                }
            }
            try
            {
                // Each Execute builds its own FixFrequencyOutput against the current device.
                _fixFrequencyOutput = new FixFrequencyOutput(Device);


                if (_fixFrequencyOutput == null)
                {
                    return false;
                }
                // Stays false unless a fix or release call succeeds, which is what the default
                // case returns.
                var status = false;
                var resultErrorInfo = string.Empty;
                var operation = OperationDefinition.Value;
                switch (operation)
                {
                    // Checks run in a fixed order: milliamp range for type 58, batch block,
                    // simulation range, and then the write.
                    case "FixFreqOperation":
                        
                       
                       // Only type 58 applies the milliamp range check, which requires both mA
                       // entries to be pending edits within range.
                       if (Device.Identity.DeviceTypeCode == 58 && !CheckValueRange())
                        {
                            // CheckValueRange has already shown its own dialog, so a failed check
                            // shows two messages.
                            DisplayOutofRangeValueMessage();
                            return false;
                        }
                       
                        // From here on, Value rather than Text is what gets range-checked,
                        // compared with "0" and written.
                        DataItem dataItem = _DeviceWidget.GetItem("FOSetOutputTo");
                        if (dataItem != null && dataItem.Value != null)
                        {
                            // The batching flag is read from the device for every type; only the
                            // condition below limits its effect to type 65.
                            bool IsBatching = Device.ReadValue<bool>("DiscreteBatchBatching");
                            // Batch block applies only to type 65 on a live device; simulation and
                            // offline skip the read's effect.
                            if (IsBatching && Device.Identity.DeviceTypeCode == 65 && !Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
                            {
                                ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("BatchCurrrentlyInProgress"), _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"),
                                     MessageBoxButtons.OK, MessageBoxImage.Information);
                                return false;
                            }

                            if (Device.IsFeatureEnabled("IsSimulation"))
                            {
                                // Simulation limits the frequency to 0..15000 inclusive; a value
                                // like 15000.5 is rejected.
                                if (Convert.ToDouble(dataItem.Value) < 0 || Convert.ToDouble(dataItem.Value) > 15000)
                                {
                                    // Rejection here happens before any write, so the device
                                    // output is unchanged.
                                    DisplayOutofRangeValueMessage();
                                    return false;
                                }
                            }

                            // A value whose text is exactly "0" releases the output instead of
                            // fixing it; "0.0" or "-0" are sent to FixFreq.
                            if (dataItem.Value.ToString() == "0")
                            {
                                // A release inside FixFreqOperation returns from within this
                                // branch, so the fix dialogs and the fixed-flag mirroring below
                                // never run for it.
                                status = _fixFrequencyOutput.UnFixFreq(out resultErrorInfo);
                                if (Device.IsFeatureEnabled("IsSimulation"))
                                {
                                    // Repeats the range check above; the value here is "0", so it
                                    // cannot fail.
                                    if (Convert.ToDouble(dataItem.Value) < 0 || Convert.ToDouble(dataItem.Value) > 15000)
                                    {
                                        DisplayOutofRangeValueMessage();
                                        return false;
                                    }
                                    // In simulation, releasing reports a present output of 1
                                    // rather than the entered 0.
                                    Device.Write("PresentOutputFrequency", 1);
                                    // The indicator mirroring runs only when UnFixFreq returned
                                    // non-blank error info; with blank info only
                                    // PresentOutputFrequency changes.
                                    if (!string.IsNullOrWhiteSpace(resultErrorInfo))
                                    {
                                        // Gen5 devices and types 75, 76, 79 and 82 keep the fixed
                                        // flag in register 5588 bit 0; others use the
                                        // 2_FrequencyOutputFixed item.
                                        if (!Device.IsGen5Device && (Device.Identity.DeviceTypeCode != 76) && (Device.Identity.DeviceTypeCode != 79) && (Device.Identity.DeviceTypeCode != 82)&&(Device.Identity.DeviceTypeCode != 75))
                                        {
                                            IProLinkStatusControl simulationUnFixFrequencyStatusCtrl = _DeviceWidget.GetControl("2_FrequencyOutputFixed") as IProLinkStatusControl;
                                            if (simulationUnFixFrequencyStatusCtrl != null)
                                            {
                                                // Success clears the fixed flag, while any other
                                                // non-blank result sets it back to true so the
                                                // indicator shows the output still fixed.
                                                if (resultErrorInfo == "Sucess")
                                                {
                                                    Device.Write("2_FrequencyOutputFixed", false);
                                                    simulationUnFixFrequencyStatusCtrl.SetStatus("False");
                                                }
                                                else
                                                {
                                                    Device.Write("2_FrequencyOutputFixed", true);
                                                    simulationUnFixFrequencyStatusCtrl.SetStatus("True");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Register 5588 bit 0 takes integers: 0 for released,
                                            // 1 for fixed.
                                            IProLinkStatusControl simulationUnFixFrequencyStatusCtrl = _DeviceWidget.GetControl("Register5588Bit0") as IProLinkStatusControl;
                                            if (simulationUnFixFrequencyStatusCtrl != null)
                                            {
                                                if (resultErrorInfo == "Sucess")
                                                {
                                                    Device.Write("Register5588Bit0", 0);
                                                    simulationUnFixFrequencyStatusCtrl.SetStatus("False");
                                                }
                                                else
                                                {
                                                    Device.Write("Register5588Bit0", 1);
                                                    simulationUnFixFrequencyStatusCtrl.SetStatus("True");
                                                }
                                            }
                                        }
                                    }
                                }
                                if (status)
                                {
                                    // Dropping IsHot marks the entry as no longer pending once the
                                    // output is released.
                                    dataItem.IsHot = false;
                                }
                                // The release path returns the UnFixFreq result; IsHot is
                                // cleared only on success.
                                return status;

                            }
                            else {
                               
                                    // FixFreq receives the raw Value object, so any further
                                    // conversion is up to it.
                                    status = _fixFrequencyOutput.FixFreq(dataItem.Value, out resultErrorInfo);
                                
                            }
                            
                        }
                        // If FOSetOutputTo is missing or has no value, no write is made and status
                        // stays false, so the failure handling below runs.
                        if (status)
                        {
                            if (Device.IsFeatureEnabled("IsSimulation"))
                            {
                                // A fix mirrors the entered value here, while the release paths
                                // write 1 instead.
                                Device.Write("PresentOutputFrequency", dataItem.Value);
                            }
                            dataItem.IsHot = false;
                           

                        }
                        // A failed fix shows the write-protection message when protection is on,
                        // otherwise the generic rejection dialog, which adds the out-of-range line
                        // only if the value is outside 0..15000.
                        if (!status)
                        {
                            // When write protection is on, its message replaces the range dialog
                            // entirely.
                            if (Device.WriteProtectionErrorMessage.IsWriteProtectionEnabled)
                            {
                                ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n  \n " + DateTime.Now, _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"),
                           MessageBoxButtons.OK, MessageBoxImage.Error);
                            }
                            else
                            {
                                DisplayOutofRangeValueMessage();
                            }
                            // Returning here skips the indicator mirroring, so a failed fix leaves
                            // the simulated flag as it was.
                            return false;
                        }
                        // On a successful fix the simulated flag is set, the inverse of the
                        // release branches, where success clears it.
                        if (!string.IsNullOrWhiteSpace(resultErrorInfo) && Device.IsFeatureEnabled("IsSimulation"))
                        {

                            // Same Gen5 and type split as the release branch: 75, 76, 79, 82 and
                            // Gen5 devices use register 5588 bit 0.
                            if (!Device.IsGen5Device && (Device.Identity.DeviceTypeCode != 76) && (Device.Identity.DeviceTypeCode != 79) && (Device.Identity.DeviceTypeCode != 82)&&(Device.Identity.DeviceTypeCode != 75))
                            {
                                IProLinkStatusControl simulationFixFrequencyFixedStatusCtrl = _DeviceWidget.GetControl("2_FrequencyOutputFixed") as IProLinkStatusControl;

                                if (simulationFixFrequencyFixedStatusCtrl != null)
                                {
                                    if (resultErrorInfo == "Sucess")
                                    {
                                        Device.Write("2_FrequencyOutputFixed", true);
                                        simulationFixFrequencyFixedStatusCtrl.SetStatus("True");
                                    }
                                    else
                                    {
                                        Device.Write("2_FrequencyOutputFixed", false);
                                        simulationFixFrequencyFixedStatusCtrl.SetStatus("False");
                                    }
                                }
                            }
                            else
                            {
                                IProLinkStatusControl simulationFixFrequencyFixedStatusCtrl = _DeviceWidget.GetControl("Register5588Bit0") as IProLinkStatusControl;

                                if (simulationFixFrequencyFixedStatusCtrl != null)
                                {
                                    if (resultErrorInfo == "Sucess")
                                    {
                                        // Integer 1 marks the output fixed in the bit form of the
                                        // flag.
                                        Device.Write("Register5588Bit0", 1);

                                        simulationFixFrequencyFixedStatusCtrl.SetStatus("True");
                                    }
                                    else
                                    {
                                        Device.Write("Register5588Bit0", 0);
                                        simulationFixFrequencyFixedStatusCtrl.SetStatus("False");
                                    }
                                }
                            }

                        }
                        // Clearing the pending edit only on success keeps a rejected value on
                        // screen for correction.
                        if (status)
                        {
                            // Removes the pending edit through the widget, in addition to the
                            // IsHot reset above.
                            _DeviceWidget.ClearHotItem("FOSetOutputTo");
                        }
                        break;
                    case "UnFixFreqOperation":
                        // A failed release returns before any indicator change, so the simulated
                        // flag keeps its old state.
                        status = _fixFrequencyOutput.UnFixFreq(out resultErrorInfo);
                        if (status)
                        {
                            // The pending edit is cleared before the simulation mirroring, so it
                            // is gone even if a later write throws.
                            _DeviceWidget.ClearHotItem("FOSetOutputTo");
                        }
                        if (!status)
                        {
                            return false;
                        }
                        if (Device.IsFeatureEnabled("IsSimulation"))
                        {
                            // In simulation the present frequency reads 1 after a release,
                            // matching the release path inside FixFreqOperation.
                            Device.Write("PresentOutputFrequency", 1);
                            if (!string.IsNullOrWhiteSpace(resultErrorInfo))
                            {
                                if (!Device.IsGen5Device && (Device.Identity.DeviceTypeCode != 76) && (Device.Identity.DeviceTypeCode != 79) && (Device.Identity.DeviceTypeCode != 82)&&(Device.Identity.DeviceTypeCode != 75))
                                {
                                    IProLinkStatusControl simulationUnFixFrequencyStatusCtrl = _DeviceWidget.GetControl("2_FrequencyOutputFixed") as IProLinkStatusControl;
                                    if (simulationUnFixFrequencyStatusCtrl != null)
                                    {
                                        if (resultErrorInfo == "Sucess")
                                        {
                                            Device.Write("2_FrequencyOutputFixed", false);
                                            simulationUnFixFrequencyStatusCtrl.SetStatus("False");
                                            _DeviceWidget.ClearHotItem("FOSetOutputTo");
                                        }
                                        else
                                        {
                                            // A non-blank result other than "Sucess" keeps the
                                            // simulated output shown as fixed.
                                            Device.Write("2_FrequencyOutputFixed", true);
                                            simulationUnFixFrequencyStatusCtrl.SetStatus("True");
                                            _DeviceWidget.ClearHotItem("FOSetOutputTo");
                                        }
                                    }
                                }
                                else
                                {
                                    IProLinkStatusControl simulationUnFixFrequencyStatusCtrl = _DeviceWidget.GetControl("Register5588Bit0") as IProLinkStatusControl;
                                    if (simulationUnFixFrequencyStatusCtrl != null)
                                    {
                                        if (resultErrorInfo == "Sucess")
                                        {
                                            Device.Write("Register5588Bit0", 0);
                                            simulationUnFixFrequencyStatusCtrl.SetStatus("False");
                                            _DeviceWidget.ClearHotItem("FOSetOutputTo");

                                        }
                                        else
                                        {
                                            Device.Write("Register5588Bit0", 1);
                                            simulationUnFixFrequencyStatusCtrl.SetStatus("True");
                                            _DeviceWidget.ClearHotItem("FOSetOutputTo");
                                        }
                                    }
                                }


                            }

                        }
                        break;
                    // An unknown operation name makes no device call and returns the initial
                    // false.
                    default:
                        break;
                }

                return status;
            }
            catch (Exception exception)
            {
                // Exceptions from conversions, device writes or dialogs all land here, and Execute
                // then returns false.
                log.Error("Exception Captured", exception);
            }
            // Reached only after the catch, since every path through the try returns.
            return false;
        }

        /// <summary>
        /// Builds the rejection dialog text; the out-of-range resource string may span several
        /// lines, each looked up as its own resource key.
        /// </summary>
        public void DisplayOutofRangeValueMessage()
        {
            // The range test below reads this item's Value again, so the dialog reflects what is
            // on screen now.
            DataItem dataItem = _DeviceWidget.GetItem("FOSetOutputTo");
            string OutOfRangeErrorInfo = string.Empty;
            string PollAddressOutOfRangeErrorInfo = string.Empty;
            // Throws if the value does not convert to a number; callers reach here only after the
            // format check passed.
            if (Convert.ToDouble(dataItem.Value) < 0 || Convert.ToDouble(dataItem.Value) > 15000.0)
            {
                // The resource holds key names separated by "\r\n"; each is resolved separately in
                // the loop below.
                OutOfRangeErrorInfo = _DeviceWidget.Context.ResourceProvider.GetString("outofrange");
            }
            var writeProtectStatus = "\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage());
            // Every dialog starts with the rejection line, whether or not the out-of-range lines
            // follow.
            var devicename = _DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\r\n";

            if (!string.IsNullOrEmpty(OutOfRangeErrorInfo))
            {
                var deviceMsg = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                bool firstLine = true;
                // StringSplitOptions.None keeps empty entries, so a trailing "\r\n" in the
                // resource adds an extra lookup and line.
                foreach (var msg in OutOfRangeErrorInfo.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                {
                    devicename += deviceMsg;
                    // Each line is resolved as a resource key. With keys "A" and "B", the text is
                    // the "Device: " prefix plus A's text, then a line of spaces as long as the
                    // prefix plus B's text.
                    devicename += _DeviceWidget.ResourceProvider.GetString(msg);
                    devicename += "\r\n"; // newline
                    if (firstLine)
                    {
                        // After the first line, the "Device: " prefix becomes spaces of the same
                        // length so later lines align under the first.
                        deviceMsg = new string(' ', deviceMsg.Length);
                        firstLine = false;
                    }
                }
            }
          
            // The time is appended last, after the rejection and any range lines.
            devicename += System.DateTime.Now.ToString();
            ProlinkMessageBox.Show(devicename, _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                    MessageBoxButtons.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Despite the names, direct is set by the level-shifted entry (strictly 1..24, so 2..23)
        /// and level_Shifted by the direct entry (strictly 10..22, so 11..21); both must be pending
        /// edits in range or the dialog shows.
        /// </summary>
        private bool CheckValueRange()
        {
           

            bool direct = false;
            bool level_Shifted = false;
           
            // The check requires a pending edit: an entry that is not hot, or has no value, leaves
            // its flag false and fails the whole check.
            DataItem level_Shifted_4_20mAData = _DeviceWidget.GetItem("Level_Shifted_4_20mASetOutputTo");
            if (level_Shifted_4_20mAData != null&&level_Shifted_4_20mAData.IsHot&&level_Shifted_4_20mAData.Value!=null)
            {
                // If Value is a double, Convert.ToInt32 rounds it, so 1.6 becomes 2 and passes; a
                // non-numeric string throws, which Execute's try catches.
                int value =Convert.ToInt32(level_Shifted_4_20mAData.Value);
                if (value > 1 && value < 24)
                    direct = true;
            }
            DataItem direct12_20mA = _DeviceWidget.GetItem("Direct_12_20mASetOutputTo");
            if (direct12_20mA != null && direct12_20mA.IsHot && direct12_20mA.Value != null)
            {
                int value = Convert.ToInt32(direct12_20mA.Value);
                // Bounds are exclusive: 10 and 22 fail, and 11 through 21 pass.
                if (value > 10 && value <22)
                    level_Shifted = true;
            }
            // Non-short-circuit & on bools; the result equals &&.
            if (direct & level_Shifted)
                return true;
           
            // One message covers both entries, so it does not say which of the two is out of
            // range.
            ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("Valueoutofrange"),
                _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"),
                MessageBoxButtons.OK, MessageBoxImage.Error);
             return false;
          
        }
      
     
    }
}
