/*
 * Applies the fixed frequency setting to the device. When the widget has hot items,
 * DeathByStupidity must first return true. The text of FixedFrequency and of
 * FrequencyOutputVariable is then checked against a number pattern built from the current
 * culture's decimal separator; the first mismatch shows a message and stops the operation, and a
 * lone trailing separator is padded with a zero. Finally it writes FixedFrequency, then writes
 * true to FixFrequencyOutput, and clears the screen-sourced hot items only when both writes
 * succeed.
 */
namespace ProLink.DeviceUI
{
    using System;
    using Core;
    using Core.Client;
    using System.Globalization;
    using System.Text.RegularExpressions;


    /// <summary>
    /// This operation sets the Fixed frequency.
    /// </summary>
    public class FrequencyOutputSettingsOperation : SequenceOperationBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FrequencyOutputSettingsOperation"/> class.
        /// </summary>
        /// <param name="deviceDataConfiguration">The IDeviceWidget.</param>
        public FrequencyOutputSettingsOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Execute the operation
        /// </summary>
        /// <returns>true for succesful execution</returns>
        public override bool Execute()
        {
            if (_DeviceWidget.GetHotItems().Count > 0)
            {
                // A false result ends the operation with false before any validation or write.
                if (!DeathByStupidity())
                {
                    return false;
                }
            }

            // Read once so that both patterns below use the same separator, for example "," under
            // cultures that use a decimal comma.
            string _numberDecimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
         
            DataItem fixedFrequencyptr = _DeviceWidget.GetItem(ItemNames.FixedFrequency);
            if (fixedFrequencyptr != null && fixedFrequencyptr.Text != null)
            {
                string input = fixedFrequencyptr.Text.ToString().Trim();
                // Pattern: an optional minus, one or more digits, at most one separator, then any
                // number of digits; Regex.Escape keeps a "." separator literal. With "." as the
                // separator, "12.5", "-3" and "7." match, while ".5", "1e3" and "1,000" do not.
                if (!Regex.IsMatch(input, @"^-{0,1}\d+" + Regex.Escape(_numberDecimalSeparator) + @"{0,1}\d*$"))
                {
                    // Show the message.
                   
                    ProLink.MessageBox.ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                        ResourceProvider.GetString(this.Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" +
                        DateTime.Now.ToString(), ResourceProvider.GetString("PrimaryMAOutput"),
                    MessageBox.MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                    return false;

                }
                else if (Regex.IsMatch(input, @"^[0-9]" + Regex.Escape(_numberDecimalSeparator) + @"$"))
                {
                    fixedFrequencyptr.Text = input + "0";
                }
            }

            //To display the number format of Flow Variable
            DataItem freqItem = _DeviceWidget.GetItem(ItemNames.FrequencyOutputVariable);
            if (freqItem != null && freqItem.Text != null)
            {
                string input = freqItem.Text.ToString().Trim();
                if (!Regex.IsMatch(input, @"^-{0,1}\d+" + Regex.Escape(_numberDecimalSeparator) + @"{0,1}\d*$"))
                {
                    // Show the message.
                    ProLink.MessageBox.ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                        ResourceProvider.GetString(this.Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" +
                        DateTime.Now.ToString(), ResourceProvider.GetString("PrimaryMAOutput"),
                    MessageBox.MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                    return false;
                }
                else if (Regex.IsMatch(input, @"^[0-9]" + Regex.Escape(_numberDecimalSeparator) + @"$"))
                {
                    freqItem.Text = input + "0";
                }

            }

            // The write uses FixedFrequency's Value, not the text checked above. Without an item
            // or a value, the operation returns true having written nothing.
            if (fixedFrequencyptr != null && fixedFrequencyptr.Value != null)
            {
                StatusCode fixedResult = Device.Write(ItemNames.FixedFrequency, fixedFrequencyptr.Value);
                if (!StatusCode.IsGood(fixedResult))
                {
                    // Show the message.
                    ProLink.MessageBox.ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                        this._DeviceWidget.ResourceProvider.GetString(this.Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" +
                        DateTime.Now.ToString(), ResourceProvider.GetString("FrequencyOutput"),
                   MessageBox.MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);

                    return false;
                }

                // Hot flags are cleared as soon as the value write succeeds and before
                // FixFrequencyOutput is written, so if that second write fails, false is returned
                // with these flags already cleared.
                fixedFrequencyptr.IsHot = false;
                DataItem freqptr = _DeviceWidget.GetItem(ItemNames.FrequencyOutputVariable);
                if (freqptr != null)
                {
                    freqptr.IsHot = false;
                }

                StatusCode freqFixedResult = Device.Write(ItemNames.FixFrequencyOutput, true);
                if (!StatusCode.IsGood(freqFixedResult))
                {
                    // Show the message.
                    ProLink.MessageBox.ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                        this._DeviceWidget.ResourceProvider.GetString(this.Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" +
                        DateTime.Now.ToString(), ResourceProvider.GetString("FrequencyOutput"),
                   MessageBox.MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                    return false;
                }

                // Only hot items whose source is Screen are cleared.
                _DeviceWidget.ClearHotItemsBySource(OperationSource.Screen);
                return true;
            }

            return true;
        }
    }
}
