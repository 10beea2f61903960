/*
 * Saves the report checkboxes to the device as one bit field. Execute ORs the flag of each ticked
 * box into configCode and writes the result as DIPrintRequestConfigFlags. The name-to-flag map
 * filled by InitializePrinterConfig must match the one ModbusPrinterMediator uses to read that
 * word back into the boxes. Nothing is written unless hot items come from the Screen source.
 */
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class PrinterConfigurationOperation : OperationBase
    {
        readonly Dictionary<string, PrinterConfigCode> _printerConfigCollection = new Dictionary<string, PrinterConfigCode>();

        public PrinterConfigurationOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
            InitializePrinterConfig();
        }

        void InitializePrinterConfig()
        {
            _printerConfigCollection.Add("ProcessMonitorAllScreen", PrinterConfigCode.ProcessMonitor);
            _printerConfigCollection.Add("MonitorScreen1", PrinterConfigCode.MonitorScreen1);
            _printerConfigCollection.Add("MonitorScreen2", PrinterConfigCode.MonitorScreen2);
            _printerConfigCollection.Add("MonitorScreen3", PrinterConfigCode.MonitorScreen3);
            _printerConfigCollection.Add("MonitorScreen4", PrinterConfigCode.MonitorScreen4);
            _printerConfigCollection.Add("MonitorScreen5", PrinterConfigCode.MonitorScreen5);
            _printerConfigCollection.Add("BatchTicket", PrinterConfigCode.BatchTicket);
            _printerConfigCollection.Add("AllConfigurationData", PrinterConfigCode.AllConfigurationData);
            _printerConfigCollection.Add("AlarmHistory", PrinterConfigCode.AlarmHistory);
            _printerConfigCollection.Add("ActiveAlarmLog", PrinterConfigCode.ActiveAlarmLog);
            _printerConfigCollection.Add("AuditTrailEventLog", PrinterConfigCode.AuditTrailEventLog);
            _printerConfigCollection.Add("EnablePrinterTest", PrinterConfigCode.EnablePrinterTest);
            _printerConfigCollection.Add("AlarmEventLog", PrinterConfigCode.AlarmEventLog);

        }

        public override bool Execute()
        {
            //based on the check box state the configuration code need to be
            // written in the appropriate bits
            ItemValueCollection itemValueCollection = _DeviceWidget.GetHotItemsBySource("Screen");
            // With no hot Screen items, the operation reports success without touching the device.
            if (itemValueCollection == null || itemValueCollection.Count < 1)
            {
                //empty collection
                return true;
            }

            // Starting from 0 means the write replaces the whole word: a box that is unchecked or
            // null contributes nothing, so its bit is cleared on the device. For example, if only
            // the boxes with flags 1 and 8 are checked, 1 | 8 = 9 is written.
            int configCode = 0;
            string[] screenCollection = new string[]
                                          {
                                            "ProcessMonitorAllScreen",
                                            "MonitorScreen1",
                                            "MonitorScreen2",
                                            "MonitorScreen3",
                                            "MonitorScreen4",
                                            "MonitorScreen5",
                                            "BatchTicket",
                                            "AllConfigurationData",
                                            "AlarmHistory",
                                            "ActiveAlarmLog",
                                            "AuditTrailEventLog",
                                            "EnablePrinterTest",
                                            "AlarmEventLog"
                                          };

            foreach (string screenName in screenCollection)
            {
              var dataItem = _DeviceWidget.GetItem(screenName);
              if (dataItem != null && dataItem.Value != null)
              {
                  bool chkValue = false;
                  // A value that does not parse as "True" or "False" (case-insensitive) counts as
                  // unchecked.
                  bool.TryParse(dataItem.Value.ToString(), out chkValue);
                  if (chkValue && _printerConfigCollection.ContainsKey(screenName))
                  {
                    configCode |= (int)_printerConfigCollection[screenName];
                  }
              }

            }
            var itemValueCollectionPrinter = new ItemValueCollection();
            var itemValuePrinter = new ItemValue();
            itemValuePrinter.Name = "DIPrintRequestConfigFlags";
            itemValuePrinter.Value = configCode;
            ItemResultCollection itemResultCollection = null;
            DiagnosticInfoCollection diagnosticInfoCollection = null;
            itemValueCollectionPrinter.Add(itemValuePrinter);
            // Returns false on any non-good write status. Per-item results and diagnostics are
            // discarded.
            return StatusCode.IsGood(Device.Write(new OperationContext(), itemValueCollectionPrinter, out itemResultCollection, out diagnosticInfoCollection));
        }
    }
}
