/*
 * Validates the third milliamp output's fixed and variable text fields, writes an edited fixed
 * current, and then sends one value through TertiaryMAO3FixedMode. Pending edits are first gated
 * by DeathByStupidity, and both fields are checked against a culture-aware number pattern before
 * any device write. The TertiaryMaOFixed flag chooses whether the fixed current or the
 * MAOutput3Variable value is sent. Any failed check or rejected write shows a message box and
 * returns false. Screen hot items are cleared only after the final write succeeds.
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
    /// <summary>
    /// Checks and writes the third output's fixed current, then applies the chosen value through
    /// TertiaryMAO3FixedMode.
    /// </summary>
    public class TertiaryOutputSettingsOperation : SequenceOperationBase
    {
        public TertiaryOutputSettingsOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {


            // Pending edits must first pass DeathByStupidity; if it returns false, the operation
            // stops.
            if (_DeviceWidget.GetHotItems().Count > 0)
            {
                if (!DeathByStupidity())
                {
                    return false;
                }
            }
            // This starting value never decides anything, because the TertiaryMaOFixed flag below
            // always reassigns it.
            int msgIndex = 0;

            // The separator comes from the current culture, so under a culture that uses a comma
            // "2,25" passes the check below and "2.25" fails.
            string calSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

            DataItem fixedItem = _DeviceWidget.GetItem("TertiaryMaOFixed");

            // Both text checks run before any device write, so a bad entry in either field stops
            // the operation with nothing written.
            DataItem ma3FixedItem = _DeviceWidget.GetItem("TertiaryMAOFixedValue");
            if (ma3FixedItem != null)
            {
                if (ma3FixedItem.Text != null)
                {
                    string value = ma3FixedItem.Text.ToString().Trim();

                    // Allowed: optional minus, digits, an optional separator of the current
                    // culture, more digits. "2.25" passes; ".25" and "" fail.
                    if (!Regex.IsMatch(value, @"^-{0,1}\d+" + Regex.Escape(calSeparator) + "{0,1}\\d*$"))
                    {
                        // A malformed entry is reported with the same message box used for device
                        // rejections, and the method returns false before any write.
                        ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now, ResourceProvider.GetString("PrimaryMAOutput"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                        return false;
                    }
                    // Completes a form like "7." to "7.0".
                    if (Regex.IsMatch(value, @"^[0-9]" + Regex.Escape(calSeparator) + "$"))
                    {
                        ma3FixedItem.Text = value + "0";
                    }
                }
            }

            // The variable field is held to the same rules as the fixed field, even though its
            // value is sent only when the fixed flag is false.
            DataItem ma3VariableItem = _DeviceWidget.GetItem("MAOutput3Variable");
            if (ma3VariableItem != null)
            {
                if (ma3VariableItem.Text != null)
                {
                    string value = ma3VariableItem.Text.ToString().Trim();
                    if (!Regex.IsMatch(value, @"^-{0,1}\d+" + Regex.Escape(calSeparator) + "{0,1}\\d*$"))
                    {
                        ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now, ResourceProvider.GetString("PrimaryMAOutput"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                        return false;
                    }
                    if (Regex.IsMatch(value, @"^[0-9]" + Regex.Escape(calSeparator) + "$"))
                    {
                        ma3VariableItem.Text = value + "0";
                    }
                }
            }
            // msgIndex 0 sends the fixed current; 1 sends the value of MAOutput3Variable.
            if (fixedItem != null && Convert.ToBoolean(fixedItem.Value))
            {
                msgIndex = 0;
            }
            else
            {
                // This branch is taken when the TertiaryMaOFixed item is missing or its Value is
                // false or null, since Convert.ToBoolean(null) returns false. In that case the
                // value of MAOutput3Variable is sent.
                msgIndex = 1;
            }

            double mAoFixed = 0;
            // The device write below uses the item's Value, not the Text that was checked and
            // padded above.
            DataItem mAoFixedItem = _DeviceWidget.GetItem("TertiaryMAOFixedValue");
            // Writes the current only when it has been edited, then clears hot on both linked
            // fields so they are not written twice.
            if (mAoFixedItem != null && mAoFixedItem.Value != null && mAoFixedItem.IsHot)
            {
                // The edited fixed current is written under the same name as its screen item,
                // before the mode write that follows.
                StatusCode status = Device.Write("TertiaryMAOFixedValue", mAoFixedItem.Value);
                string rejectMessage = ResourceProvider.GetString("RejectMessage");
                if (!StatusCode.IsGood(status))
                {
                    ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now, ResourceProvider.GetString("mAOutput3"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                    return false;
                }
                else
                {
                    mAoFixedItem.IsHot = false;
                    DataItem ma3VariableMAItem = _DeviceWidget.GetItem("MAOutput3Variable");
                    if (ma3VariableMAItem != null)
                    {
                        ma3VariableMAItem.IsHot = false;
                    }
                }

            }


            if (msgIndex == 0)
            {
                if (mAoFixedItem != null && mAoFixedItem.Value != null)
                {
                    // A value that does not parse stays 0 and is sent as 0.
                    Double.TryParse(mAoFixedItem.Value.ToString(), out mAoFixed);
                }
            }
            else
            {
                // The variable item is never written on its own; its value reaches the device only
                // as the argument of the mode write.
                DataItem ma3VariableMAItem = _DeviceWidget.GetItem("MAOutput3Variable");
                if (ma3VariableMAItem != null && ma3VariableMAItem.Value != null)
                {
                    Double.TryParse(ma3VariableMAItem.Value.ToString(), out mAoFixed);
                }
            }

            // Hot items are cleared only when the device accepts the value, so a failure keeps the
            // edits.
            if (StatusCode.IsGood(Device.Write("TertiaryMAO3FixedMode", mAoFixed)))
            {
                // Only hot items whose source is "Screen" are cleared; hot items from other
                // sources stay pending.
                _DeviceWidget.ClearHotItemsBySource("Screen");
                return true;
            }
            else
            {
                // A rejected mode write returns false but keeps any fixed current already written
                // above, so that earlier write is not undone.
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now, ResourceProvider.GetString("mAOutput3"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                return false;
            }
        }
    }
}
