/*
 * Keeps PolledVariableCode1 and PolledVariableCode2 in line with the external temperature
 * settings. When the external-temperature enable item is hot with a false value, each code that
 * holds 55 is reset to 251 and marked hot, and Execute returns true. Otherwise, when the
 * temperature polling slot is hot, or the temperature source is hot with value 1, Execute warns if
 * 55 is already in either code. It then passes the slot value to WriteTemperaturetoSlot, which
 * puts 55 into the matching code and asks first when that code is taken. Execute returns false
 * whenever the user declines a prompt.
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
    public class ExternalCompensationTemperatureConfigurationOperation : OperationBase
    {
        public ExternalCompensationTemperatureConfigurationOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Execute the device operation.
        /// </summary>
        public override bool Execute()
        {
            // The early return below happens only when this item is hot and its value is false; a
            // missing item, an item that is not hot, or a hot true value all fall through to the
            // slot handling.
            DataItem ExtTemperatureEnable = _DeviceWidget.GetItem("EnableUseExternalTempForCalcs");

            if (ExtTemperatureEnable != null && ExtTemperatureEnable.IsHot)
            {
                var temperatureSource = _DeviceWidget.GetItem("TemparatureSource") as DataItem;//34
                var polledvaribale = _DeviceWidget.GetItem("PolledVariableCode1");
                var polledvaribale2 = _DeviceWidget.GetItem("PolledVariableCode2");
                // Disabling releases the code. Each code that currently holds 55 is set to 251 and
                // marked hot so it is written; a code that holds anything else is left alone.
                if (!Convert.ToBoolean(ExtTemperatureEnable.Value))
                {

                    if (polledvaribale != null && Convert.ToInt32(polledvaribale.Value) == 55)
                    {
                        _DeviceWidget.SetValue("PolledVariableCode1", 251);
                        _DeviceWidget.SetHotItem("PolledVariableCode1");
                    }
                    if (polledvaribale2 != null && Convert.ToInt32(polledvaribale2.Value) == 55)
                    {
                        _DeviceWidget.SetValue("PolledVariableCode2", 251);
                        _DeviceWidget.SetHotItem("PolledVariableCode2");
                    }
                    // Returns without looking at the polling slot, so a slot change made in the
                    // same write is not handled in this call.
                    return true;
                }

            }
            var temperatureSlot = _DeviceWidget.GetItem("TemperaturePollingSlot");
            var temperatureSource2 = _DeviceWidget.GetItem("TemparatureSource") as DataItem;//34
            // && binds tighter than ||, so this reads as (slot present and hot) or (source value 1
            // and source hot).
            if (temperatureSlot != null && temperatureSlot.IsHot || Convert.ToInt32(temperatureSource2.Value) == 1 && temperatureSource2.IsHot)
            {
                // Only the slot item gives an index to write. Without it nothing changes and
                // Execute still returns true.
                if (temperatureSlot != null)
                {
                    var value = temperatureSlot.Value;
                    // 55 is the value WriteTemperaturetoSlot assigns. Finding it in either code
                    // means the assignment already exists, so the user must confirm before it is
                    // moved.
                    if (Convert.ToInt32(_DeviceWidget.GetItem("PolledVariableCode1").Value) == 55 || Convert.ToInt32(_DeviceWidget.GetItem("PolledVariableCode2").Value) == 55)
                    {
                        if (ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationMessageonDuplicate"),
                                          _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Warning)
                                         == MessageBoxResults.OK)
                        {
                            // OK goes on to the normal assignment, which may ask a second time if
                            // the target code is taken.
                            if (!WriteTemperaturetoSlot(value.ToString()))
                                return false;
                        }
                        else
                        {
                            // Cancel stops the operation with no code changed.
                            return false;
                        }
                    }
                    else if (!WriteTemperaturetoSlot(value.ToString()))
                        return false;
                }
            }
            return true;

        }

        /// <summary>
        /// write temperature to write hot items
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool WriteTemperaturetoSlot(string value)
        {

            // Both hot flags are cleared first so that only the code chosen below ends up hot. A
            // value other than "0" or "1" therefore leaves neither code hot and returns true.
            _DeviceWidget.ClearHotItem("PolledVariableCode1");
            _DeviceWidget.ClearHotItem("PolledVariableCode2");
            bool changevalue = true;
            // Slot "1" targets PolledVariableCode2 and slot "0" targets PolledVariableCode1.
            if (value == "1")
            {
                // 251 and 250 in the target are treated as free and are overwritten without
                // asking; any other value raises the Yes/No warning. Example: with slot "1" and
                // code 2 at 251, code 2 becomes 55 at once.
                if (Convert.ToInt32(_DeviceWidget.GetItem("PolledVariableCode2").Value) != 251 && Convert.ToInt32(_DeviceWidget.GetItem("PolledVariableCode2").Value) != 250)
                {
                    if (ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationWarningMessage"),
                                    _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning)
                                       == MessageBoxResults.Yes)
                    {

                        // Yes sets the target to 55 and marks it hot; code 1's hot flag stays
                        // cleared.
                        _DeviceWidget.SetValue("PolledVariableCode2", 55);
                        _DeviceWidget.SetHotItem("PolledVariableCode2");
                        _DeviceWidget.ClearHotItem("PolledVariableCode1");

                    }
                    else
                    {
                        // No leaves both codes unchanged and not hot, and the false result makes
                        // Execute return false.
                        changevalue = false;
                    }
                }
                else
                {
                    _DeviceWidget.SetValue("PolledVariableCode2", 55);
                    _DeviceWidget.SetHotItem("PolledVariableCode2");
                    _DeviceWidget.ClearHotItem("PolledVariableCode1");
                }

            }
            else
            if (value.ToString() == "0")
            {
                // Same check for slot "0", made against PolledVariableCode1.
                if (Convert.ToInt32(_DeviceWidget.GetItem("PolledVariableCode1").Value) != 251 && Convert.ToInt32(_DeviceWidget.GetItem("PolledVariableCode1").Value) != 250)
                {
                    if (ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationWarningMessage"),
                                    _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning)
                                       == MessageBoxResults.Yes)
                    {
                        _DeviceWidget.SetValue("PolledVariableCode1", 55);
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
                    _DeviceWidget.SetValue("PolledVariableCode1", 55);
                    _DeviceWidget.SetHotItem("PolledVariableCode1");
                    _DeviceWidget.ClearHotItem("PolledVariableCode2");
                }

            }
            // True unless the user answered No.
            return changevalue;
        }

    }
}
