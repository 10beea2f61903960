/*
 * Validates two fixed-frequency entries of the secondary frequency output, then writes the fixed
 * value and turns on fixed mode on the device. Execute first asks for confirmation through
 * DeathByStupidity when hot items exist. It then checks the text of the fixed value item and of
 * the output variable item against a number pattern built from the current culture's decimal
 * separator, padding a bare trailing separator with a zero. The fixed value is written first and
 * fixed mode second, and hot items from the "Screen" source are cleared once both writes succeed.
 * Any failure shows a message box and returns false at that step.
 */
using System;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using System.Globalization;
using System.Text.RegularExpressions;
using ProLink.MessageBox;
using System.Windows;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// SecondaryFrequencyOutputSettingsOperation
    /// </summary>
    public class SecondaryFrequencyOutputSettingsOperation : SequenceOperationBase
    {

        /// <summary>
        ///  SecondaryFrequencyOutputSettingsOperation
        /// </summary>
        /// <param name="deviceDataConfiguration">deviceDataConfiguration</param>
        public SecondaryFrequencyOutputSettingsOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Execute
        /// </summary>
        /// <returns>bool</returns>
        public override bool Execute()
        {
            // prompt the user if they want to overwrite changes
            if (_DeviceWidget.GetHotItems().Count > 0) { if (!DeathByStupidity()) { return false; } }
            // Taken from the current culture so the pattern matches the separator the user types,
            // for example "," instead of ".".
            string decimalSymbol = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

            DataItem fO2FixedValueItem = _DeviceWidget.GetItem("FO2FixedValue");
            if (fO2FixedValueItem != null)
            {
               if (fO2FixedValueItem.Text != null)
               {
                    string value = fO2FixedValueItem.Text.ToString().Trim();
                    // Accepts an optional minus sign, one or more digits, at most one separator
                    // and any further digits. With "." as separator, "-12.5", "7" and "3." pass,
                    // while ".5", "1e3" and "1,000" fail. The separator is escaped because "."
                    // would otherwise match any character.
                    bool ok = Regex.IsMatch(value, "^-{0,1}\\d+" + Regex.Escape(decimalSymbol) + "{0,1}\\d*$");
                    if (!ok)
                    {
                        // A rejection shows the rejected-value text, the write-protection message
                        // and the current time, and returns before anything is written.
                        ProlinkMessageBox.Show(ResourceProvider.GetString(AppResources.TransmitterRejectedValue) + "\n\n" 
                                                + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage())+ "\n" 
                                                + System.DateTime.Now, ResourceProvider.GetString("PrimaryMAOutput"), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                        return false;
                    }
                    // Only a single digit followed by the separator matches: "5." becomes "5.0",
                    // while "12." is left as it is.
                    if (Regex.IsMatch(value, "^[0-9]" + Regex.Escape(decimalSymbol) + "$"))
                    {
                        fO2FixedValueItem.Text = value + "0";
                    }
                }
                
               
            }

            // This item is checked and padded the same way, but this method does not write it to
            // the device.
            DataItem secondaryFrequencyOutputVariableItem = _DeviceWidget.GetItem(AppConstants.ItemName.SecondaryFrequencyOutputVariable);
            if (secondaryFrequencyOutputVariableItem != null)
            {
                if (secondaryFrequencyOutputVariableItem.Text != null)
                {
                    string value = secondaryFrequencyOutputVariableItem.Text.ToString().Trim(); ;
                    bool ok = Regex.IsMatch(value, "^-{0,1}\\d+" + Regex.Escape(decimalSymbol) + "{0,1}\\d*$");
                    if (!ok)
                    {
                        ProlinkMessageBox.Show(ResourceProvider.GetString(AppResources.TransmitterRejectedValue) + "\n\n"
                                                + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n"
                                                + System.DateTime.Now, ResourceProvider.GetString("PrimaryMAOutput"), MessageBoxButtons.Ok, MessageBoxImage.Hand);
                        return false;
                    }
                    if (Regex.IsMatch(value, "^[0-9]" + Regex.Escape(decimalSymbol) + "$"))
                    {
                        secondaryFrequencyOutputVariableItem.Text = value + "0";
                    }
                    
                 }
                
            }


            // If there is no fixed value item, or its value is null, nothing is written and
            // Execute still returns true.
            if (fO2FixedValueItem != null && fO2FixedValueItem.Value != null)
            {
                // Write FO2FixedValue
                if (!StatusCode.IsGood(Device.Write("FO2FixedValue", fO2FixedValueItem.Value)))
                {
                    ProlinkMessageBox.Show(
                        ResourceProvider.GetString(AppResources.TransmitterRejectedValue) + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + System.DateTime.Now, 
                        ResourceProvider.GetString(AppResources.FrequencyOutput), 
                        MessageBoxButtons.Ok,
                        MessageBoxImage.Hand);
                    return false;
                }
                // The value was accepted, so both the fixed value and the derived variable item
                // are taken off the hot list before fixed mode is written.
                fO2FixedValueItem.IsHot = false;

                DataItem secondaryFrequencyOutputVariableItem1 = _DeviceWidget.GetItem(AppConstants.ItemName.SecondaryFrequencyOutputVariable);
                if (secondaryFrequencyOutputVariableItem1 != null) 
                {
                    secondaryFrequencyOutputVariableItem1.IsHot = false;
                }

                // Write SecondaryFrequencyOutput2FixedMode
                if (!StatusCode.IsGood(Device.Write(AppConstants.ItemName.SecondaryFrequencyOutput2FixedMode, true)))
                {
                    // Fixed mode is written after the value. If this write fails, the value has
                    // already been sent and its hot flag cleared, and Execute returns false.
                    ProlinkMessageBox.Show(
                        ResourceProvider.GetString(AppResources.TransmitterRejectedValue) + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + System.DateTime.Now, 
                        ResourceProvider.GetString(AppResources.FrequencyOutput), 
                        MessageBoxButtons.Ok,
                        MessageBoxImage.Hand);
                    return false;
                }

                // Clears only hot items whose source is "Screen", and only after both writes
                // succeed.
                _DeviceWidget.ClearHotItemsBySource("Screen");
                return true;
            }
            return true;
        }

    }
}
