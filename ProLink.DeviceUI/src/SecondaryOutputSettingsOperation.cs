/*
 * Writes the secondary mA output settings to the device as one sequence step and returns whether
 * it succeeded. If there are pending hot items, it first calls DeathByStupidity. It then checks
 * the text of the fixed mA and process variable fields against a number pattern built from the
 * current culture's decimal separator. If the fixed mA item is hot, it is written to
 * SecondaryMaOutputFixed. Then either that mA value or the process variable, chosen by the
 * SecondaryMaOFixed flag, is written to FixCurrentFromSecondMAO. Each rejection shows a message
 * box and returns false before any later write.
 */
using ProLink.MessageBox;
using System;
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using ProLink.Core;
using ProLink.Core.Client;
using System.Windows;

namespace ProLink.DeviceUI
{
    public class SecondaryOutputSettingsOperation : SequenceOperationBase
    {
        public SecondaryOutputSettingsOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {


            // DeathByStupidity is called only when there are hot items; if it returns false, the
            // operation ends before any validation or write.
            if (_DeviceWidget.GetHotItems().Count > 0)
            {
                if (!DeathByStupidity())
                {
                    return false;
                }
            }
            int msgIndex = 0;

            string calSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

            DataItem fixedItem = _DeviceWidget.GetItem("SecondaryMaOFixed");

            DataItem ma2FixedItem = _DeviceWidget.GetItem("SecondaryMaOutputFixed");
            if (ma2FixedItem != null)
            {
                if (ma2FixedItem.Text != null)
                {
                    string value = ma2FixedItem.Text.ToString().Trim();

                    // Accepts an optional minus, one or more digits, an optional separator and
                    // optional digits. With '.' as the separator, "12.5", "-3" and "4." pass,
                    // while ".5" and "1e3" fail and stop the operation before anything is written.
                    if (!Regex.IsMatch(value, @"^-{0,1}\d+" + Regex.Escape(calSeparator) + "{0,1}\\d*$"))
                    {
                        ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now, ResourceProvider.GetString("PrimaryMAOutput"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                        return false;
                    }
                    // Only a single digit followed by the separator is padded, so "4." becomes
                    // "4.0" while "12." is left as is.
                    if (Regex.IsMatch(value, @"^[0-9]" + Regex.Escape(calSeparator) + "$"))
                    {
                        ma2FixedItem.Text = value + "0";
                    }
                }
            }

            DataItem ma2VariableItem = _DeviceWidget.GetItem("MA2OutputVariable");
            if (ma2VariableItem != null)
            {
                if (ma2VariableItem.Text != null)
                {
                    string value = ma2VariableItem.Text.ToString().Trim();
                    if (!Regex.IsMatch(value, @"^-{0,1}\d+" + Regex.Escape(calSeparator) + "{0,1}\\d*$"))
                    {
                        ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now, ResourceProvider.GetString("PrimaryMAOutput"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                        return false;
                    }
                    if (Regex.IsMatch(value, @"^[0-9]" + Regex.Escape(calSeparator) + "$"))
                    {
                        ma2VariableItem.Text = value + "0";
                    }
                }
            }
            // msgIndex picks the value written at the end. It is 0 for fixed mode when the flag
            // converts to true, and 1 for variable mode otherwise, including when the flag item is
            // missing.
            if (fixedItem != null && Convert.ToBoolean(fixedItem.Value))
            {
                msgIndex = 0;
            }
            else
            {
                msgIndex = 1;
            }

            double mAoFixed = 0;
            DataItem mAoFixedItem = ma2FixedItem;
            // The fixed mA value is written only when it is hot on the widget. After a good write,
            // both linked fields lose their hot flag.
            if (mAoFixedItem != null && mAoFixedItem.Value != null && mAoFixedItem.IsHot)
            {
                StatusCode status = Device.Write("SecondaryMaOutputFixed", mAoFixedItem.Value);
                string rejectMessage = ResourceProvider.GetString("RejectMessage");
                if (!StatusCode.IsGood(status))
                {
                    ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now, ResourceProvider.GetString("SecondaryMAOutput"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                    return false;
                }
                else
                {
                    mAoFixedItem.IsHot = false;
                    DataItem ma2VariableMAItem = _DeviceWidget.GetItem("MA2OutputVariable");
                    if (ma2VariableMAItem != null)
                    {
                        ma2VariableMAItem.IsHot = false;
                    }
                }

            }


            if (msgIndex == 0)
            {
                if (mAoFixedItem != null && mAoFixedItem.Value != null)
                {
                    // If the value is missing or does not parse, mAoFixed stays 0 and 0 is
                    // written.
                    Double.TryParse(mAoFixedItem.Value.ToString(), out mAoFixed);
                }
            }
            else
            {
                DataItem ma2VariableMAItem = _DeviceWidget.GetItem("MA2OutputVariable");
                if (ma2VariableMAItem != null && ma2VariableMAItem.Value != null)
                {
                    Double.TryParse(ma2VariableMAItem.Value.ToString(), out mAoFixed);
                }
            }

            // On success, only hot items from the Screen source are cleared before returning true.
            if (StatusCode.IsGood(Device.Write("FixCurrentFromSecondMAO", mAoFixed)))
            {
                _DeviceWidget.ClearHotItemsBySource("Screen");
                return true;
            }
            else
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now, ResourceProvider.GetString("SecondaryMAOutput"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                return false;
            }
        }
    }
}
