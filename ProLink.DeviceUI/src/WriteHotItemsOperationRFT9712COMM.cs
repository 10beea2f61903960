/*
 * Checks and writes the pending property-grid edits for this device. Execute returns true at once
 * when there are no hot items. Otherwise it checks the HART slave address value and any edited
 * HART device ID, runs the base class DeathByStupidity check, and then writes all hot items in a
 * single device call. When the write succeeds, it updates the device identity address and the
 * widget's user value, clears the hot items and refreshes. A failed check returns false and writes
 * nothing.
 */
namespace ProLink.DeviceUI
{
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.MessageBox;
    using System;

    public class WriteHotItemsOperationRFT9712COMM : PropertyGridWriteHotItemsOperation,IOperation
    {
        public WriteHotItemsOperationRFT9712COMM(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            ItemValueCollection hotItems = this._DeviceWidget.GetHotItems();
            if (hotItems.Count == 0)
            {
                return true;
            }

            // The address value is read from the widget even when it was not edited. A null value
            // returns false with no message.
            ItemValue value4 = this._DeviceWidget.GetItemValue("IFTHARTSlaveAddressNickname");
            if (value4.Value!=null)
            {
                int result;
                // Accepts values that parse as integers up to 15; text such as "16" or "abc" shows
                // the 0 to 15 message and stops.
                if (!int.TryParse(value4.Value.ToString(), out result) || result > 15)
                {
                    ProlinkMessageBox.Show(ResourceProvider.GetString("EnterValueZeroTOFifteen"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Asterisk);
                    return false;
                }

            }
            else
            {
                return false;
            }

            // Each device ID key is checked on its own, and the first invalid value stops the
            // write.
            if (hotItems.Contains("700HartDevID_700"))
            {
                string hotString700 = ((ItemValue)hotItems["700HartDevID_700"]).Value.ToString();
                bool isReturn = Evaluate(hotString700);
                if (!isReturn)
                {
                    return isReturn;
                }

            }

            if (hotItems.Contains("700HartDevID"))
            {
                string hotString = ((ItemValue)hotItems["700HartDevID"]).Value.ToString();
                bool isReturn = Evaluate(hotString);
                if (!isReturn)
                {
                    return isReturn;
                }

            }

            // If the base class check returns false, no write takes place.
            if (!this.DeathByStupidity())
            {
                return false;
            }
            ItemResultCollection itemResults = null;
            DiagnosticInfoCollection diagnosticInfo = null;
            OperationContext context = new OperationContext();
            // Only the overall status is tested; the per-item results and diagnostics are not
            // examined.
            if (StatusCode.IsGood(this.Device.Write(context, hotItems, out itemResults, out diagnosticInfo)))
            {
                // The new address is read back from the widget item, and the user value is stored
                // as an Int16 from the value checked above.
                this.Device.Identity.Address = Convert.ToInt32(base._DeviceWidget.GetItem("IFTHARTSlaveAddressNickname").Value);
                _DeviceWidget.SetUserValue("IFTHARTSlaveAddressNickname", Convert.ToInt16(value4.Value));
                base._DeviceWidget.ClearAllHotItems();
                base._DeviceWidget.RefreshAsync();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Text that does not parse as an int, such as "-5" or a number beyond int range, gets the
        /// positive-integer message. Values above 0xFFFFFF, such as 16777216, get the 0 to 16777215
        /// message.
        /// </summary>
        private bool Evaluate(string value)
        {
            int num;
            if (!(int.TryParse(value, out num)) || num < 0)
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("EnteraPositiveInteger"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Asterisk);
                return false;
            }
            if (num > 0xFFFFFF)
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("EnterIntbw0_16777215"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Asterisk);
                return false;
            }
            return true;
        }
    }
}
