/*
 * Opens the I/O channel setup sequence that matches how a GALRAVIO device's output channels are
 * assigned. For type codes 37, 38, 39, 41, 42 and 52, Execute only reads the current channel B or
 * channel C assignment and launches the single-channel sequence for it. Types 36 and 361 take a
 * combined channel setting from the widget, turn it into a channel B and channel C type pair with
 * GetChannelType, write both to the device, and then launch the paired sequence that
 * GetUsecaseSequence picks. Any exception is logged and swallowed, and Execute reports success in
 * every case.
 */
namespace ProLink.DeviceUI
{
    using System;
    using GALRAVIO.Device;
    using NLog;
    using ProLink.Core;
    using ProLink.Core.Client;

    /// <summary>
    /// Config IO channel Wizard operation
    /// launches the usecase channel based on the
    /// Channel-b and Channel-c assignment
    /// </summary>
    internal class ConfigIOChannelOperation : SequenceOperationBase
    {
        // The widget sets Device after building the operation, so the device is taken when the operation runs; it is
        // null when the device is not a GALRAVIODevice, and Execute then does nothing.
        private GALRAVIODevice _Device => Device as GALRAVIODevice;
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigIOChannelOperation"/> class.
        /// </summary>
        /// <param name="deviceDataConfiguration">The device data configuration.</param>
        public ConfigIOChannelOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }
        /// <summary>
        /// Executes this operation.
        /// Launches the channel screen based on
        /// channel assignment
        /// </summary>
        /// <returns>Returns true on success, otherwise false</returns>
        public override bool Execute()
        {
            // Everything below runs in one try block, so a failed device read or write, or a
            // channel setting that cannot be converted, ends the operation at the catch instead of
            // propagating to the caller.
            try
            {
                // A device that is not a GALRAVIODevice gets no sequence at all, and the method
                // still returns true.
                if (_Device != null)
                {
                    var deviceTypeCode = _Device.Identity.DeviceTypeCode;
                    // The switch and the if blocks after it test distinct type codes, so at most
                    // one of them acts for a given device.
                    switch (deviceTypeCode)
                    {
                        case 38:
                        case 39:
                        case 41:
                        case 42:

                            {
                                // Channel B is read again for each comparison; an assignment that
                                // is neither frequency output nor DO/power-off launches nothing.
                                if (_Device.GetChannelBAssignment() == (int)Enums.ChannelType.FrequencyOutput)
                                {
                                    LaunchSequence("FOChannelSequence");
                                }
                                else if (_Device.GetChannelBAssignment() == (int)Enums.ChannelType.DOChannelOrPowerOff)
                                {
                                    LaunchSequence("DOChannelSequence");
                                }
                            }

                            break;
                    }

                    // Same as the group above, with a third choice: a discrete-input assignment on
                    // channel B launches the DI sequence.
                    if (deviceTypeCode == 52)
                    {
                        if (_Device.GetChannelBAssignment() == (int)Enums.ChannelType.FrequencyOutput)
                        {
                            LaunchSequence("FOChannelSequence");
                        }
                        else if (_Device.GetChannelBAssignment() == (int)Enums.ChannelType.DOChannelOrPowerOff)
                        {
                            LaunchSequence("DOChannelSequence");
                        }
                        else if (_Device.GetChannelBAssignment() == (int)Enums.ChannelType.DIChannel)
                        {
                            LaunchSequence("DIChannelSequence");
                        }
                    }

                    // This type is decided by channel C rather than channel B.
                    if (deviceTypeCode == 37)
                    {
                        if (_Device.GetChannelCAssignment() == (int)Enums.ChannelType.FrequencyOutput)
                        {
                            LaunchSequence("FOChannelSequence");
                        }
                        else if (_Device.GetChannelCAssignment() == (int)Enums.ChannelType.DOChannelOrPowerOff)
                        {
                            LaunchSequence("DOChannelSequence");
                        }
                    }

                    if (deviceTypeCode == 36 || deviceTypeCode == 361)
                    {
                        // The combined B/C choice is read from the widget item rather than the
                        // device; if the item is missing or is not an EnumDataItem, nothing is
                        // written or launched.
                        EnumDataItem enumDataItem = _DeviceWidget.GetItem("ChannelConfigItems") as EnumDataItem;
                        if (enumDataItem == null)
                        {
                            return true;
                        }

                        var hotItems = new ItemValueCollection();
                        ItemResultCollection itemsResult = null;
                        DiagnosticInfoCollection diagnosticInfo = null;

                        //Channel B and Channel C
                        int channelB = -1;
                        int channelC = -1;
                        // GetChannelType leaves both values at -1 for a setting outside 0 to 7,
                        // and every mapped pair has values of 1 or more, so the two checks below
                        // stop only on an unmapped setting.
                        GetChannelType(enumDataItem, out channelB, out channelC);
                        if (channelB < 1)
                        {
                            return true;
                        }
                        if (channelC < 1)
                        {
                            return true;
                        }

                        // The pair is written as the two assignment items together in one Write
                        // call, B first; for example, setting 4 writes
                        // OutputChannelBTypeAssignment = 1 and OutputChannelCTypeAssignment = 4.
                        ItemValue itemValue = new ItemValue()
                        {
                            Name = "OutputChannelBTypeAssignment",
                            Value = channelB
                        };
                        hotItems.Add(itemValue);

                        itemValue = new ItemValue()
                        {
                            Name = "OutputChannelCTypeAssignment",
                            Value = channelC
                        };
                        hotItems.Add(itemValue);

                        // Only the overall status is checked; the per-item results and diagnostics
                        // returned through the out parameters are not examined.
                        var status = Device.Write(new OperationContext(), hotItems, out itemsResult, out diagnosticInfo);
                        if (StatusCode.IsGood(status))
                        {
                            // The follow-on sequence is chosen from the assignments the device
                            // object reports after the write, not from channelB and channelC, and
                            // an empty name means no sequence is launched.
                            string sequence = GetUsecaseSequence();
                            if (!string.IsNullOrEmpty(sequence))
                            {
                                LaunchSequence(sequence);
                            }
                        }
                    }
                }
            }
            catch (Exception unhandledException)
            {
                // Logged at Debug level only; the exception does not reach the caller.
                log.Debug("Error occured while launching channel screen on Config IO wizard", unhandledException);
            }
            // Returned on every path, including when nothing was launched or an exception was
            // caught.
            return true;
        }

        /// <summary>
        /// Gets the type of the channel.
        /// </summary>
        /// <param name="enumDataItem">The enum data item.</param>
        /// <param name="channelB">The channel b.</param>
        /// <param name="channelC">The channel c.</param>
        private void GetChannelType(EnumDataItem enumDataItem, out int channelB, out int channelC)
        {
            // Both outputs start at -1, so the default case, which returns early, hands back -1
            // for each.
            channelB = -1;
            channelC = -1;
            // The setting's Value is converted to an int and mapped to a B/C type pair: channel B
            // is 3 for settings 0 to 2, 1 for 3 to 5 and 4 for 6 and 7, while channel C steps
            // through 1, 4, 5 in the first two groups and 4, 5 in the last.
            switch (Convert.ToInt32(enumDataItem.Value))
            {
                case 0:
                    channelB = 3;//MA
                    channelC = 1;//FO
                    break;
                case 1:
                    channelB = 3;
                    channelC = 4;//DO
                    break;
                case 2:
                    channelB = 3;
                    channelC = 5;//DI
                    break;
                case 3:
                    channelB = 1;//FO
                    channelC = 1;//FO
                    break;
                case 4:
                    channelB = 1;
                    channelC = 4;//DO
                    break;
                case 5:
                    channelB = 1;
                    channelC = 5;//DI
                    break;
                case 6:
                    channelB = 4;//DO
                    channelC = 4;
                    break;
                case 7:
                    channelB = 4;
                    channelC = 5;//DI
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Maps the device's current channel B and C assignments to a paired sequence name by
        /// testing eight B/C combinations in order; any other pair, such as channel B as DI,
        /// returns the empty string.
        /// </summary>
        private string GetUsecaseSequence()
        {
            string usecase = string.Empty;
            if (_Device.GetChannelBAssignment() == (int)Enums.ChannelType.MeterAssigned && _Device.GetChannelCAssignment() == (int)Enums.ChannelType.FrequencyOutput)
            {
                usecase = "MAFOSequence";
            }
            else if (_Device.GetChannelBAssignment() == (int)Enums.ChannelType.MeterAssigned && _Device.GetChannelCAssignment() == (int)Enums.ChannelType.DOChannelOrPowerOff)
            {
                usecase = "MADOSequence";
            }
            else if (_Device.GetChannelBAssignment() == (int)Enums.ChannelType.MeterAssigned && _Device.GetChannelCAssignment() == (int)Enums.ChannelType.DIChannel)
            {
                usecase = "MADISequence";
            }
            else if (_Device.GetChannelBAssignment() == (int)Enums.ChannelType.FrequencyOutput && _Device.GetChannelCAssignment() == (int)Enums.ChannelType.FrequencyOutput)
            {
                usecase = "FOFOSequence";
            }
            else if (_Device.GetChannelBAssignment() == (int)Enums.ChannelType.FrequencyOutput && _Device.GetChannelCAssignment() == (int)Enums.ChannelType.DOChannelOrPowerOff)
            {
                usecase = "FODOSequence";
            }
            else if (_Device.GetChannelBAssignment() == (int)Enums.ChannelType.FrequencyOutput && _Device.GetChannelCAssignment() == (int)Enums.ChannelType.DIChannel)
            {
                usecase = "FODISequence";
            }
            else if (_Device.GetChannelBAssignment() == (int)Enums.ChannelType.DOChannelOrPowerOff && _Device.GetChannelCAssignment() == (int)Enums.ChannelType.DOChannelOrPowerOff)
            {
                usecase = "DODOSequence";
            }
            else if (_Device.GetChannelBAssignment() == (int)Enums.ChannelType.DOChannelOrPowerOff && _Device.GetChannelCAssignment() == (int)Enums.ChannelType.DIChannel)
            {
                usecase = "DODISequence";
            }
            return usecase;
        }
    }
}
