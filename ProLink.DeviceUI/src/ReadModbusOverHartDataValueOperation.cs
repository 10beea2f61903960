/*
 * Writes the widget's Modbus data type and starting address to the device's Modbus-over-HART
 * items, then reads them back into the widget. Each write is skipped when its widget item or value
 * is null. If any write fails, a message with the current time is shown and false is returned
 * without reading. Otherwise both identifiers are read, the widget is updated and its hot items
 * are cleared, and true is returned whatever the read status.
 */
using ProLink.Core;
using ProLink.MessageBox;
using System;
using System.Windows;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class ReadModbusOverHartDataValueOperation : OperationBase
    {
        public ReadModbusOverHartDataValueOperation(IDeviceWidget deviceDataConfiguration): base (deviceDataConfiguration)
        {
            
        }

        public override bool Execute()
        {
            bool flag = true;
            DiagnosticInfoCollection diagnostics;
            ItemCollection identifiers = new ItemCollection();
            Item item = new Item(new ItemIdentifier("ModbusHartDataType"));
            identifiers.Add(item);

            DataItem dataItem = _DeviceWidget.GetItem("ModbusHartDataType");

            // Both writes are attempted even when the first one fails; flag ends false if either
            // write fails.
            if (dataItem != null && dataItem.Value != null && !Device.Write("ModbusOverHartDataType", dataItem.Value).IsGood())
            {
                flag = false;
            }

            // Starting Address 
            item = new Item(new ItemIdentifier("ModbusStartingAddress"));
            // The read-back list names ModbusHartDataType and ModbusStartingAddress, not the
            // ModbusOverHart items written above.
            identifiers.Add(item); 
            dataItem = _DeviceWidget.GetItem("ModbusStartingAddress");

            if (dataItem != null && dataItem.Value != null && !Device.Write("ModbusOverHartStartingAddress", dataItem.Value).IsGood())
            {
                flag = false;
            }

            if (!flag)
            {
                ProlinkMessageBox.Show(Device.Context.ResourceProvider.GetString("EnterValidModbusAddress") + "\n" + DateTime.Now.ToString(), Device.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                return false;
            }

            ItemValueResultCollection resultValueCollection = new ItemValueResultCollection();
            var statusCode = Device.Read(new OperationContext(), identifiers, out resultValueCollection, out diagnostics);
            _DeviceWidget.UpdateItemsValue(resultValueCollection, diagnostics);
            // Hot items are cleared only after the read results have been applied to the widget.
            _DeviceWidget.ClearAllHotItems();
             return true;
        }
    }
}
