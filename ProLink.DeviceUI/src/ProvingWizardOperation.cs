/*
 * Writes the proving wizard's settings from the ProvingSettingsPropertyGridWidget to the connected
 * device and reports whether the writes it treats as required succeeded. Execute picks one of two
 * write sequences by device generation and type code: WriteHotItemsGen5 for Gen5 devices and type
 * codes 76, 79 and 82, and WriteHotItems for the rest. Both sequences write the prove-by-code
 * source, its unit, the pulses per unit, a computed frequency factor and the flow rate factor,
 * then set damping, filter and DSP settings, clearing IsHot on items once they are written. The
 * frequency factor divides by a time factor looked up from the unit code in a map that AddItems
 * fills in the constructor. _IsRejected records that a detailed message has already been shown, so
 * Execute skips its generic rejection message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.MessageBox;
using System.Windows.Threading;
using NLog;
using GALRAVIO.Device;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Implements IOperation to write factors and other configuration necessary for calibration
    /// </summary>
    public class ProvingWizardOperation : SequenceOperationBase, IOperation
    {
        /// <summary>
        /// Set to true by either write sequence after it has shown its own detailed message for a
        /// rejected pulses, frequency factor or flow rate write; Execute reads it to avoid showing
        /// a second, generic message. This class only ever sets it to true, so once set it also
        /// silences the generic message on later Execute calls unless a caller clears it through
        /// IsRejected.
        /// </summary>
        private bool _IsRejected = false;

        /// <summary>
        /// Indicate if the write operation has been rejected
        /// </summary>
        public bool IsRejected
        {
            get { return _IsRejected; }
            set { _IsRejected = value; }
        }

        /// <summary>
        /// Receives the exceptions caught by both write sequences.
        /// </summary>
        readonly Logger log = LogManager.GetCurrentClassLogger();

        #region IOperation Implementation
        /// <summary>
        /// Constructs a ProvingWizardOperation instance
        /// </summary>
        /// <param name="deviceDataConfiguration">Device configuration context</param>
        public ProvingWizardOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
            // The time factor map must be filled before Execute runs, because both write sequences
            // read it through GetTimeconvertionvalue.
            AddItems();
        }

        /// <summary>
        /// Write Changes All for base on the device type
        /// </summary>
        public override bool Execute()
        {
            bool stutus = false;

            // Gen5 devices and type codes 76, 79 and 82 take the Gen5 sequence; every other device
            // takes WriteHotItems.
            if (Device.IsGen5Device || Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 79
                || Device.Identity.DeviceTypeCode == 82)
            {
                stutus = WriteHotItemsGen5();
            }
            else
            {
                stutus = WriteHotItems();
            }

            // A false result that already produced a specific message sets _IsRejected. Only other
            // failures, including exceptions caught and logged inside the sequences, get this
            // generic message, which is built from the rejection text, the device's write
            // protection message and the current time.
            if (!stutus && !_IsRejected)
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n"
                  + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage())
                  + " \n" + DateTime.Now.ToString(),
                  ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
            }

            return stutus;
        }

        /// <summary>
        /// Writes values associated with this operation if any
        /// </summary>
        private bool WriteHotItems()
        {
            // Nothing reassigns ret, so reaching the end of the try block means success; every
            // failure leaves through an early return of false.
            bool ret = true;
            try
            {
                // The channel B and C type assignments are written as 1 only for non-Gen5 devices
                // whose type code is not in this list.
                if (Device.Identity.DeviceTypeCode != 36
                    && Device.Identity.DeviceTypeCode != 361
                    && !Device.IsGen5Device
                    && Device.Identity.DeviceTypeCode != 76
                    && Device.Identity.DeviceTypeCode != 82)
                {
                    if (!StatusCode.IsGood(Device.Write("OutputChannelBTypeAssignment", 1))
                        && !StatusCode.IsGood(Device.Write("OutputChannelCTypeAssignment", 1)))
                    {
                        return false;
                    }
                }

                // When the I/O channel screen widget exists, its pending hot items are written
                // first. The channel B and C assignments are then read to decide the frequency
                // output mode.
                IDeviceWidget widget = Device.Context.GetWidget("ConfigIOChannelScreenWidget");
                if (widget != null)
                {
                    widget.WriteHotItems();

                    // Both tags must exist in the device configuration before they are read; if
                    // either is missing, the frequency output mode step is skipped without
                    // failing.
                    NDDADataItemDefinition outputChannelA = Device.NDDADeviceConfiguration.GetDataItemTag("OutputChannelBTypeAssignment");
                    NDDADataItemDefinition outputChannelB = Device.NDDADeviceConfiguration.GetDataItemTag("OutputChannelCTypeAssignment");
                    if (outputChannelA != null && outputChannelB != null)
                    {
                        string channelBAssignment = Device.ReadValue<string>("OutputChannelBTypeAssignment");
                        string channelCAssignment = Device.ReadValue<string>("OutputChannelCTypeAssignment");
                        // FrequencyOutputMode is set to 2 only when both channels report
                        // assignment "1", and a rejection of that write fails the whole sequence.
                        if (channelBAssignment == "1" &&
                            channelCAssignment == "1")
                        {
                            if (!StatusCode.IsGood(Device.Write("FrequencyOutputMode", 2)))
                            {
                                return false;
                            }
                        }
                    }
                }
                // The proving settings widget supplies every value written from here on.
                IDeviceWidget w = Device.Context.GetWidget("ProvingSettingsPropertyGridWidget");
                DataItem proveByCode = w.GetItem("ProveByCode");
                // The prove-by-code source is written only when the user has changed it (IsHot)
                // and the device is neither Gen5 nor type code 76, 79 or 82.
                if (proveByCode != null && proveByCode.IsHot && !Device.IsGen5Device
                    && Device.Identity.DeviceTypeCode != 76
                    && Device.Identity.DeviceTypeCode != 79
                    && Device.Identity.DeviceTypeCode != 82)
                {
                    // Type codes 37, 41 and 39 take the source in PrimaryMAOVariableCode; all
                    // others use FreqPulseOutputVariableCode. A successful write clears IsHot so
                    // the value is not written again, and a rejected one fails the sequence.
                    if (Device.Identity.DeviceTypeCode == 37
                        || Device.Identity.DeviceTypeCode == 41
                        || Device.Identity.DeviceTypeCode == 39)
                    {
                        if (StatusCode.IsGood(Device.Write("PrimaryMAOVariableCode", Convert.ToInt32(proveByCode.Value))))
                        {
                            proveByCode.IsHot = false;
                        }
                        else
                        {
                            return false;
                        }
                    }

                    else if (StatusCode.IsGood(Device.Write("FreqPulseOutputVariableCode", Convert.ToInt32(proveByCode.Value))))
                    {
                        proveByCode.IsHot = false;
                    }
                    else
                        return false;
                }
                // The unit is written to a tag that is found indirectly. The loop reads the
                // current FreqPulseOutputVariableCode from the device, finds the
                // ProveByCodeEnumeration item whose value matches it, looks up the data item tag
                // named after that item, and writes the unit to the tag named by that item's Unit
                // element.
                DataItem proveByCodeUnit = w.GetItem("ProveByCodeUnit");
                if (proveByCodeUnit != null && proveByCodeUnit.IsHot && proveByCode != null)
                {
                    // If the enumeration is not defined, the unit is left unwritten and still hot.
                    EnumerationDefinition EnumProveByCode = Device.NDDADeviceConfiguration.GetEnumeration("ProveByCodeEnumeration");
                    if (EnumProveByCode != null)
                        foreach (EnumItemDefinition enumItem in EnumProveByCode.Children.OfType<EnumItemDefinition>())
                        {
                            object outputVariableSource = null;
                            Device.Read("FreqPulseOutputVariableCode", out outputVariableSource);

                            if (outputVariableSource.ToString() == enumItem.Value.ToString())
                            {
                                NDDADataItemDefinition proveByCodeDataItem = Device.NDDADeviceConfiguration.GetDataItemTag(enumItem.Name);
                                if (proveByCodeDataItem != null)
                                {
                                    ElementDefinition proveByUnitItem = proveByCodeDataItem.GetElement("Unit") as ElementDefinition;
                                    if (!StatusCode.IsGood(Device.Write(proveByUnitItem.Value, proveByCodeUnit.Value)))
                                    {
                                        // The loop stops at the first match whether or not the
                                        // write succeeds. A rejected unit write leaves the item
                                        // hot but does not fail the sequence.
                                        break;
                                    }
                                    else
                                    {
                                        // Recording the written value as the device value and
                                        // clearing IsHot marks the unit as in step with the
                                        // device.
                                        proveByCodeUnit.DeviceValue = proveByCodeUnit.Value;
                                        proveByCodeUnit.IsHot = false;
                                        break;
                                    }
                                }
                            }

                        }
                }
                // Without the ProcessFluidMaXFlow item, the pulses, frequency factor and flow rate
                // writes are all skipped.
                DataItem FlowrateFactor = w.GetItem("ProcessFluidMaXFlow");
                DataItem ProvingPulse = w.GetItem("ProvingPulses");
                if (FlowrateFactor != null)
                {
                    // Frequency factor = flow rate factor × pulses ÷ the time factor for the
                    // selected unit code. For example, a flow rate factor of 100 and 1000 pulses,
                    // with a unit code mapped to 60, gives 100 × 1000 ÷ 60 ≈ 1666.67. An unlisted
                    // or unparsable unit code divides by 1.
                    double FrequencyFactor = ((Convert.ToDouble(FlowrateFactor.Value) * Convert.ToDouble(ProvingPulse.Value)) / GetTimeconvertionvalue(proveByCodeUnit));
                    // The three writes run in this order, and the sequence stops at the first
                    // rejection. Each rejection shows a message naming the wizard value and the
                    // device parameter, then sets _IsRejected so Execute does not add its generic
                    // message.
                    if (!StatusCode.IsGood(Device.Write("FrequencyOutputPulsesPerUnit", ProvingPulse.Value)))
                    {
                        _IsRejected = true;
                        ProlinkMessageBox.Show(string.Format(ResourceProvider.GetString("ProvingWizardWriteOperation"), ResourceProvider.GetString("ProvingPulses"),
               ResourceProvider.GetString("FrequencyOutputPulsesPerUnit")) + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage())
               + "\n" + DateTime.Now.ToString(),
               ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                        return false;

                    }
                    if (!StatusCode.IsGood(Device.Write("FrequencyInputFrequency", FrequencyFactor)))
                    {
                        ProlinkMessageBox.Show(string.Format(ResourceProvider.GetString("ProvingWizardWriteOperation"),
                            ResourceProvider.GetString("CalculatedFrequencyFactor"), ResourceProvider.GetString("FrequencyFactor"))
                              + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage())
                             + "\n" + DateTime.Now.ToString(),
                 _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                        _IsRejected = true;
                        return false;
                    }
                    if (!StatusCode.IsGood(Device.Write("FrequencyOutputFlowrate", FlowrateFactor.Value)))
                    {
                        // This message is shown through the application dispatcher's Invoke at
                        // normal priority, unlike the two above, which call ProlinkMessageBox.Show
                        // directly.
                        System.Windows.Application.Current.Dispatcher.Invoke(
                                       DispatcherPriority.Normal,
                                        (System.Action)delegate()
                                        {
                                            ProlinkMessageBox.Show(string.Format(ResourceProvider.GetString("ProvingWizardWriteOperation"),
                            ResourceProvider.GetString("ProcessFluidMaXFlow"), ResourceProvider.GetString("FrequencyOutputFlowrate"))
                                              + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage())
                                             + "\n" + DateTime.Now.ToString(),
                                 _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                                        }
                                   );
                        _IsRejected = true;
                        return false;
                    }

                    // Both items are cleared only after all three writes are accepted, so any
                    // rejection leaves them hot.
                    FlowrateFactor.IsHot = false;
                    ProvingPulse.IsHot = false;
                }

                // All three settings are written before any status is checked, so a failure in one
                // does not stop the others from being written; any error among them fails the
                // sequence.
                StatusCode status = Device.Write("FlowRateInternalDamping", 0);
                StatusCode statusD = Device.Write("DensityInternalDamping", 0);
                StatusCode statusIO = Device.Write("FrequencyOutputScalingMethod", 0);
                if (StatusCode.IsError(status) || StatusCode.IsError(statusD) || StatusCode.IsError(statusIO))
                {
                    return false;
                }

                // Because of short-circuit evaluation, the write is attempted only for non-Gen5
                // devices other than type code 76, and only its error fails the sequence.
                if (!Device.IsGen5Device && Device.Identity.DeviceTypeCode != 76
                    && StatusCode.IsError(Device.Write("DSPBasicCalcUpdateRate", 100)))
                {
                    return false;
                }

                // This follows the same pattern: the prove-by-code value is written to
                // 100HzUpdateRateVariableAssignment only for device types outside this list.
                if (Device.Identity.DeviceTypeCode != 22
                    && Device.Identity.DeviceTypeCode != 52
                    && !Device.IsGen5Device
                    && Device.Identity.DeviceTypeCode != 23
                    && Device.Identity.DeviceTypeCode != 76
                    && Device.Identity.DeviceTypeCode != 82
                    && StatusCode.IsError(Device.Write("100HzUpdateRateVariableAssignment", proveByCode.Value)))
                {
                    return false;
                }

                // Enhanced-core devices other than Gen5 and type code 76 get both chain filters
                // set to 0.1. If the Is8XX feature is also on, DSPMode is set to 1.
                if (Device.IsFeatureEnabled("IsEnhancedCoreConnected")
                    && !Device.IsGen5Device
                    && Device.Identity.DeviceTypeCode != 76)
                {
                    StatusCode resultStatus = Device.Write("ChainFrequencyFilter", 0.1);
                    if (!StatusCode.IsGood(resultStatus))
                        return false;
                    resultStatus = Device.Write("ChainPhaseFilter", 0.1);
                    if (!StatusCode.IsGood(resultStatus))
                        return false;
                    if (Device.IsFeatureEnabled("Is8XX"))
                    {
                        int selectIndex = 1;
                        resultStatus = Device.Write("DSPMode", selectIndex);
                    }
                    // When Is8XX is off, resultStatus still holds the accepted ChainPhaseFilter
                    // status, so this check only matters after a DSPMode write.
                    if (!StatusCode.IsGood(resultStatus))
                        return false;
                }
            }
            catch (Exception pwEx)
            {
                // Any exception from a device call or a conversion is logged and turned into a
                // false result. This path does not set _IsRejected, so Execute then shows its
                // generic message.
                log.Error("Proving Wizsrd-Exception Captured", pwEx);
                return false;
            }
            return ret;
        }

        /// <summary>
        /// Writes values associated with this operation if any
        /// for Gen5 device
        /// </summary>
        private bool WriteHotItemsGen5()
        {
            // As in WriteHotItems, ret is never reassigned, and every failure returns early.
            bool ret = true;
            try
            {
                IDeviceWidget w = Device.Context.GetWidget("ProvingSettingsPropertyGridWidget");
                DataItem proveByCode = w.GetItem("ProveByCode");

                // status keeps the result of whichever source write ran last. When both conditions
                // below hold, the secondary write's result replaces the first before the check.
                StatusCode status = null;
                DataItem frequencyOutputProving = w.GetItem("FrequencyOutputProving");
                if (frequencyOutputProving != null)
                {
                    // The prove-by-code source goes to FreqPulseOutputVariableCode when the
                    // FrequencyOutputProving item holds 1 or the device has type code 72, 73, 74,
                    // 79 or 82.
                    if (Convert.ToInt16(frequencyOutputProving.Value) == 1 ||
                        Device.Identity.DeviceTypeCode == 72 || Device.Identity.DeviceTypeCode == 73 ||
                        Device.Identity.DeviceTypeCode == 74 || Device.Identity.DeviceTypeCode == 79 ||
                        Device.Identity.DeviceTypeCode == 82)
                    {
                        status = Device.Write("FreqPulseOutputVariableCode", Convert.ToInt32(proveByCode.Value));
                    }
                }
                // The same source is written to SecondaryfrequencyOutputSource when the item holds
                // 10 or the device has type code 78.
                if (frequencyOutputProving != null &&
                    Convert.ToInt16(frequencyOutputProving.Value) == 10 ||
                    Device.Identity.DeviceTypeCode == 78)
                {
                    status = Device.Write("SecondaryfrequencyOutputSource", Convert.ToInt32(proveByCode.Value));
                }

                if (frequencyOutputProving != null)
                {
                    // FrequencyOutputProving is cleared before the write result is checked, so it
                    // stays cleared even if the source write was rejected.
                    frequencyOutputProving.IsHot = false;
                }
                if (!StatusCode.IsGood(status))
                {
                    return false;
                }

                // Only a changed prove-by-code value triggers the channel check. The inner
                // condition repeats Execute's Gen5 test, so it holds whenever this method is
                // reached from Execute.
                if (proveByCode != null && proveByCode.IsHot)
                {
                    if (Device.IsGen5Device || Device.Identity.DeviceTypeCode == 76
                        || Device.Identity.DeviceTypeCode == 79 || Device.Identity.DeviceTypeCode == 82)
                    {
                        // The locals named outputChannelA, outputChannelB and outputChannelD hold
                        // the channel B, C and D type assignments, read as strings.
                        string outputChannelA = Device.ReadValue<string>("OutputChannelBTypeAssignment");
                        string outputChannelB = Device.ReadValue<string>("OutputChannelCTypeAssignment");
                        string outputChannelD = null;
                        outputChannelD = Device.ReadValue<string>("OutputChannelDTypeAssignment");

                        // FrequencyOutputMode is set to 2 when channel B is "10" with channel C
                        // "1", or when channel C is "1" with channel D "10". If both pairs match,
                        // it is written twice, and any rejection fails the sequence.
                        if (outputChannelA == "10" &&
                            outputChannelB == "1")
                        {
                            if (!StatusCode.IsGood(Device.Write("FrequencyOutputMode", 2)))
                            {
                                return false;
                            }
                        }
                        if (outputChannelB == "1" &&
                            outputChannelD == "10")
                        {
                            if (!StatusCode.IsGood(Device.Write("FrequencyOutputMode", 2)))
                            {
                                return false;
                            }
                        }
                    }
                }
                // The unit write uses the same enumeration lookup as in WriteHotItems, but the
                // output source is read from the secondary or primary frequency output depending
                // on licensed channels and type code.
                DataItem proveByCodeUnit = w.GetItem("ProveByCodeUnit");
                if (proveByCodeUnit != null && proveByCodeUnit.IsHot && proveByCode != null)
                {
                    EnumerationDefinition EnumProveByCode = Device.NDDADeviceConfiguration.GetEnumeration("ProveByCodeEnumeration");
                    if (EnumProveByCode != null)
                    {
                        foreach (EnumItemDefinition enumItem in EnumProveByCode.Children.OfType<EnumItemDefinition>())
                        {
                            object outputVariableSource = null;
                            // If both reads below run, the FreqPulseOutputVariableCode value
                            // replaces the secondary one.
                            if (Device.IsFeatureEnabled("IsChannelBLicensed") || Device.IsFeatureEnabled("IsChannelDLicensed"))
                            {
                                Device.Read("SecondaryfrequencyOutputSource", out outputVariableSource);
                            }
                            if (Device.IsFeatureEnabled("IsChannelCLicensed")
                                || Device.Identity.DeviceTypeCode == 72
                                || Device.Identity.DeviceTypeCode == 73
                                || Device.Identity.DeviceTypeCode == 74
                                || Device.Identity.DeviceTypeCode != 78
                                || Device.Identity.DeviceTypeCode != 79
                                || Device.Identity.DeviceTypeCode != 82
                                )
                            {
                                Device.Read("FreqPulseOutputVariableCode", out outputVariableSource);
                            }
                            // A read that leaves outputVariableSource null matches no enumeration
                            // item, so the unit is not written.
                            if (outputVariableSource != null && outputVariableSource.ToString() == enumItem.Value.ToString())
                            {
                                NDDADataItemDefinition proveByCodeDataItem = Device.NDDADeviceConfiguration.GetDataItemTag(enumItem.Name);
                                if (proveByCodeDataItem != null)
                                {
                                    ElementDefinition proveByUnitItem = proveByCodeDataItem.GetElement("Unit") as ElementDefinition;
                                    // As in WriteHotItems, the loop ends at the first match, and a
                                    // rejected unit write leaves the item hot without failing the
                                    // sequence.
                                    if (!StatusCode.IsGood(Device.Write(proveByUnitItem.Value, proveByCodeUnit.Value)))
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        proveByCodeUnit.DeviceValue = proveByCodeUnit.Value;
                                        proveByCodeUnit.IsHot = false;
                                        break;
                                    }
                                }
                            }

                        }
                    }
                }
                DataItem FlowrateFactor = w.GetItem("ProcessFluidMaXFlow");
                DataItem ProvingPulse = w.GetItem("ProvingPulses");
                if (FlowrateFactor != null)
                {
                    // This uses the same formula as in WriteHotItems; for example, 50 × 2000 ÷
                    // 3600 ≈ 27.78 for a unit code mapped to 3600.
                    double FrequencyFactor = ((Convert.ToDouble(FlowrateFactor.Value) * Convert.ToDouble(ProvingPulse.Value)) / GetTimeconvertionvalue(proveByCodeUnit));
                    // These three statuses start null and stay null when neither block below runs.
                    // If both blocks run, the second block's statuses replace the first's before
                    // the checks.
                    StatusCode statusPPU = null;
                    StatusCode statusFiF = null;
                    StatusCode statusFrF = null;
                    // A licensed channel B or D, or type code 78, targets the second frequency
                    // output's pulses, frequency factor and flow rate parameters.
                    if (Device.IsFeatureEnabled("IsChannelBLicensed") || Device.IsFeatureEnabled("IsChannelDLicensed")
                        || Device.Identity.DeviceTypeCode == 78)
                    {
                        statusPPU = Device.Write("FO2PulsesPerUnit", ProvingPulse.Value);
                        statusFiF = Device.Write("FO2FrequencyFactor", FrequencyFactor);
                        statusFrF = Device.Write("FO2FlowRateFactor", FlowrateFactor.Value);
                    }
                    // A licensed channel C or one of the listed type codes targets the primary
                    // frequency output parameters instead.
                    if (Device.IsFeatureEnabled("IsChannelCLicensed")
                        || Device.Identity.DeviceTypeCode == 72
                        || Device.Identity.DeviceTypeCode == 73
                        || Device.Identity.DeviceTypeCode == 74
                        || Device.Identity.DeviceTypeCode == 79
                        || Device.Identity.DeviceTypeCode == 82)
                    {
                        statusPPU = Device.Write("FrequencyOutputPulsesPerUnit", ProvingPulse.Value);
                        // Type codes 76, 79 and 70 take the frequency factor in
                        // FrequencyOutputFrequency; all others take it in FrequencyInputFrequency.
                        if (Device.Identity.DeviceTypeCode == 76 ||
                            Device.Identity.DeviceTypeCode == 79 ||
                            Device.Identity.DeviceTypeCode == 70)
                        {
                            statusFiF = Device.Write("FrequencyOutputFrequency", FrequencyFactor);
                        }
                        else
                        {
                            statusFiF = Device.Write("FrequencyInputFrequency", FrequencyFactor);
                        }
                        statusFrF = Device.Write("FrequencyOutputFlowrate", FlowrateFactor.Value);
                    }
                    // Unlike WriteHotItems, all three writes have already been issued at this
                    // point, so a rejected pulses value is reported only after the factor and flow
                    // rate writes were attempted.
                    if (!StatusCode.IsGood(statusPPU))
                    {
                        _IsRejected = true;
                        ProlinkMessageBox.Show(string.Format(ResourceProvider.GetString("ProvingWizardWriteOperation"), ResourceProvider.GetString("ProvingPulses"),
                   ResourceProvider.GetString("FrequencyOutputPulsesPerUnit")) + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage())
                   + "\n" + DateTime.Now.ToString(),
                   ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                        return false;

                    }
                    if (!StatusCode.IsGood(statusFiF))
                    {
                        ProlinkMessageBox.Show(string.Format(ResourceProvider.GetString("ProvingWizardWriteOperation"),
                            ResourceProvider.GetString("CalculatedFrequencyFactor"), ResourceProvider.GetString("FrequencyFactor"))
                              + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage())
                             + "\n" + DateTime.Now.ToString(),
                 _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                        _IsRejected = true;
                        return false;
                    }
                    if (!StatusCode.IsGood(statusFrF))
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(
                                       DispatcherPriority.Normal,
                                        (System.Action)delegate()
                                        {
                                            ProlinkMessageBox.Show(string.Format(ResourceProvider.GetString("ProvingWizardWriteOperation"),
                            ResourceProvider.GetString("ProcessFluidMaXFlow"), ResourceProvider.GetString("FrequencyOutputFlowrate"))
                                              + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage())
                                             + "\n" + DateTime.Now.ToString(),
                                 _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                                        }
                                   );
                        _IsRejected = true;
                        return false;
                    }

                    // These are cleared only when all three results are good.
                    FlowrateFactor.IsHot = false;
                    ProvingPulse.IsHot = false;
                }

                // As in WriteHotItems, all three settings are written before any status is
                // checked.
                StatusCode statusFR = Device.Write("FlowRateInternalDamping", 0);
                StatusCode statusD = Device.Write("DensityInternalDamping", 0);
                StatusCode statusIO = Device.Write("FrequencyOutputScalingMethod", 0);
                if (StatusCode.IsError(statusFR) || StatusCode.IsError(statusD) || StatusCode.IsError(statusIO))
                {
                    return false;
                }

                // The write is always attempted because it is the left operand. Its rejection is
                // ignored for type codes 72, 73 and 74 and fails the sequence for every other
                // device.
                if (!StatusCode.IsGood(Device.Write("ChainFrequencyFilter", 0.1)) && Device.Identity.DeviceTypeCode != 72
                    && Device.Identity.DeviceTypeCode != 73 && Device.Identity.DeviceTypeCode != 74)
                {
                    return false;
                }
                if (!StatusCode.IsGood(Device.Write("ChainPhaseFilter", 0.1)) && Device.Identity.DeviceTypeCode != 72
                    && Device.Identity.DeviceTypeCode != 73 && Device.Identity.DeviceTypeCode != 74)
                {
                    return false;
                }
                // The Gen5 sequence writes DSPMode 3, where WriteHotItems writes 1 for Is8XX
                // devices, under the same rule for type codes 72, 73 and 74.
                int selectIndex = 3;
                if (!StatusCode.IsGood(Device.Write("DSPMode", selectIndex)) && Device.Identity.DeviceTypeCode != 72
                    && Device.Identity.DeviceTypeCode != 73 && Device.Identity.DeviceTypeCode != 74)
                {
                    return false;
                }
            }
            catch (Exception pwEx)
            {
                log.Error("Proving Wizsrd-Exception Captured", pwEx);
                return false;
            }
            return ret;
        }

        #endregion IOperation Implementation

        #region metric
        /// <summary>
        /// Maps a unit code read from ProveByCodeUnit to the divisor used in the frequency factor.
        /// Every value is 1, 60, 360, 3600 or 86400, and codes not listed fall back to 1 in
        /// GetTimeconvertionvalue.
        /// </summary>
        private readonly Dictionary<int, double> m_mapUnitTimeConvFactor = new Dictionary<int, double>();
        /// <summary>
        /// Called once, from the constructor. Dictionary.Add throws on a repeated key, so each code
        /// may appear only once in this list.
        /// </summary>
        private void AddItems()
        {
            m_mapUnitTimeConvFactor.Add(70, 1);
            m_mapUnitTimeConvFactor.Add(71, 60);
            m_mapUnitTimeConvFactor.Add(72, 60 * 60);
            m_mapUnitTimeConvFactor.Add(73, 1);
            m_mapUnitTimeConvFactor.Add(74, 60);
            m_mapUnitTimeConvFactor.Add(75, 60 * 60);
            m_mapUnitTimeConvFactor.Add(76, 60 * 60 * 24);
            m_mapUnitTimeConvFactor.Add(77, 60);
            m_mapUnitTimeConvFactor.Add(78, 60 * 60);
            m_mapUnitTimeConvFactor.Add(79, 60 * 60 * 24);
            m_mapUnitTimeConvFactor.Add(80, 1);
            m_mapUnitTimeConvFactor.Add(81, 60);
            m_mapUnitTimeConvFactor.Add(82, 60 * 60);
            m_mapUnitTimeConvFactor.Add(83, 60 * 60 * 24);
            m_mapUnitTimeConvFactor.Add(84, 60);
            m_mapUnitTimeConvFactor.Add(85, 60 * 60);
            m_mapUnitTimeConvFactor.Add(86, 60 * 60 * 24);
            m_mapUnitTimeConvFactor.Add(87, 60 * 60);
            m_mapUnitTimeConvFactor.Add(88, 60 * 60 * 24);

            m_mapUnitTimeConvFactor.Add(15, 60);
            m_mapUnitTimeConvFactor.Add(16, 60);
            m_mapUnitTimeConvFactor.Add(17, 60);
            m_mapUnitTimeConvFactor.Add(18, 60);
            m_mapUnitTimeConvFactor.Add(19, 60 * 60);

            m_mapUnitTimeConvFactor.Add(22, 1);
            m_mapUnitTimeConvFactor.Add(23, 24 * 60 * 60);

            m_mapUnitTimeConvFactor.Add(24, 1);
            m_mapUnitTimeConvFactor.Add(25, 24 * 60 * 60);

            m_mapUnitTimeConvFactor.Add(26, 1);
            m_mapUnitTimeConvFactor.Add(27, 24 * 60 * 60);

            m_mapUnitTimeConvFactor.Add(28, 1);
            m_mapUnitTimeConvFactor.Add(29, 24 * 60 * 60);

            m_mapUnitTimeConvFactor.Add(30, 60 * 60);
            m_mapUnitTimeConvFactor.Add(31, 60 * 60 * 24);

            m_mapUnitTimeConvFactor.Add(130, 60 * 60);
            m_mapUnitTimeConvFactor.Add(131, 60);
            m_mapUnitTimeConvFactor.Add(132, 1);
            m_mapUnitTimeConvFactor.Add(133, 60);
            m_mapUnitTimeConvFactor.Add(134, 60 * 60);
            m_mapUnitTimeConvFactor.Add(135, 60 * 60 * 24);
            m_mapUnitTimeConvFactor.Add(136, 60 * 60);
            m_mapUnitTimeConvFactor.Add(137, 1);
            m_mapUnitTimeConvFactor.Add(138, 60 * 60);

            m_mapUnitTimeConvFactor.Add(170, 1);
            m_mapUnitTimeConvFactor.Add(171, 60);
            m_mapUnitTimeConvFactor.Add(172, 60 * 60);
            m_mapUnitTimeConvFactor.Add(173, 60 * 60 * 24);
            m_mapUnitTimeConvFactor.Add(235, 60 * 60 * 24);

            m_mapUnitTimeConvFactor.Add(121, 60 * 60);
            m_mapUnitTimeConvFactor.Add(122, 60 * 60);
            m_mapUnitTimeConvFactor.Add(123, 60);
            m_mapUnitTimeConvFactor.Add(174, 60 * 60 * 24);
            m_mapUnitTimeConvFactor.Add(175, 60);
            m_mapUnitTimeConvFactor.Add(176, 1);
            m_mapUnitTimeConvFactor.Add(177, 60 * 60 * 24);
            m_mapUnitTimeConvFactor.Add(178, 60 * 60);
            m_mapUnitTimeConvFactor.Add(179, 60);
            m_mapUnitTimeConvFactor.Add(180, 1);
            m_mapUnitTimeConvFactor.Add(181, 24 * 60 * 60);
            m_mapUnitTimeConvFactor.Add(182, 60);
            m_mapUnitTimeConvFactor.Add(183, 1);
            m_mapUnitTimeConvFactor.Add(184, 24 * 60 * 60);
            m_mapUnitTimeConvFactor.Add(185, 60 * 60);
            m_mapUnitTimeConvFactor.Add(186, 1);
            m_mapUnitTimeConvFactor.Add(187, 24 * 60 * 60);
            m_mapUnitTimeConvFactor.Add(188, 60 * 60);
            m_mapUnitTimeConvFactor.Add(189, 6 * 60);
            m_mapUnitTimeConvFactor.Add(190, 1);
            m_mapUnitTimeConvFactor.Add(253, 1);
        }
        /// <summary>
        /// Looks up the divisor for the unit item's current value and returns it as a double.
        /// </summary>
        private double GetTimeconvertionvalue(DataItem ProveByCodeUnit)
        {
            int time = 0;
            // The value is converted to text and parsed as an integer. A value that does not parse
            // leaves time at 0, which has no entry, so the result is 1. For example, "72" gives
            // 3600, while "72.5" gives 1.
            int.TryParse(ProveByCodeUnit.Value.ToString(), out time);
            if (m_mapUnitTimeConvFactor.ContainsKey(time))
            {
                return Convert.ToDouble(m_mapUnitTimeConvFactor[time]);
            }
            else
            {
                return 1;
            }
        }
        #endregion metric
    }

}
