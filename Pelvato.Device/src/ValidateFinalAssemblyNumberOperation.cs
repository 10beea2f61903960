/*
 * Checks the user's edits to the sensor serial number and the final assembly number before any
 * write. It passes the hot items on to the base write only when both values are accepted.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using System.Windows;

namespace Pelvato.Device
{
    public class ValidateFinalAssemblyNumberOperation : PropertyGridWriteHotItemsOperation
    {
        public ValidateFinalAssemblyNumberOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            // The serial number check is kept in res so the assembly number is always checked too.
            // When both values are bad, the user gets two message boxes before the method returns
            // false.
            bool res = ValidateRange("SensorSerialNumber_UINT32");
            if (!ValidateRange("FinalAssemblyNumber_Int32") || !res)
            {
                return false;
            }

            return base.Execute();
        }

        /// <summary>
        /// Returns true when the item is missing or has not been edited. A hot item must parse as
        /// an int within 0 to 16777215 inclusive. For example, "16777216" parses but is out of
        /// range, "-1" is below min, and "abc" or an empty value fails. Any rejection shows the
        /// range message and returns false.
        /// </summary>
        private bool ValidateRange(string name)
        {
            int min = 0, max = 16777215;
            string valueString = string.Empty;
            bool rc = true;
            DataItem item = _DeviceWidget.GetItem(name);

            if (item != null && item.IsHot)
            {
                if (item.UserValue != null)
                {
                    valueString = item.UserValue.ToString();
                }

                if (!string.IsNullOrEmpty(valueString))
                {
                    int value = 0;
                    if (!int.TryParse(valueString, out value))
                    {
                        rc = false;
                    }
                    else if ((value >= min) && (value <= max))
                    {
                        rc = true;
                    }
                    else
                    {
                        rc = false;
                    }
                }
                else
                {
                    rc = false;
                }

                if (!rc)
                {
                    ProlinkMessageBox.Show(base.ResourceProvider.GetString("EnterIntbw0_16777215"),
                                   base.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Asterisk);

                    return false;
                }
            }

            return true;
        }
    }


}
