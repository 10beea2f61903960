/*
 * Keeps PolledVariableCode1 and PolledVariableCode2 in step with the pressure-compensation and
 * external water-cut settings. Pressure uses code 53 and water cut uses 71. When either enable
 * item is hot with a false value, each code holding that item's value is reset to 251 and marked
 * hot, and Execute returns true at once. Otherwise a hot PollingSlot is handled first and a hot
 * WaterCutPollingSlot second. Each warns when its code is already assigned, then calls its writer,
 * which places the code in the item picked by the slot value and asks first when that item is
 * taken. Any declined prompt makes Execute return false and skips the steps after it.
 */
using System;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Controls;
using System.Windows;
using System.Windows.Controls;
using NLog;
using ProLink.MessageBox;



namespace ProLink.DeviceUI
{


    /// <summary>
    /// This operation polls the write hot items and configures the device in write mode.
    /// </summary>
    public class NOCExternalCompensationConfigurationOperation : OperationBase
    {
        public NOCExternalCompensationConfigurationOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Execute the device operation.
        /// </summary>
        public override bool Execute()
        {
            DataItem pressurecomp = _DeviceWidget.GetItem("EnablePressureCompForDensityCalculations");
            DataItem EnutwaterEnable = _DeviceWidget.GetItem("EnableExtWaterCutForOilOrWaterCalc");

            // Only a hot enable with a false value takes the release path; a hot true value falls
            // through to the later blocks.
            if (pressurecomp != null && pressurecomp.IsHot)
            {
                var pressureSource = _DeviceWidget.GetItem("PressureSource") as DataItem;//35
                var polledvaribale = _DeviceWidget.GetItem("PolledVariableCode1");
                var polledvaribale2 = _DeviceWidget.GetItem("PolledVariableCode2");
                // Each code equal to 53 is set to 251 and marked hot; codes holding other values
                // are not touched.
                if (!Convert.ToBoolean(pressurecomp.Value))
                {

                    if (polledvaribale != null && Convert.ToInt32(polledvaribale.Value) == 53)
                    {
                        _DeviceWidget.SetValue("PolledVariableCode1", 251);
                        _DeviceWidget.SetHotItem("PolledVariableCode1");
                    }
                    if (polledvaribale2 != null && Convert.ToInt32(polledvaribale2.Value) == 53)
                    {
                        _DeviceWidget.SetValue("PolledVariableCode2", 251);
                        _DeviceWidget.SetHotItem("PolledVariableCode2");
                    }
                    // Returning here skips the water-cut block and both slot steps, so those are
                    // not handled in this call.
                    return true;
                }

            }
            // Reached only when pressure compensation took no early return. The release here is
            // the same, using 71.
            if (EnutwaterEnable != null && EnutwaterEnable.IsHot)
            {
                var NOCSource = _DeviceWidget.GetItem("NOCSource") as DataItem;
                var polledvaribale = _DeviceWidget.GetItem("PolledVariableCode1");
                var polledvaribale2 = _DeviceWidget.GetItem("PolledVariableCode2");
                if (!Convert.ToBoolean(EnutwaterEnable.Value))
                {
                    if (polledvaribale != null && Convert.ToInt32(polledvaribale.Value) == 71)
                    {
                        _DeviceWidget.SetValue("PolledVariableCode1", 251);
                        _DeviceWidget.SetHotItem("PolledVariableCode1");
                    }
                    if (polledvaribale2 != null && Convert.ToInt32(polledvaribale2.Value) == 71)
                    {
                        _DeviceWidget.SetValue("PolledVariableCode2", 251);
                        _DeviceWidget.SetHotItem("PolledVariableCode2");
                    }
                    // Returns without checking either polling slot.
                    return true;
                }

            }
            // PollingSlot is the slot passed to WritePressuretoSlot. Both slot items are read
            // before either is written.
            var pressureSlot = _DeviceWidget.GetItem("PollingSlot");
            var waterSlot = _DeviceWidget.GetItem("WaterCutPollingSlot");
            // Pressure is handled before water cut. If both are hot and the pressure step returns
            // false, the water-cut slot is never reached.
            if (pressureSlot != null && pressureSlot.IsHot)
            {
                var value = pressureSlot.Value;
                // 53 in either code means the pressure code is already assigned. The user must
                // press OK before it is moved.
                if (Convert.ToInt32(_DeviceWidget.GetItem("PolledVariableCode1").Value) == 53 || Convert.ToInt32(_DeviceWidget.GetItem("PolledVariableCode2").Value) == 53)
                {
                    if (ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationMessageonDuplicate"),
                                                _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Warning)
                                                       == MessageBoxResults.OK)
                    {
                        // OK continues to WritePressuretoSlot, which may ask again when the target
                        // code is taken.
                        if (!WritePressuretoSlot(value.ToString()))
                            return false;
                    }
                    else
                    {
                        // Cancel stops before any code is changed, and the water-cut slot is
                        // skipped.
                        return false;
                    }
                }
                else if (!WritePressuretoSlot(value.ToString()))
                    return false;
            }
            // Runs only after the pressure step either returned true or was skipped.
            if (waterSlot != null && waterSlot.IsHot)
            {
                var value = waterSlot.Value;
                // Same duplicate check, using 71.
                if (Convert.ToInt32(_DeviceWidget.GetItem("PolledVariableCode1").Value) == 71 || Convert.ToInt32(_DeviceWidget.GetItem("PolledVariableCode2").Value) == 71)
                {
                    if (ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationMessageonDuplicate"),
                                                _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Warning)
                                                       == MessageBoxResults.OK)
                    {
                        if (!WriteWaterCuttoSlot(value.ToString()))
                            return false;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (!WriteWaterCuttoSlot(value.ToString()))
                    return false;
            }
            // Both slot steps succeeded or were not needed.
            return true;

        }
        /// <summary>
        /// Assigns 53 to the code picked by the slot index: "1" targets PolledVariableCode2 and "0"
        /// targets PolledVariableCode1; any other value changes nothing. Returns false only when
        /// the user answers No.
        /// </summary>
        public bool WritePressuretoSlot(string value)
        {

            // Both hot flags are cleared first so that only the target chosen below ends up hot.
            // For an index other than "0" or "1", neither code stays hot.
            _DeviceWidget.ClearHotItem("PolledVariableCode1");
            _DeviceWidget.ClearHotItem("PolledVariableCode2");
            // Stays true unless a warning is declined.
            bool changevalue = true;
            if (value == "1")
            {
                // 250 and 251 count as free and are overwritten without asking; any other value,
                // including 71 from water cut, asks Yes/No first. Example: with slot "1" and code
                // 2 at 71, the user is asked, and Yes replaces 71 with 53.
                if (Convert.ToInt32(_DeviceWidget.GetItem("PolledVariableCode2").Value) != 251 && Convert.ToInt32(_DeviceWidget.GetItem("PolledVariableCode2").Value) != 250)
                {

                    if (ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationWarningMessage"),
                                    _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning)
                                       == MessageBoxResults.Yes)
                    {

                        // Sets code 2 to 53 and marks it hot; code 1 stays not hot.
                        _DeviceWidget.SetValue("PolledVariableCode2", 53);
                        _DeviceWidget.SetHotItem("PolledVariableCode2");
                        _DeviceWidget.ClearHotItem("PolledVariableCode1");

                    }
                    else
                    {
                        // No leaves both codes unchanged and not hot.
                        changevalue = false;
                    }
                }
                else
                {
                    _DeviceWidget.SetValue("PolledVariableCode2", 53);
                    _DeviceWidget.SetHotItem("PolledVariableCode2");
                    _DeviceWidget.ClearHotItem("PolledVariableCode1");
                }

            }
            else
            if (value.ToString() == "0")
            {
                // Mirror of the slot "1" branch, made against PolledVariableCode1.
                if (Convert.ToInt32(_DeviceWidget.GetItem("PolledVariableCode1").Value) != 251 && Convert.ToInt32(_DeviceWidget.GetItem("PolledVariableCode1").Value) != 250)
                {
                    if (ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationWarningMessage"),
                                    _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning)
                                       == MessageBoxResults.Yes)
                    {
                        _DeviceWidget.SetValue("PolledVariableCode1", 53);
                        _DeviceWidget.SetHotItem("PolledVariableCode1");
                        _DeviceWidget.ClearHotItem("PolledVariableCode2");

                    }
                    else
                    {
                        changevalue = false;
                    }
                }
                else
                {
                    _DeviceWidget.SetValue("PolledVariableCode1", 53);
                    _DeviceWidget.SetHotItem("PolledVariableCode1");
                    _DeviceWidget.ClearHotItem("PolledVariableCode2");
                }

            }
            // False only after a No answer.
            return changevalue;
        }
        /// <summary>
        /// Uses the same slot-to-code mapping as WritePressuretoSlot but writes 71. It does not
        /// clear the hot flags first, so a code the pressure step marked hot in this Execute stays
        /// hot unless a branch below clears it.
        /// </summary>
        public bool WriteWaterCuttoSlot(string value)
        {
            bool changevalue = true;
            if (value == "1")
            {
                // The same free values, 251 and 250, pass without a prompt; 53 placed by pressure
                // counts as taken.
                if (Convert.ToInt32(_DeviceWidget.GetItem("PolledVariableCode2").Value) != 251 && Convert.ToInt32(_DeviceWidget.GetItem("PolledVariableCode2").Value) != 250)
                {
                    if (ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationWarningMessage"),
                                    _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning)
                                       == MessageBoxResults.Yes)
                    {

                        _DeviceWidget.SetValue("PolledVariableCode2", 71);
                        _DeviceWidget.SetHotItem("PolledVariableCode2");
                        // Clearing code 1's hot flag here also drops any hot flag the pressure
                        // step set on code 1 in the same Execute.
                        _DeviceWidget.ClearHotItem("PolledVariableCode1");

                    }
                    else
                    {
                        // No leaves values and any earlier hot flags as they are.
                        changevalue = false;
                    }
                }
                else
                {
                    _DeviceWidget.SetValue("PolledVariableCode2", 71);
                    _DeviceWidget.SetHotItem("PolledVariableCode2");
                    _DeviceWidget.ClearHotItem("PolledVariableCode1");
                }

            }
            else
            if (value.ToString() == "0")
            {
                // Mirror of the slot "1" branch, made against PolledVariableCode1.
                if (Convert.ToInt32(_DeviceWidget.GetItem("PolledVariableCode1").Value) != 251 && Convert.ToInt32(_DeviceWidget.GetItem("PolledVariableCode1").Value) != 250)
                {
                    if (ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationWarningMessage"),
                                    _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning)
                                       == MessageBoxResults.Yes)
                    {
                        _DeviceWidget.SetValue("PolledVariableCode1", 71);
                        _DeviceWidget.SetHotItem("PolledVariableCode1");
                        // Clears code 2's hot flag, including one the pressure step may have set.
                        _DeviceWidget.ClearHotItem("PolledVariableCode2");

                    }
                    else
                    {
                        changevalue = false;
                    }
                }
                else
                {
                    _DeviceWidget.SetValue("PolledVariableCode1", 71);
                    _DeviceWidget.SetHotItem("PolledVariableCode1");
                    _DeviceWidget.ClearHotItem("PolledVariableCode2");
                }

            }
            // False only after a No answer; an index other than "0" or "1" returns true with
            // nothing changed.
            return changevalue;
        }

    }
}
