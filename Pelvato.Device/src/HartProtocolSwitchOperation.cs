/*
 * Switches a connected HART device between revisions 5 and 7, and opens broadcast message screens.
 * Both switch operations read the "UniversalRevisionScreen" item. If it has no pending edit, they
 * hand off to the base write. Otherwise they ask the user to confirm, write "HART5" or "HART7" to
 * the "Message" item, and on a good status clear that edit and disconnect the device. After a
 * successful switch, the other pending edits are marked unread and reported, and Execute returns
 * false. The two view operations launch a use case chosen by the operation name or by the burst
 * command number.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.Core.Configuration;
using ProLink.MessageBox;
using NLog;
using System.Text;
using System;
using System.Linq;

namespace Pelvato.Device
{
    /// <summary>
    /// Writes a HART revision change and then drops the connection. If the revision item is not
    /// being edited, it behaves as a normal hot-item write.
    /// </summary>
    class HartProtocolSwitchOperation : PropertyGridWriteHotItemsOperation, IOperation, IDisposable
    {
        /// <summary>
        /// Shared by Execute and PopupMessage. PopupMessage sets it when a write is attempted but
        /// leaves it alone when the user answers No or the item is missing, so Execute then returns
        /// whatever an earlier call left here.
        /// </summary>
        bool returnValue;
        public HartProtocolSwitchOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            // The device type code is read here but never used below.
            var value = Device.Identity.DeviceTypeCode;
            // The revision item drives the whole operation. Without it, nothing is written and the
            // method reports failure.
            var universalRevitem = _DeviceWidget.GetItem("UniversalRevisionScreen");

            if (universalRevitem == null) return false;

            // With no pending revision edit, the base class writes the other edits as usual and no
            // confirmation or disconnect happens.
            if (!universalRevitem.IsHot)
            {
                return base.Execute();
            }

            // The switch path continues only when DeathByStupidity returns true. Otherwise nothing
            // is written.
            if (!DeathByStupidity())
            {
                return false;
            }

            //For HART5 and HART7 coversion
            switch ((Convert.ToString(universalRevitem.Value)))
            {
                // The value is compared as text. Any value other than "5" or "7" skips the prompt
                // and leaves returnValue unchanged.
                case "5":
                    // Both revisions share one confirmation resource key. Only the conversion text
                    // written to the device differs.
                    returnValue = PopupMessage("DisconnectMsg_HART5_and_HART7", "HART5");
                    break;
                case "7":
                    returnValue = PopupMessage("DisconnectMsg_HART5_and_HART7", "HART7");
                    break;
            }

            // After a successful switch, any other pending edits were never written. They are
            // marked unread and reported as rejected, and the method returns false.
            if (returnValue)
            {
                // PopupMessage has already cleared the revision edit on success, so this
                // collection holds only the other pending edits.
                var invalidHotItems = _DeviceWidget.GetHotItems();
                foreach (ItemValue item in invalidHotItems)
                {
                    // Each pending edit's data item is looked up by name so its status can be set
                    // on the widget.
                    _DeviceWidget.GetItem(item.Name).Status = IOStatus.NotRead;
                }
                returnValue = false;

                if (invalidHotItems.Count > 0)
                {
                    // The text is the rejected-value resource, a blank line, the write-protection
                    // message resource and the current time.
                    ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                        _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now,
                        _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Asks for confirmation, then writes the target revision to "Message". On a good status it
        /// clears the revision edit, marks the device info screen as not connected, sets the
        /// communication status to error and disconnects, returning true. On a bad status it shows
        /// the device's error lines and returns false.
        /// </summary>
        public bool PopupMessage(string message, string ConversionMessage)
        {
            var universalRevitem = _DeviceWidget.GetItem("UniversalRevisionScreen");
            // The write proceeds only on a Yes result.
            var messageBoxResult = ProlinkMessageBox.Show(Device.ResourceProvider.GetString(message), Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo);
            // The dialog is shown before the null check, so a missing item still prompts the user
            // but writes nothing.
            if (universalRevitem != null && messageBoxResult == MessageBoxResults.Yes)
            {
                var result = Device.Write("Message", ConversionMessage);
                if (!StatusCode.IsGood(result))
                {
                    StringBuilder error = new StringBuilder();
                    error.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    error.Append("\r\n");

                    // An empty or null device message gives just the rejected-value line followed
                    // by the time.
                    if (!string.IsNullOrEmpty(result.Message))
                    {
                        string prefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        bool first = true;

                        // Each line of the device message is used as a resource key and placed on
                        // its own line.
                        foreach (string errorMessage in result.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                        {
                            error.Append(prefix);
                            error.Append(_DeviceWidget.ResourceProvider.GetString(errorMessage));
                            error.Append("\r\n");

                            if (first)
                            {
                                // Later lines are indented to line up under the first. For
                                // example, if the resource gives "Device", the prefix "Device: "
                                // is 8 characters, so the second line starts with 8 spaces.
                                prefix = new string(' ', prefix.Length);
                                first = false;
                            }
                        }
                    }
                    error.Append(DateTime.Now);
                    ProlinkMessageBox.Show(error.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                           MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                    returnValue = false;
                    // The revision item is marked unread. Its pending edit is not cleared in this
                    // branch.
                    universalRevitem.Status = IOStatus.NotRead;
                }
                else
                {
                    // This clears the edit before Execute reads the hot items again, so the
                    // revision item is not marked unread or counted as rejected.
                    _DeviceWidget.ClearHotItem("UniversalRevisionScreen");

                    // If the device info widget or its "ProtocolName" control is absent, the
                    // status update is skipped and the disconnect still runs.
                    IDeviceWidget DeviceInfo = Device.Context.GetWidget("DeviceInfoWidgetScreen");
                    if (DeviceInfo != null)
                    {
                        IProLinkStatusControl statusControl = DeviceInfo.GetControl("ProtocolName") as IProLinkStatusControl;
                        if (statusControl != null)
                        {
                            statusControl.SetStatus("DeviceNotConnected");
                        }
                    }
                    // The session is marked as errored before disconnecting because the device is
                    // about to change protocol.
                    Device.DeviceCommunicationStatus = CommunicationStatus.Error;

                    // Simulated and offline sessions disconnect through their data source. Live
                    // ones go through the connection service.
                    if (_DeviceWidget.Context.Device.Identity.ConnectionType.Contains("simulation") || _DeviceWidget.Context.Device.Identity.ConnectionType.Contains("offline"))
                    {

                        _DeviceWidget.Device.DataSource.Disconnect();
                    }
                    else
                    {
                        // A live session is disconnected by the DeviceID of the context's device.
                        _DeviceWidget.Context.ConnectionService.DisconnectDevice(_DeviceWidget.Context.Device.DeviceID);
                    }

                    returnValue = true;
                }
            }
            return returnValue;
        }

    }

    /// <summary>
    /// A HART 5/7 switch for devices that support it. Offline, simulated and older device models
    /// fall back to the plain communication write.
    /// </summary>
    class HartProtocolSwitchOperationHart5to7 : CommunicationOperation
    {
        /// <summary>
        /// Holds the result of the most recent HartSwitchMethod call.
        /// </summary>
        bool hartSwitch;
        bool returnValue = true;
        public HartProtocolSwitchOperationHart5to7(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            // Offline and simulated sessions never reach the switch path. They write through the
            // base operation.
            if (Device.IsFeatureEnabled("IsOffline") || Device.IsFeatureEnabled("IsSimulation"))
            {
                return base.Execute();
            }
            // The && binds tighter than ||, so this reads as (revision < 3 and type 58) or
            // (software < 104 and type 60).
            if (Device.Identity.FieldDeviceRevision < 3 && Device.Identity.DeviceTypeCode == 58 || Device.Identity.SoftwareRevision < 104 && Device.Identity.DeviceTypeCode == 60) // for 700,800
            {
                // For these device models the base write runs with neither the switch path nor the
                // device ID range check.
                return base.Execute();
            }
            var universalRevitem = _DeviceWidget.GetItem("UniversalRevisionScreen");

            // A missing revision item fails the operation before any write.
            if (universalRevitem == null) return false;

            if (!universalRevitem.IsHot)
            {
                var t_hotItems = _DeviceWidget.GetHotItems();
                // A pending device ID edit is range-checked before the base write is allowed.
                if (t_hotItems.Contains("700HartDevID_700"))
                {
                    // The pending value is checked as text. For example, "16777216" is rejected
                    // with the range message, and "abc" or "12.5" with the positive-integer
                    // message.
                    var value = t_hotItems["700HartDevID_700"].Value.ToString();
                    bool stateValue = Evaluate(value);
                    if (!stateValue)
                    {
                        // A rejected device ID stops the whole write, so none of the other pending
                        // edits are sent either.
                        return stateValue;
                    }
                }
                return base.Execute();
            }

            // As in the other switch, a false result from DeathByStupidity stops the switch before
            // any prompt.
            if (!DeathByStupidity())
            {
                return false;
            }
            if (universalRevitem.IsHot)
            {

                // The result is false for values other than "5" or "7", when the user declines, or
                // when the write fails.
                hartSwitch = HartSwitchMethod(Convert.ToString(universalRevitem.Value));
                if (hartSwitch)
                {
                    // After a good switch the revision edit has been cleared, so only the other
                    // pending edits are marked unread here.
                    var invalidHotItems = _DeviceWidget.GetHotItems();
                    foreach (ItemValue item in invalidHotItems)
                    {
                        _DeviceWidget.GetItem(item.Name).Status = IOStatus.NotRead;
                    }
                    // As in the other switch: pending edits that were not written are marked
                    // unread and reported.
                    returnValue = false;

                    // The rejection dialog appears only when other edits were pending. The method
                    // returns false either way.
                    if (invalidHotItems.Count > 0)
                    {
                        ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                            _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now,
                            _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                    }
                    return returnValue;
                }
            }
            // When the switch is declined or fails, the instance field is returned. It starts as
            // true and may have been set to false by an earlier run.
            return returnValue;
        }

        /// <summary>
        /// Maps the revision text to the conversion text that is written. Unmatched values return
        /// false without prompting.
        /// </summary>
        private bool HartSwitchMethod(string UniversalRev)
        {
            bool returnvalue = false;
            switch (UniversalRev)
            {
                case "5":
                    returnvalue = PopupMessage("switching_between_HART5_and_HART7", "HART5");
                    break;
                case "7":
                    returnvalue = PopupMessage("switching_between_HART5_and_HART7", "HART7");
                    break;
            }
            return returnvalue;
        }

        /// <summary>
        /// Uses the same confirmation, write and error formatting as the first class. On success,
        /// though, it only clears the revision edit and disconnects through the connection service.
        /// Its local result means it returns true only after a good write.
        /// </summary>
        public bool PopupMessage(string message, string ConversionMessage)
        {
            bool returnValue = false;
            var universalRevitem = _DeviceWidget.GetItem("UniversalRevisionScreen");
            // The prompt appears even when the revision item is missing. The null check then skips
            // the write.
            var messageBoxResult = ProlinkMessageBox.Show(Device.ResourceProvider.GetString(message), Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo);
            if (universalRevitem != null && messageBoxResult == MessageBoxResults.Yes)
            {
                var result = Device.Write("Message", ConversionMessage);
                if (!StatusCode.IsGood(result))
                {
                    StringBuilder error = new StringBuilder();
                    error.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    error.Append("\r\n");

                    if (!string.IsNullOrEmpty(result.Message))
                    {
                        string prefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        bool first = true;

                        // Each line of the device message is translated through the resource
                        // provider, with the same prefix alignment as in the first class.
                        foreach (string errorMessage in result.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                        {
                            error.Append(prefix);
                            error.Append(_DeviceWidget.ResourceProvider.GetString(errorMessage));
                            error.Append("\r\n");

                            if (first)
                            {
                                prefix = new string(' ', prefix.Length);
                                first = false;
                            }
                        }
                    }
                    error.Append(DateTime.Now);
                    ProlinkMessageBox.Show(error.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                           MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                    // On failure the revision item is marked hot again so the user can retry.
                    _DeviceWidget.SetHotItem("UniversalRevisionScreen");
                    universalRevitem.Status = IOStatus.NotRead;
                    returnValue = false;
                }
                else
                {
                    _DeviceWidget.ClearHotItem("UniversalRevisionScreen");
                    // Offline and simulated sessions, as flagged by IsFeatureEnabled, return
                    // earlier in Execute, so this always goes through the connection service.
                    _DeviceWidget.Context.ConnectionService.DisconnectDevice(_DeviceWidget.Context.Device.DeviceID);
                    returnValue = true;
                }
            }
            return returnValue;

        }

        /// <summary>
        /// Accepts only integers from 0 to 16777215, the largest value that fits in 24 bits. The
        /// negative check can never be true for a uint.
        /// </summary>
        private bool Evaluate(string value)
        {
            uint parseValue = 0;
            // TryParse for uint rejects signs, decimals and empty text. For example, "-3" and ""
            // both show the positive-integer message.
            if (!uint.TryParse(value, out parseValue) || (parseValue < 0))
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("EnteraPositiveInteger"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Asterisk);
                return false;
            }
            else if (parseValue > 16777215u)
            {
                // For example, 16777216 (2^24) is one past the limit and shows this range message.
                ProlinkMessageBox.Show(ResourceProvider.GetString("EnterIntbw0_16777215"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Asterisk);
                return false;
            }
            return true;
        }

    }
    /// <summary>
    /// Opens the broadcast information screen that matches the operation name. Other names do
    /// nothing.
    /// </summary>
    class ViewConfigureMessageOperation : OperationBase, IOperation, IDisposable
    {
        public ViewConfigureMessageOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            // Each of the three operation names opens its own broadcast info use case.
            switch (OperationDefinition.Name)
            {
                case "ViewConfigureMessage1Operation":
                    Device.Context.UseCaseController.LaunchUseCase("ViewConfigureMessage1BroadcastInfo");
                    break;

                case "ViewConfigureMessage2Operation":
                    Device.Context.UseCaseController.LaunchUseCase("ViewConfigureMessage2BroadcastInfo");
                    break;

                case "ViewConfigureMessage3Operation":
                    Device.Context.UseCaseController.LaunchUseCase("ViewConfigureMessage3BroadcastInfo");
                    break;
            }
            // Unmatched names launch nothing and still report success.
            return true;
        }

    }
    //Message1 BroadCast Operation...
    class ViewConfigureMessage1BroadcastOperation : OperationBase, IOperation, IDisposable
    {

        public ViewConfigureMessage1BroadcastOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Opens the configuration screen for the current burst command. Command 48 and unlisted
        /// commands open nothing.
        /// </summary>
        public override bool Execute()
        {
            // The burst command number picks which message 1 configuration screen to open.
            var burstResult = _DeviceWidget.GetItem("burst_command_number");
            // burstResult is dereferenced without a null check, so the burst command item must
            // exist.
            if (burstResult.Value != null)
            {
                // The value is converted with Convert.ToInt16. For example, a stored 9 selects the
                // selectable-variables-with-status screen.
                switch (Convert.ToInt16(burstResult.Value))
                {
                    //Commmand 48 will not Enable any Broadcast options...
                    case 48:
                        break;
                    //Commmand 1-PV
                    case 1:
                        _DeviceWidget.Context.UseCaseController.LaunchUseCase("ViewConfigureMessage1PrimaryVariableOnly");
                        break;
                    //Commmand 2-PV
                    case 2:
                        _DeviceWidget.Context.UseCaseController.LaunchUseCase("ViewConfigureMessage1PvPercentRange");
                        break;
                    //Commmand 3-PV
                    case 3:
                        _DeviceWidget.Context.UseCaseController.LaunchUseCase("ViewConfigureMessage1MessagevariablesTriggermode");
                        break;
                    //Commmand 9-PV
                    case 9:
                        _DeviceWidget.Context.UseCaseController.LaunchUseCase("ViewConfigureMessage1SelectableVariablesStatus");
                        break;
                    //Commmand 33-PV
                    case 33:
                        _DeviceWidget.Context.UseCaseController.LaunchUseCase("ViewConfigureMessage1SelectableVariables");
                        break;
                }
            }
            // Success is reported even when the value is null or no screen was launched.
            return true;
        }
    }
}
