/*
 * Implements a set of device operations that each override Execute from OperationBase: one sends a
 * license key code held in a widget data item, and the rest reset, start or stop totalizers by
 * writing a fixed value to a named device parameter. Each write comes after a modal confirmation
 * box and is checked with StatusCode.IsGood. When a write fails, the classes build the same
 * localized error text: a rejection heading, each status message line translated as a resource key
 * with a hanging indent, and the current local time. Classes that check the IsModbus feature show
 * a write-protection message instead of the status lines. The 8712E classes all write to
 * total_control; the start and stop ones also update the Start, Stop and Reset controls on
 * success, and the reset one re-enables Start and Stop after any write.
 */
using System;
using System.Text;
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace Pelvato.Device
{
    /// <summary>Handles writing a text value to the license code.</summary>
    public class WriteLicenseKeyOperation : OperationBase
    {
        /// <summary>
        /// Nothing is stored here; the widget goes to the base constructor, and Execute reads it
        /// back through the inherited _DeviceWidget member.
        /// </summary>
        public WriteLicenseKeyOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Returns true only when the device accepts the key. An empty value, a declined
        /// confirmation and a rejected write all return false.
        /// </summary>
        public override bool Execute()
        {
            // The key is read from the widget's license_key_code data item, so the user's entry
            // must already be in that item when Execute runs.
            DataItem item = _DeviceWidget.GetItem("license_key_code");

            // Convert.ToString turns a null Value into an empty string, so null, empty and
            // whitespace-only entries all take this branch; for example a value of "   " never
            // reaches the device.
            if (string.IsNullOrWhiteSpace(Convert.ToString(item.Value)))
            {
                // With no key to send, the widget state is set to Enabled and the item is dropped
                // from the hot items, leaving nothing pending for a later Execute.
                _DeviceWidget.PublishState("Enabled");
                _DeviceWidget.ClearHotItem("license_key_code");
                return false;
            }

            // Only an Ok answer goes on to the write; any other answer returns false and, unlike
            // the empty case, leaves the item hot with its value intact.
            if (ProlinkMessageBox.Show(ResourceProvider.GetString("PropertyGridMessageBox"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OkCancel, MessageBoxImage.Exclamation) != MessageBoxResults.Ok)
                return false;

            // The item's raw Value is passed to Device.Write, not the string form tested above, so
            // a non-blank key goes out as entered.
            StatusCode result = Device.Write("license_key_code", item.Value);
            if (!StatusCode.IsGood(result))
            {
                // Marking the item Bad flags the rejected entry, while its value and hot state are
                // kept so the user can correct it and send it again.
                item.Status = IOStatus.Bad;
                // The error text is built as a heading line, then one line per status message
                // line, then a timestamp.
                StringBuilder str = new StringBuilder();
                str.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                str.Append("\r\n");

                // Without a status message, the dialog shows only the heading and the time.
                if (!string.IsNullOrEmpty(result.Message))
                {
                    // The first message line is prefixed with the translated Device label plus ":
                    // "; for instance, if that label is "Device", the prefix is the eight
                    // characters "Device: ".
                    string tabs = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                    bool first = true;
                    // Splitting on CRLF with StringSplitOptions.None keeps empty pieces, so a
                    // message ending in CRLF yields a final empty entry that is still looked up
                    // and given its own line.
                    foreach (string err in result.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                    {
                        str.Append(tabs);
                        // Each message line is treated as a resource key and replaced by its
                        // localized text, so the device status lines must match resource names to
                        // read well.
                        str.Append(_DeviceWidget.ResourceProvider.GetString(err));
                        str.Append("\r\n");

                        // After the first line the prefix becomes spaces of the same length. With
                        // "Device: ", a message "A" CRLF "B" renders as "Device: " plus the text
                        // for A, then eight spaces plus the text for B, so the lines align under a
                        // hanging label.
                        if (first)
                        {
                            tabs = new string(' ', tabs.Length);
                            first = false;
                        }
                    }
                }
                // DateTime.Now is appended with the current culture's default format, stamping
                // when the rejection was reported.
                str.Append(DateTime.Now);
                // The Hand icon marks this box as an error. Ok is its only button, so its result
                // is not read.
                ProlinkMessageBox.Show(str.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                return false;
            }
            // On success the item is no longer hot and its value is set to null. A repeated
            // Execute then finds an empty value and takes the early-exit branch without writing
            // again.
            _DeviceWidget.ClearHotItem("license_key_code");
            item.SetValue(null);
            return true;
        }


    }

    /// <summary>Handles Totalizer A reset</summary>
    public class ResetTotalAOperation : OperationBase
    {
        public ResetTotalAOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Declining the confirmation returns true, the same as a successful reset. False comes
        /// only from a write the device rejects.
        /// </summary>
        public override bool Execute()
        {
            if (ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TotalizerAResetWarningmessage"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Exclamation) == MessageBoxResults.Yes)
            {
                // Writing 1 to Totalizer_Reset_1 requests the reset; the B and C resets write 1 to
                // Totalizer_Reset_2 and Totalizer_Reset_3 the same way.
                StatusCode result = Device.Write("Totalizer_Reset_1", 1);
                if (!StatusCode.IsGood(result))
                {
                    // On a device with the IsModbus feature, the status message lines are not
                    // shown. The dialog instead carries the device's write-protection message,
                    // translated through the resource provider.
                    if (Device.IsFeatureEnabled("IsModbus"))
                    {
                        // This text uses bare "\n" separators and puts the time after " \n ", so
                        // its layout differs from the CRLF-based text built in the other branch.
                        string NewErrorMessage = _DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now;
                        ProlinkMessageBox.Show(NewErrorMessage, _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                    }
                    else
                    {
                        // Non-Modbus devices get the same heading, indented message lines and
                        // timestamp as the license key error.
                        StringBuilder str = new StringBuilder();
                        str.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                        str.Append("\r\n");

                        if (!string.IsNullOrEmpty(result.Message))
                        {
                            string tabs = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                            bool first = true;
                            foreach (string err in result.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                            {
                                str.Append(tabs);
                                str.Append(_DeviceWidget.ResourceProvider.GetString(err));
                                str.Append("\r\n");

                                if (first)
                                {
                                    tabs = new string(' ', tabs.Length);
                                    first = false;
                                }
                            }
                        }
                        str.Append(DateTime.Now);
                        ProlinkMessageBox.Show(str.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                    }
                    // Both error branches end here, so the caller sees false whichever message was
                    // shown.
                    return false;
                }
                return true;
            }
            return true;
        }
    }

    /// <summary>Handles Totalizer B reset</summary>
    public class ResetTotalBOperation : OperationBase
    {
        public ResetTotalBOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// The flow matches the Totalizer A reset, differing only in the warning resource key and
        /// the Totalizer_Reset_2 parameter; a declined confirmation also returns true.
        /// </summary>
        public override bool Execute()
        {

            if (ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TotalizerBResetWarningmessage"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Exclamation) == MessageBoxResults.Yes)
            {
                // The integer 1 is written, as for the A and C resets.
                StatusCode result = Device.Write("Totalizer_Reset_2", 1);
                if (!StatusCode.IsGood(result))
                {
                    if (Device.IsFeatureEnabled("IsModbus"))
                    {
                        string NewErrorMessage = _DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now;
                        ProlinkMessageBox.Show(NewErrorMessage, _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                    }
                    else
                    {
                        StringBuilder str = new StringBuilder();
                        str.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                        str.Append("\r\n");

                        if (!string.IsNullOrEmpty(result.Message))
                        {
                            string tabs = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                            bool first = true;
                            foreach (string err in result.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                            {
                                str.Append(tabs);
                                str.Append(_DeviceWidget.ResourceProvider.GetString(err));
                                str.Append("\r\n");

                                if (first)
                                {
                                    tabs = new string(' ', tabs.Length);
                                    first = false;
                                }
                            }
                        }
                        str.Append(DateTime.Now);
                        ProlinkMessageBox.Show(str.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                    }
                    return false;
                }
                return true;
            }
            return true;
        }
    }

    /// <summary>Handles Totalizer C reset</summary>
    public class ResetTotalCOperation : OperationBase
    {
        public ResetTotalCOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// The flow matches the A and B resets, with its own warning key and the Totalizer_Reset_3
        /// parameter.
        /// </summary>
        public override bool Execute()
        {
            if (ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TotalizerCResetWarningmessage"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Exclamation) == MessageBoxResults.Yes)
            {
                StatusCode result = Device.Write("Totalizer_Reset_3", 1);
                if (!StatusCode.IsGood(result))
                {

                    if (Device.IsFeatureEnabled("IsModbus"))
                    {
                        string NewErrorMessage = _DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now;
                        ProlinkMessageBox.Show(NewErrorMessage, _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                    }
                    else
                    {
                        StringBuilder str = new StringBuilder();
                        str.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                        str.Append("\r\n");

                        if (!string.IsNullOrEmpty(result.Message))
                        {
                            string tabs = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                            bool first = true;
                            foreach (string err in result.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                            {
                                str.Append(tabs);
                                str.Append(_DeviceWidget.ResourceProvider.GetString(err));
                                str.Append("\r\n");

                                if (first)
                                {
                                    tabs = new string(' ', tabs.Length);
                                    first = false;
                                }
                            }
                        }
                        str.Append(DateTime.Now);
                        ProlinkMessageBox.Show(str.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                    }

                    return false;
                }
                return true;
            }
            return true;
        }
    }

    /// <summary>Handles All Totalizers Reset</summary>
    public class ResetALLTotalsOperation : OperationBase
    {
        public ResetALLTotalsOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// The confirm, write and error handling match the single totalizer resets; only the
        /// parameter and the written value differ.
        /// </summary>
        public override bool Execute()
        {
            if (ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TotalizeAllResetWarningmessage"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Exclamation) == MessageBoxResults.Yes)
            {
                // Unlike the single resets, this writes the Boolean true to Totalizer_Reset_All
                // rather than the integer 1.
                StatusCode result = Device.Write("Totalizer_Reset_All", true);
                if (!StatusCode.IsGood(result))
                {
                    if (Device.IsFeatureEnabled("IsModbus"))
                    {
                        string NewErrorMessage = _DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now;
                        ProlinkMessageBox.Show(NewErrorMessage, _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                    }
                    else
                    {
                        StringBuilder str = new StringBuilder();
                        str.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                        str.Append("\r\n");

                        if (!string.IsNullOrEmpty(result.Message))
                        {
                            string tabs = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                            bool first = true;
                            foreach (string err in result.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                            {
                                str.Append(tabs);
                                str.Append(_DeviceWidget.ResourceProvider.GetString(err));
                                str.Append("\r\n");

                                if (first)
                                {
                                    tabs = new string(' ', tabs.Length);
                                    first = false;
                                }
                            }
                        }
                        str.Append(DateTime.Now);
                        ProlinkMessageBox.Show(str.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                    }
                    return false;
                }
                return true;
            }
            return true;
        }
    }

    /// <summary>Handles Totalizers Start</summary>
    public class StartTotalizerOperation : OperationBase
    {
        public StartTotalizerOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Returns true on a declined confirmation or an accepted write, and false only when the
        /// device rejects the write.
        /// </summary>
        public override bool Execute()
        {
            if (ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TotalizerStartALLWarningmessage"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Exclamation) == MessageBoxResults.Yes)
            {
                // Start writes true to Totalizer_Enable_1, and StopTotalizerOperation writes false
                // to the same parameter, so the two operations set one flag in opposite
                // directions.
                StatusCode result = Device.Write("Totalizer_Enable_1", true);
                if (!StatusCode.IsGood(result))
                {
                    // The same IsModbus split as the reset operations picks between the
                    // write-protection message and the indented status lines.
                    if (Device.IsFeatureEnabled("IsModbus"))
                    {
                        string NewErrorMessage = _DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now;
                        ProlinkMessageBox.Show(NewErrorMessage, _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                    }
                    else
                    {
                        StringBuilder str = new StringBuilder();
                        str.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                        str.Append("\r\n");

                        if (!string.IsNullOrEmpty(result.Message))
                        {
                            string tabs = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                            bool first = true;
                            foreach (string err in result.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                            {
                                str.Append(tabs);
                                str.Append(_DeviceWidget.ResourceProvider.GetString(err));
                                str.Append("\r\n");

                                if (first)
                                {
                                    tabs = new string(' ', tabs.Length);
                                    first = false;
                                }
                            }
                        }
                        str.Append(DateTime.Now);
                        ProlinkMessageBox.Show(str.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                    }
                    return false;
                }
                return true;
            }
            return true;
        }
    }

    /// <summary>Handles Totalizers Stop</summary>
    public class StopTotalizerOperation : OperationBase
    {
        public StopTotalizerOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        public override bool Execute()
        {
            if (ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TotalizerStopALLWarningmessage"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Exclamation) == MessageBoxResults.Yes)
            {
                // Writing false to Totalizer_Enable_1 reverses the value the start operation
                // writes.
                StatusCode result = Device.Write("Totalizer_Enable_1", false);
                if (!StatusCode.IsGood(result))
                {
                    if (Device.IsFeatureEnabled("IsModbus"))
                    {
                        string NewErrorMessage = _DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now;
                        ProlinkMessageBox.Show(NewErrorMessage, _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                    }
                    else
                    {
                        StringBuilder str = new StringBuilder();
                        str.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                        str.Append("\r\n");

                        if (!string.IsNullOrEmpty(result.Message))
                        {
                            string tabs = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                            bool first = true;
                            foreach (string err in result.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                            {
                                str.Append(tabs);
                                str.Append(_DeviceWidget.ResourceProvider.GetString(err));
                                str.Append("\r\n");

                                if (first)
                                {
                                    tabs = new string(' ', tabs.Length);
                                    first = false;
                                }
                            }
                        }

                        str.Append(DateTime.Now);
                        ProlinkMessageBox.Show(str.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                    }
                    return false;
                }
                return true;
            }
            return true;
        }
    }

    /// <summary>Handles 8712E Totalizers Start</summary>
    public class TotalizerStartOperation8712E : OperationBase
    {
        public TotalizerStartOperation8712E(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration) { }

        /// <summary>
        /// Returns true on a declined confirmation or a completed start, and false on a rejected
        /// write or a missing TotalizerControl.
        /// </summary>
        public override bool Execute()
        {
            if (ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TotalizerStartALLWarningmessage"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Exclamation) == MessageBoxResults.Yes)
            {
                // total_control takes a command code here: this class writes 1, the stop class
                // writes 2 and the reset class writes 4.
                StatusCode result = Device.Write("total_control", 1);
                if (StatusCode.IsGood(result))
                {
                    IProLinkControl totalizerControl = _DeviceWidget.GetControl("TotalizerControl");
                    // If the widget has no TotalizerControl, the method returns false even though
                    // the device has already accepted the start command, and the button states
                    // stay as they were.
                    if (totalizerControl == null)
                        return false;

                    // The control is cast to IProLinkStatusControl so that its status can be set
                    // after it is shown.
                    IProLinkStatusControl currentControl = totalizerControl as IProLinkStatusControl;
                    _DeviceWidget.ShowControl(currentControl);

                    IProLinkControl startControl = _DeviceWidget.GetControl("Start");
                    IProLinkControl stopControl = _DeviceWidget.GetControl("Stop");
                    IProLinkControl resetControl = _DeviceWidget.GetControl("Reset");
                    // After a start, Start is disabled while Stop and Reset are enabled, so only
                    // Stop and Reset stay clickable.
                    currentControl.SetStatus("Start");
                    _DeviceWidget.DisableControl(startControl);
                    _DeviceWidget.EnableControl(stopControl);
                    _DeviceWidget.EnableControl(resetControl);
                    return true;
                }
                else
                {
                    // This error path has no IsModbus check, so every failure lists the translated
                    // status message lines.
                    StringBuilder str = new StringBuilder();
                    str.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    str.Append("\r\n");

                    if (!string.IsNullOrEmpty(result.Message))
                    {
                        string tabs = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        bool first = true;
                        foreach (string err in result.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                        {
                            str.Append(tabs);
                            str.Append(_DeviceWidget.ResourceProvider.GetString(err));
                            str.Append("\r\n");

                            if (first)
                            {
                                tabs = new string(' ', tabs.Length);
                                first = false;
                            }
                        }
                    }
                    str.Append(DateTime.Now);
                    ProlinkMessageBox.Show(str.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>Handles 8712E Totalizers Stop</summary>
    public class TotalizerStopOperation8712E : OperationBase
    {
        public TotalizerStopOperation8712E(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration) { }

        /// <summary>
        /// Mirrors the 8712E start operation, with command code 2 and the opposite button states.
        /// </summary>
        public override bool Execute()
        {
            if (ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TotalizerStopALLWarningmessage"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Exclamation) == MessageBoxResults.Yes)
            {
                // Code 2 on total_control is the stop command used by this class.
                StatusCode result = Device.Write("total_control", 2);
                if (StatusCode.IsGood(result))
                {
                    IProLinkStatusControl totalizerControl = _DeviceWidget.GetControl("TotalizerControl") as IProLinkStatusControl;
                    _DeviceWidget.ShowControl(totalizerControl);
                    IProLinkControl startControl = _DeviceWidget.GetControl("Start");
                    IProLinkControl stopControl = _DeviceWidget.GetControl("Stop");
                    IProLinkControl resetControl = _DeviceWidget.GetControl("Reset");
                    // After a stop, Stop is disabled while Start and Reset are enabled.
                    totalizerControl.SetStatus("Stop");
                    _DeviceWidget.DisableControl(stopControl);
                    _DeviceWidget.EnableControl(startControl);
                    _DeviceWidget.EnableControl(resetControl);
                    return true;
                }
                else
                {
                    StringBuilder str = new StringBuilder();
                    str.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    str.Append("\r\n");

                    if (!string.IsNullOrEmpty(result.Message))
                    {
                        string tabs = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        bool first = true;
                        foreach (string err in result.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                        {
                            str.Append(tabs);
                            str.Append(_DeviceWidget.ResourceProvider.GetString(err));
                            str.Append("\r\n");

                            if (first)
                            {
                                tabs = new string(' ', tabs.Length);
                                first = false;
                            }
                        }
                    }
                    str.Append(DateTime.Now);
                    ProlinkMessageBox.Show(str.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>Handles 8712E Totalizers Reset</summary>
    public class TotalizerResetOperation8712E : OperationBase
    {
        public TotalizerResetOperation8712E(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration) { }

        /// <summary>
        /// Start and Stop are looked up before the write and enabled right after it, whatever the
        /// result, so both stay usable even when the device rejects the reset.
        /// </summary>
        public override bool Execute()
        {
            if (ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TotalizerResetWarningmessage"), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Exclamation) == MessageBoxResults.Yes)
            {
                IProLinkControl startControl = _DeviceWidget.GetControl("Start");
                IProLinkControl stopControl = _DeviceWidget.GetControl("Stop");
                _DeviceWidget.GetControl("Reset");
                // Code 4 on total_control is the reset command. Unlike start and stop, no status
                // is set on the TotalizerControl.
                StatusCode result = Device.Write("total_control", 4);
                _DeviceWidget.EnableControl(stopControl);
                _DeviceWidget.EnableControl(startControl);
                // A successful reset returns true with no dialog. A failure shows the same
                // indented status lines as the other 8712E operations and returns false.
                if (StatusCode.IsGood(result))
                {
                    return true;
                }
                else
                {
                    StringBuilder str = new StringBuilder();
                    str.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    str.Append("\r\n");

                    if (!string.IsNullOrEmpty(result.Message))
                    {
                        string tabs = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        bool first = true;
                        foreach (string err in result.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                        {
                            str.Append(tabs);
                            str.Append(_DeviceWidget.ResourceProvider.GetString(err));
                            str.Append("\r\n");

                            if (first)
                            {
                                tabs = new string(' ', tabs.Length);
                                first = false;
                            }
                        }
                    }
                    str.Append(DateTime.Now);
                    ProlinkMessageBox.Show(str.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                    return false;
                }
            }
            // A declined reset returns true and leaves every control untouched, because the
            // lookups and enables sit inside the confirmed branch.
            return true;
        }
    }
}
