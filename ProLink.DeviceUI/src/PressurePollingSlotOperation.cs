/*
 * Asks the user to confirm an edit when the pressure and temperature polling slot items hold the
 * same edited value, and returns false on No. The check runs only if at least one of the two items
 * is hot. Any exception is logged, and the operation still returns true.
 */
using System;
using System.Text;
using System.Windows.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System.Windows;
using NLog;

namespace ProLink.DeviceUI
{
    public class PressurePollingSlotOperation : OperationBase, IOperation
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        public PressurePollingSlotOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            var item_prepoll = _DeviceWidget.GetItem("PressurePollingSlot");
            var item_temppoll = _DeviceWidget.GetItem("TemperaturePollingSlot");

            if (!item_prepoll.IsHot && !item_temppoll.IsHot)
                return true;
            try
            {
                // To prompt, both device values must be present, at least one must differ from -1,
                // and the two edited values must match as strings and not be -1. For example,
                // device values -1 and 0 with both edited to 2 give -1 != -1 false, 0 != -1 true,
                // then "2" == "2" and 2 != -1, so the prompt is shown. Both edited to -1 shows no
                // prompt.
                if (item_prepoll.DeviceValue != null && item_temppoll.DeviceValue != null)
                {
                    if ((Convert.ToInt16(item_prepoll.DeviceValue) != -1) || (Convert.ToInt16(item_temppoll.DeviceValue) != -1))
                    {
                        if (Convert.ToString(item_prepoll.Value) == Convert.ToString(item_temppoll.Value) && item_prepoll != null && item_temppoll != null)
                        {
                            if (Convert.ToInt16(item_prepoll.Value) != -1 || Convert.ToInt16(item_temppoll.Value) != -1)
                            {
                                if ((ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationWarningMessage"), _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Information) == MessageBoxResults.Yes))
                                {
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                log.Error("ExternalCompensationConfigurationOperation.cs" + " :: " + "PressurePollingSlotOperation" + " : " + "Execute() " + ex);
            }
            return true;
        }
    }

}
