/*
 * Acknowledges an alert by writing true to the device tag that matches the alert's data item.
 * Execute runs Run on a new thread, so the caller returns before the write is done.
 */
using System.Threading;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.Controls
{
    public class PerformAlertActionAck
    {
        private Alert _alert;
        private AlertAction _alertAction;
        private ClientNDDADevice _device;

        public PerformAlertActionAck(ClientNDDADevice device, Alert alert, AlertAction alertAction)
        {
            _device = device;
            _alert = alert;
            _alertAction = alertAction;
        }

        private void Run()
        {
            string name = _alert.DataItem.Name;
            // Only names ending in _Active get an acknowledge counterpart. For example,
            // "Pump_Active" becomes "Pump" and then "Pump_Acknowledge". Other names, and names
            // whose tag is not in the device configuration, cause no write.
            if(name.EndsWith("_Active"))
            {
                string ackItem = name.Replace("_Active", "");
                ackItem += "_Acknowledge";
                NDDADataItemDefinition tag = _device.NDDADeviceConfiguration.GetDataItemTag(ackItem);
                if(tag != null)
                {
                    ItemValue itemValue = new ItemValue(new ItemIdentifier(tag.Name));
                    itemValue.Value = true;
                    ItemValueCollection collection = new ItemValueCollection();
                    collection.Add(itemValue);
                    DiagnosticInfo diagnosticInfo = null;
                    ItemResult itemResult = null;
                    _device.Write(new OperationContext(), itemValue, out itemResult, out diagnosticInfo);
                }
            }
        }

        public void Execute()
        {
            Thread thread = new Thread(Run);
            thread.Start();
        }
    }
}
