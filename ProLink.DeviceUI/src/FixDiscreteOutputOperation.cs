/*
 * Releases one discrete output chosen by the operation definition's value, running in a fixed
 * order: the device write through FixDiscreteOutput with DO_STATE, then the screen reset in
 * SetFixedDOValues, then the status-indicator update. The indicator family is chosen by device
 * type code, and for DO2 also by the Gen5 flag. The family is either named fixed/status items,
 * register 5588/5589 bits, or the precision fixed flags. Every indicator write is gated on
 * errorInfo being "Sucess", which FixUnfixDO sets exactly when it returns true, so indicators
 * never change after a failed release.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Runs the UnFixDO1/2/3 operations chosen by the operation definition, then resets the screen
    /// items and, in simulation, the matching status indicators.
    /// </summary>
    public class FixDiscreteOutputOperation : OperationBase, IOperation
    {
        /// <summary>
        /// Device, OperationDefinition and _DeviceWidget used below are inherited from the base,
        /// which receives the widget here.
        /// </summary>
        public FixDiscreteOutputOperation(IDeviceWidget deviceDataConfiguration)
           : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Always returns false: status is never assigned, so callers cannot use the return value
        /// to detect success.
        /// </summary>
        public override bool Execute()
        {
            // Any value other than the three UnFix names matches no case, so Execute writes
            // nothing to the device.
            var opreation = OperationDefinition.Value;
            bool status = false;
            var deviceTypeCode = Device.Identity.DeviceTypeCode;
            // A new FixDiscreteOutput per call means its register and coil item names start empty
            // each time and are filled by FixUnfixDO.
            var fixDO = new FixDiscreteOutput(Device);
            // Stays empty only if no case runs; FixUnfixDO always overwrites it with "Sucess" or
            // "Fail", including when it catches an exception.
            string errorInfo = string.Empty;
            switch (opreation)
            {
                case "UnFixDO1Operation":
                    // On a Modbus device DO_STATE sends FixUnfixDO down its UnFix path; on any
                    // other device this index and DO_STATE are written to the DO1 value and coil
                    // items in one request.
                    if (fixDO.FixUnfixDO(FixDiscreteOutputState_Value.DO1_VALUE, FixDiscreteOutputState_Value.DO_STATE, out errorInfo))
                    {
                        // The reset runs only on success, so a failed release leaves the selector
                        // and present-output values the user saw.
                        SetFixedDOValues("FixOutputTo1", "PresentOutput1");
                    }
                    // Devices 70, 71, 75, 76, 78, 79 and 82 report DO1 fixed state through bits 6
                    // and 14 of register 5588; the others use the named 2_D01Fixed and 4_DO1Status
                    // items.
                    if (Device.Identity.DeviceTypeCode != 70 && Device.Identity.DeviceTypeCode != 71 && Device.Identity.DeviceTypeCode != 78 &&
                        Device.Identity.DeviceTypeCode != 76 && Device.Identity.DeviceTypeCode != 79 && Device.Identity.DeviceTypeCode != 82 &&
                       Device.Identity.DeviceTypeCode != 75)
                    {
                        // GetControl returns null when the screen lacks this control or it is not
                        // a status control, and the null skips the whole simulated update.
                        IProLinkStatusControl simulationUnFixFrequencyDO1 = _DeviceWidget.GetControl("2_D01Fixed") as IProLinkStatusControl;
                        // Indicators change only with a control on screen, a "Sucess" result and
                        // simulation on; otherwise the device write alone stands.
                        if (simulationUnFixFrequencyDO1 != null && (errorInfo == "Sucess") && Device.IsFeatureEnabled("IsSimulation"))
                        {
                            // Both item writes happen before the indicator changes, and their
                            // results are not checked, so the indicator shows "False" even if a
                            // write fails.
                            Device.Write("2_D01Fixed", false);
                            Device.Write("4_DO1Status", false);
                            simulationUnFixFrequencyDO1.SetStatus("False");
                        }
                    }
                    else
                    {
                        // This family keeps the DO1 flags as bits, so integer 0 is written where
                        // the named items take false.
                        IProLinkStatusControl simulationUnFixDO1 = _DeviceWidget.GetControl("Register5588Bit6") as IProLinkStatusControl;
                        if (simulationUnFixDO1 != null && (errorInfo == "Sucess") && Device.IsFeatureEnabled("IsSimulation"))
                        {
                            Device.Write("Register5588Bit6", 0);
                            Device.Write("Register5588Bit14", 0);
                            simulationUnFixDO1.SetStatus("False");
                        }
                    }


                    break;
                case "UnFixDO2Operation":
                    if (fixDO.FixUnfixDO(FixDiscreteOutputState_Value.DO2_VALUE, FixDiscreteOutputState_Value.DO_STATE, out errorInfo))
                    { SetFixedDOValues("FixOutputTo2", "PresentOutput2"); }
                    // For types 57 and 59, DO2 maps to the first precision output, and its fixed
                    // flag is cleared even outside simulation.
                    if (Device.Identity.DeviceTypeCode == 57 || Device.Identity.DeviceTypeCode == 59)
                    {
                        // The variable name says DO1 because for these types DO2 drives precision
                        // output 1.
                        IProLinkStatusControl simulationUnFixFrequencyDO1 = _DeviceWidget.GetControl("PrecisionDO1Fixed") as IProLinkStatusControl;
                        if ((errorInfo == "Sucess"))
                        {
                            Device.Write("PrecisionDO1Fixed", false);
                            // Only the on-screen indicator depends on the control; the item write
                            // above runs without it.
                            if (simulationUnFixFrequencyDO1 != null)
                            {
                                simulationUnFixFrequencyDO1.SetStatus("False");
                            }
                        }
                    }
                    else if (!Device.IsGen5Device && Device.Identity.DeviceTypeCode != 76 && Device.Identity.DeviceTypeCode != 82 && Device.Identity.DeviceTypeCode != 75)
                    {
                        // Gen5 devices and types 75, 76 and 82 skip this branch and use register
                        // 5588 bits 7 and 15 instead.
                        IProLinkStatusControl simulationUnFixFrequencyDO2 = _DeviceWidget.GetControl("3_D02Fixed") as IProLinkStatusControl;
                        if (simulationUnFixFrequencyDO2 != null && (errorInfo == "Sucess") && Device.IsFeatureEnabled("IsSimulation"))
                        {
                            Device.Write("3_D02Fixed", false);
                            Device.Write("5_DO2Status", false);
                            simulationUnFixFrequencyDO2.SetStatus("False");
                        }
                    }
                    else
                    {
                        IProLinkStatusControl simulationUnFixDO2 = _DeviceWidget.GetControl("Register5588Bit7") as IProLinkStatusControl;
                        if (simulationUnFixDO2 != null && (errorInfo == "Sucess") && Device.IsFeatureEnabled("IsSimulation"))
                        {
                            Device.Write("Register5588Bit7", 0);
                            Device.Write("Register5588Bit15", 0);
                            simulationUnFixDO2.SetStatus("False");
                        }
                    }
                    break;
                case "UnFixDO3Operation":
                    // The items written depend on type: 65, 70 and 71 use the DO3 items, 57 and 59
                    // precision output 2, and all others precision output 1.
                    if (fixDO.FixUnfixDO(FixDiscreteOutputState_Value.DO3_VALUE, FixDiscreteOutputState_Value.DO_STATE, out errorInfo))
                    { SetFixedDOValues("FixOutputTo3", "PresentOutput3"); }
                    // For types 57 and 59, DO3 maps to the second precision output; the flag is
                    // cleared even with no control on screen.
                    if (Device.Identity.DeviceTypeCode == 59 || Device.Identity.DeviceTypeCode == 57)
                    {
                        IProLinkStatusControl simulationUnFixFrequencyDO2 = _DeviceWidget.GetControl("PrecisionDO2Fixed") as IProLinkStatusControl;
                        if ((errorInfo == "Sucess"))
                        {
                            Device.Write("PrecisionDO2Fixed", false);
                            if (simulationUnFixFrequencyDO2 != null)
                            {
                                simulationUnFixFrequencyDO2.SetStatus("False");
                            }
                        }

                    }
                    else if (Device.Identity.DeviceTypeCode != 70 && Device.Identity.DeviceTypeCode != 71 && Device.Identity.DeviceTypeCode != 76 && Device.Identity.DeviceTypeCode != 82 && Device.Identity.DeviceTypeCode != 75)
                    {
                        // Types 70, 71, 75, 76 and 82 fall through to the register 5589 bits.
                        IProLinkStatusControl simulationUnFixFrequencyDO3 = _DeviceWidget.GetControl("4_D03Fixed") as IProLinkStatusControl;
                        if (simulationUnFixFrequencyDO3 != null && (errorInfo == "Sucess") && Device.IsFeatureEnabled("IsSimulation"))
                        {
                            Device.Write("4_D03Fixed", false);
                            Device.Write("8_DO3Status", false);
                            simulationUnFixFrequencyDO3.SetStatus("False");
                        }
                    }
                    else
                    {
                        IProLinkStatusControl simulationUnFixDO3 = _DeviceWidget.GetControl("Register5589Bit1") as IProLinkStatusControl;
                        if (simulationUnFixDO3 != null && (errorInfo == "Sucess") && Device.IsFeatureEnabled("IsSimulation"))
                        {
                            // Bit 1 is cleared before bit 0, and integer 0 is written as for
                            // register 5588.
                            Device.Write("Register5589Bit1", 0);
                            Device.Write("Register5589Bit0", 0);
                            simulationUnFixDO3.SetStatus("False");
                        }
                    }
                    break;
            }
            return status;
        }

        /// <summary>
        /// Puts the "fix output to" selector back to INITIALDO_VALUE (-1) and clears the
        /// present-output flag after a successful release.
        /// </summary>
        private void SetFixedDOValues(string FixOutputTo, string PresentOutput)
        {
            // GetItem may return null when the screen lacks the item; each item is checked on its
            // own, so one can be reset without the other.
            var fixoutput = _DeviceWidget.GetItem(FixOutputTo);
            if (fixoutput != null)
            {
                // The selector goes back to its no-output marker, so the next fix starts with
                // nothing chosen.
                fixoutput.SetValue(FixDiscreteOutputState_Value.INITIALDO_VALUE);
            }
            var presOutput = _DeviceWidget.GetItem(PresentOutput);
            if (presOutput != null)
            {
                presOutput.SetValue(false);
            }

        }
    }

}
