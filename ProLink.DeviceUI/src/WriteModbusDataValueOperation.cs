/*
 * Writes the widget's changed Modbus configuration items to the device in one batch. When nothing
 * is marked changed, it marks ModbusDataValue so a write still happens. A starting address
 * containing characters other than digits and arithmetic symbols triggers a warning and is dropped
 * from the batch. In hex display mode, the data value is parsed as hexadecimal and replaced in the
 * batch by its integer. A good batch write clears all changed marks; otherwise each item's status
 * is set from its own result and an error box is shown.
 */
using System.Linq;
using System.Windows;
using System.Text.RegularExpressions;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation used to WriteModbusDataValue.
    /// </summary>
    public class WriteModbusDataValueOperation : OperationBase
    {
        #region "Constructor"
        public WriteModbusDataValueOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }
        #endregion

        #region "Operation Implements"
        /// <summary>
        /// Performs the Execute Action. 
        /// </summary>
        /// <returns>
        /// Returns true if the  Operation Succeeds.
        /// False if It doesnt.
        /// </returns>
        public override bool Execute()
        {
            var changedItemBag = this._DeviceWidget.GetHotItems();

            if (changedItemBag.Count == 0)
            {
                // Marking the item and then fetching the hot items again guarantees the batch
                // holds at least ModbusDataValue.
                this._DeviceWidget.GetItem("ModbusDataValue").IsHot = true;
                changedItemBag = this._DeviceWidget.GetHotItems();
            }
            if (changedItemBag.Contains("ModbusStartingAddress"))
            {
                var modbusStratAddress = this._DeviceWidget.GetItem("ModbusStartingAddress");

                // Any character other than a digit, +, -, /, *, (, ) or ^ counts as a match; for
                // example, "100+2" passes, while "1A0" is rejected.
                var regex=new Regex("[^0-9^+^\\-^\\/^\\*^\\(^\\)]");
                if (regex.Matches(modbusStratAddress.UserValue.ToString()).Count > 0)
                {
                    ProlinkMessageBox.Show(Device.Context.ResourceProvider.GetString("AlphanumericNotAcceptedMessage"), Device.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                    // Only the address is dropped; the other changed items are still written.
                    changedItemBag.Remove("ModbusStartingAddress");
                }
            }
            var modbusdatavaluetype = this._DeviceWidget.GetItem("HexaDecimalDisplay");
            if (modbusdatavaluetype != null && Convert.ToBoolean(modbusdatavaluetype.Value))
            {
                // The current Value, for example "FF", parses to 255; a value that is not valid
                // hexadecimal makes Int32.Parse throw here.
                var data = Int32.Parse(Convert.ToString(this._DeviceWidget.GetItem("ModbusDataValue").Value), System.Globalization.NumberStyles.HexNumber);
                if (changedItemBag.Contains("ModbusDataValue"))
                {
                    changedItemBag.Remove("ModbusDataValue");
                }
                // Because the item is replaced by a new ItemValue carrying the integer, it is
                // written even if it was not marked changed.
                var existing = new ItemValue(new ItemIdentifier("ModbusDataValue"));
                existing.Value = data;
                changedItemBag.Add(existing);

            }

            ItemResultCollection itemResultCollection;
            DiagnosticInfoCollection diagnosticInfoCollection;

            if (StatusCode.IsGood(this.Device.Write(new OperationContext(), changedItemBag, out itemResultCollection, out diagnosticInfoCollection)))
            {
                this._DeviceWidget.ClearAllHotItems();
                return true;
            }

            // Items that succeeded are marked good and unmarked, so a retry resends only the
            // failed ones; failed items keep their mark and show an error status.
            foreach (ItemResult result in itemResultCollection)
            {
                var item = this._DeviceWidget.GetItem(result.Name);
                if (item != null)
                {
                    if (StatusCode.IsGood(result.StatusCode))
                    {
                        item.Status = IOStatus.Good;
                        item.IsHot = false;
                    }
                    else
                        item.Status = IOStatus.Error;
                }
            }

            ProlinkMessageBox.Show(
                string.Format(ResourceProvider.GetString("ProlinkTransmitterrejectedValue"),
                              DateTime.Now, ResourceProvider.GetString("ModbusConfiguration")),
                ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
            return false;
        }
        #endregion
    }
}
