/*
 * Checks a temperature polling slot change against the four polled-variable codes without writing
 * any of them. When the temperature slot item is hot, or the temperature source is hot with value
 * 1, Execute warns if 55 is already in the device value of any code. IsSlotAvailable then maps the
 * slot index to one code, and ExternalCompensationMessage asks for confirmation when that code is
 * taken. Any Cancel or No makes Execute return false.
 */
using System;
using System.Text;
using ProLink.Core;
using System.Windows;
using System.Windows.Controls;
using NLog;
using ProLink.MessageBox;
using ProLink.Core.Client;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    public class TemparatureCompensationOperation : OperationBase
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="TemparatureCompensationOperation"/> class.
        /// </summary>
        public TemparatureCompensationOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Execute the device operation.
        /// </summary>
        public override bool Execute()
        {
            var temperatureSlot = _DeviceWidget.GetItem("TemperaturePollingSlot");
            var temperatureSource2 = _DeviceWidget.GetItem("TemparatureSource") as DataItem;//34 
            // Grouped by precedence as (slot present and hot) or (source present, equal to 1, and
            // hot); the source's null check runs before its conversion.
            if (temperatureSlot != null && temperatureSlot.IsHot || temperatureSource2 != null && Convert.ToInt32(temperatureSource2.Value) == 1 && temperatureSource2.IsHot)
            {
                // The source alone gives no index, so without the slot item Execute returns true.
                if (temperatureSlot != null)
                {
                    // These checks read DeviceValue, the value on the device, not pending Value
                    // edits, and they include codes 3 and 4.
                    if (Convert.ToInt32(_DeviceWidget.GetItem("PolledVariableCode1").DeviceValue) == 55
                        || Convert.ToInt32(_DeviceWidget.GetItem("PolledVariableCode2").DeviceValue) == 55
                        || Convert.ToInt32(_DeviceWidget.GetItem("DEN_PolledVariable_Code3").DeviceValue) == 55
                        || Convert.ToInt32(_DeviceWidget.GetItem("DEN_PolledVariable_Code4").DeviceValue) == 55
                        )
                    {
                        if (ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationMessageonDuplicate"),
                                          _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Warning)
                                         == MessageBoxResults.OK)
                        {
                            // After OK, the target code may still trigger a second prompt.
                            if (!IsSlotAvailable(temperatureSlot.Value.ToString())) return false;
                        }
                        else
                        {
                            // Cancel stops the operation.
                            return false;
                        }
                    }
                    else if (!IsSlotAvailable(temperatureSlot.Value.ToString())) return false;
                }
            }
            return true;

        }
        /// <summary>
        /// checks the slot availability
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool IsSlotAvailable(string value)
        {
            bool result = true;
            // Indexes "0" to "3" select codes 1 to 4; any other string returns true with no
            // prompt.
            if (value.ToString() == "0")
            {
                result = ExternalCompensationMessage("PolledVariableCode1");
            }
            else if (value.ToString() == "1")
            {
                result = ExternalCompensationMessage("PolledVariableCode2");
            }
            else if (value.ToString() == "2")
            {
                result = ExternalCompensationMessage("DEN_PolledVariable_Code3");
            }
            else if (value.ToString() == "3")
            {
                result = ExternalCompensationMessage("DEN_PolledVariable_Code4");
            }
            return result;
        }
        /// <summary>
        /// show warning message if the slot is already in use
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool ExternalCompensationMessage(string name)
        {
            // Only 251 counts as free here, so a device value of 250 also raises the warning.
            // Example: with slot "2" and DEN_PolledVariable_Code3 at 55 on the device, the user is
            // asked.
            if (Convert.ToInt32(_DeviceWidget.GetItem(name).DeviceValue) != 251)
            {
                if (ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationWarningMessage"),
                                             _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning)
                                            == MessageBoxResults.Yes)
                {
                    return true;
                }
                else
                    return false;
            }
            // The code is free, so no prompt is needed.
            return true;
        }
    }
}
