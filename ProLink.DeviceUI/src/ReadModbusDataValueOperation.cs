using ProLink.Core;
using ProLink.MessageBox;
using NLog;
using ProLink.Core.Client;
using System;
using System.Text.RegularExpressions;
using System.Windows;

namespace ProLink.DeviceUI
{
    public class ReadModbusDataValueOperation : OperationBase
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        public ReadModbusDataValueOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            // if Modbus Data value then remove it because we are going to read dat value and while reading of
            // data value, by default Modbus Data value will also gets read.
            ItemValueCollection itemValueCol = _DeviceWidget.GetHotItems();

            // The data value is read back further down, so it is taken out of the write set to
            // avoid writing a stale value.
            if (itemValueCol.Contains("ModbusDataValue"))
            {
                itemValueCol.Remove("ModbusDataValue");
            }

            ItemResultCollection results;
            DiagnosticInfoCollection diagnostics = null;

            if (itemValueCol.Contains("ModbusStartingAddress"))
            {
                DataItem item = _DeviceWidget.GetItem("ModbusStartingAddress");
                // Lets only digits and the characters + - / * ( ) through; any other character
                // drops the address from the write after a warning.
                Regex reg = new Regex("[^0-9^+^\\-^\\/^\\*^\\(^\\)]");

                if (reg.Matches(item.UserValue.ToString()).Count > 0)
                {
                    ProlinkMessageBox.Show(Device.Context.ResourceProvider.GetString("AlphanumericNotAcceptedMessage"), Device.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                    itemValueCol.Remove("ModbusStartingAddress");
                }
            }

            bool writeFailed = false;
            try
            {
                // Nothing is written when no hot items are left; per-item results are shown only
                // when the write as a whole is not good.
                if (itemValueCol.Count > 0 && !Device.Write(new OperationContext(), itemValueCol, out results, out diagnostics).IsGood())
                {
                    foreach (var result in results)
                    {
                        var item = _DeviceWidget.GetItem(result.Name);

                        if (item != null)
                        {
                            // Items that were accepted lose their hot flag; rejected items stay
                            // hot and are marked as errors.
                            if (result.StatusCode.IsGood())
                            {
                                item.Status = IOStatus.Changed;
                                item.IsHot = false;
                            }
                            else
                            {
                                item.Status = IOStatus.Error;
                            }
                        }
                    }

                    ProlinkMessageBox.Show(string.Format(ResourceProvider.GetString("ProlinkTransmitterrejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()), DateTime.Now, ResourceProvider.GetString("ModbusConfiguration")), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                }

            }
            catch (Exception ex)
            {
                this.log.Error("Exception Captured", ex);
                writeFailed = true;
            }

                // Read back the data value
                var items = new ItemCollection();
                items.Add(new Item("ModbusDataValue"));

                ItemValueResultCollection resultValueCollection = null;
                // The read-back always runs, even after a failed write or an exception, so the
                // widget shows the current device value.
                StatusCode statusCode = Device.Read(new ProLink.Core.OperationContext(), items, out resultValueCollection, out diagnostics);
            
                var dataValueitem = _DeviceWidget.GetItem("ModbusDataValue");
                

                // Modbus data value item should never be null, unless widget is incorrect
                if (dataValueitem != null)
                {
                    if (resultValueCollection != null && resultValueCollection.Count > 0)
                    {
                        // If there is no Value field inside the ItemValueResult, Transmitter reject the Modbus data value read command.
                        // That is the Starting address is invalid for the given data type 

                        if (resultValueCollection[0].Value == null)
                        {
                            ProlinkMessageBox.Show(ResourceProvider.GetString("ProlinkTransmitterReadFailed"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
                        }
                        else
                        {
                            dataValueitem.SetUserValue(resultValueCollection[0].Value);
                        }
                    }
                }

            // Hot items are cleared only when the write did not throw and the read succeeds, so a
            // failed write or read leaves the user's edits in place.
            if (statusCode.IsGood() && !writeFailed)
            {
                _DeviceWidget.ClearAllHotItems();
            return true;
               }
            else return false;
        }
    }
}
