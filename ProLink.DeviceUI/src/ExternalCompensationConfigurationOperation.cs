/*
 * Writes the hot screen items for pressure source, temperature source and polling slot to the
 * device, and returns true when no screen item is hot. Before the polling slot is written, the
 * value read from PolledVariableCode1 is copied into the polled variable code of the chosen slot.
 * Two tracked status codes decide whether a rejection message is shown and false is returned.
 */
using log4net;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System;
using System.Linq;
using System.Windows;

namespace ProLink.DeviceUI
{
    public class ExternalCompensationConfigurationOperation : OperationBase, IOperation
    {
        #region Public Methods

        public ExternalCompensationConfigurationOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }
        public override bool Execute()
        {

            ItemValueCollection items = _DeviceWidget.GetHotItemsBySource("Screen");

            if (items.Count == 0)
                return true;
            // Read once before any write, so this holds the device value from before the
            // operation.
            int polledValue = Device.ReadValue<int>("PolledVariableCode1");

            var statusCode = StatusCode.Good;
            var statusCode1 = StatusCode.Good;
            if (items.Contains("PresureSource"))
            {
                var item = _DeviceWidget.GetItem("PresureSource");
                if (item != null)
                {
                    var value = item.Value;
                    statusCode = Device.Write("PresureSource", Convert.ToInt32(value));
                }
            }
            if (items.Contains("TemparatureSource"))
            {
                var item = _DeviceWidget.GetItem("TemparatureSource");
                if (item != null)
                {
                    var value = item.Value;
                    statusCode = Device.Write("TemparatureSource", Convert.ToInt32(value));
                }
            }

            if (items.Contains("PollingSlot"))
            {
                var item = _DeviceWidget.GetItem("PollingSlot");

                if (item != null)
                {
                    var value = item.Value;
                    // Slot "1" copies the value to PolledVariableCode2 and slot "0" rewrites
                    // PolledVariableCode1. Only the PollingSlot write's status is kept.
                    if (value.ToString() == "1")
                    {
                        // Write the original selection to this one and let it override it
                        Device.Write("PolledVariableCode2", polledValue);
                    }
                    else if (value.ToString() == "0")
                    {
                        Device.Write("PolledVariableCode1", polledValue);
                    }
                    statusCode1 = Device.Write("PollingSlot", Convert.ToInt32(value));
                }
            }
            // The message and a false result happen only when both tracked statuses are not good.
            // For example, if the source write fails but the slot write succeeds, true is returned
            // with no message.
            if (!StatusCode.IsGood(statusCode) && !StatusCode.IsGood(statusCode1))
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + " \n " + DateTime.Now.ToString(), ResourceProvider.GetString("ExternalCompensation"));
            }
            if (!StatusCode.IsGood(statusCode) && !StatusCode.IsGood(statusCode1))
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
