/*
 * Asks the user to confirm when the pressure slot's device value and the temperature slot's edited
 * value are equal as strings, and returns false if they answer No. The check is skipped when the
 * widget has no hot items. Exceptions are logged rather than thrown, which leaves the result true.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using ProLink.Core;
using NLog;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System.Windows;

namespace ProLink.DeviceUI
{

    public class FlowTempPollingSlotOperation : OperationBase, IOperation
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        public FlowTempPollingSlotOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            if (_DeviceWidget.GetHotItems().Count <= 0)
                return true;

            var item_prepoll = _DeviceWidget.GetItem("PressurePollingSlot");
            var item_temppoll = _DeviceWidget.GetItem("TemperaturePollingSlot");
            // When neither slot is edited, a temperature slot of -1 ends early. Any other value
            // still goes on to the comparison.
            if (!item_prepoll.IsHot && !item_temppoll.IsHot)
            {
                if (Convert.ToInt16(item_temppoll.Value) == -1)
                    return true;
            }
            try
            {
                // The comparison is done on strings. For example, a pressure DeviceValue of 1 and
                // a temperature Value of 1 give "1" == "1", and the prompt is shown.
                if (item_prepoll.DeviceValue.ToString() == item_temppoll.Value.ToString())
                {
                    if (ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationWarningMessage"), _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Information) == MessageBoxResults.Yes)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("ExternalCompensationConfigurationOperation.cs" + " :: " + "FlowTempPollingSlotOperation" + " : " + "Execute() " + ex);
            }
            return true;
        }
    }

}
