/*
 * Writes the channel B and C types for the proving wizard's four choices. Execute acts only when
 * there are pending edits and DeathByStupidity passes. It scans the four radio-button data items
 * in order and takes the first checked one as the choice. It then calls writeChannelB_C with that
 * button's B and C codes, clearing any unchecked buttons reached before it. writeChannelB_C shows
 * the outcome on the chosen button: checked on success, a bad status icon on failure. When nothing
 * is pending or no button is checked, the method returns true without writing.
 */
namespace ProLink.DeviceUI
{
    using global::ProLink.Controls;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.UI;
    using System;

    /// <summary>
    /// Writes the channel types for the proving wizard's four choices.
    /// </summary>
    public class ProvingWizardChannelScreenWidgetOperation : PropertyGridWriteHotItemsOperation
    {
        public ProvingWizardChannelScreenWidgetOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            // No pending edits means no device writes and a result of true.
            if (this._DeviceWidget.GetHotItems().Count != 0)
            {
                if (!this.DeathByStupidity())
                {
                    return false;
                }

				// List order sets priority: if several data items read as checked, the earliest
				// one here is written. Codes (B, C): mA2_FO=(3,1), FO_FO=(1,1), FO_DO=(1,4),
				// FO_DI=(1,5), the same pairs the eight-button screen uses for these names.
				string[] arr_ctlnames = new string[] { "Channel_mA1_mA2_FO", "Channel_mA1_FO_FO", "Channel_mA1_FO_DO", "Channel_mA1_FO_DI" };
                DataItem ChannelB = this._DeviceWidget.GetItem("OutputChannelBTypeAssignment");
                DataItem ChannelC = this._DeviceWidget.GetItem("OutputChannelCTypeAssignment");

                foreach (string controlname in arr_ctlnames)
                {
                    DataItem item = this._DeviceWidget.GetItem(controlname);
                    // A missing item or null value counts as unchecked, and Convert.ToBoolean
                    // throws on a value it cannot convert.
                    if (item != null && item.Value != null && Convert.ToBoolean(item.Value) == true)
                    {
                        switch (controlname)
                        {
                            case "Channel_mA1_mA2_FO": return this.writeChannelB_C(3, 1, controlname);
                            case "Channel_mA1_FO_FO":
                                // Frequency output mode is written first and its status ignored;
                                // the channel writes alone decide success.
                                Device.Write("FrequencyOutputMode", 2);
                                return this.writeChannelB_C(1, 1, controlname);

                            case "Channel_mA1_FO_DO": return this.writeChannelB_C(1, 4, controlname);

                            case "Channel_mA1_FO_DI": return this.writeChannelB_C(1, 5, controlname);
                        }
                    }
                    else
                    {
                        // Only buttons before the winner are cleared; any after it keep their
                        // current state.
                        this.SetRadioButon(controlname, false);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Same retry order as the I/O channel screen: on a B refusal, write C then B again.
        /// </summary>
        private bool writeChannelB_C(int ChannelB, int ChannelC, string controlname)
        {
            StatusCode statusChannelC = StatusCode.Good;
            // Trace for FO_DO (1,4): B=1 is written; if refused, C=4 is written and B=1 retried;
            // if C is also refused, B is not retried and the call fails.
            StatusCode statusChannelB = Device.Write("OutputChannelBTypeAssignment", ChannelB);
            if (!StatusCode.IsGood(statusChannelB))
            {
                statusChannelC = Device.Write("OutputChannelCTypeAssignment", ChannelC);
                if (StatusCode.IsGood(statusChannelC))
                {
                    statusChannelB = Device.Write("OutputChannelBTypeAssignment", ChannelB);
                }
            }
            else
            {
                statusChannelC = Device.Write("OutputChannelCTypeAssignment", ChannelC);
            }
            // Success needs both final statuses good; if C was written but the B retry failed,
            // this returns false with C already changed on the device.
            if (!StatusCode.IsGood(statusChannelC) || !StatusCode.IsGood(statusChannelB))
            {
                this.SetRadioButtonErrorStatus(IOStatus.Bad, controlname);
                return false;
            }
            // Pending edits are not cleared here after success.
            this.SetRadioButon(controlname, true);
            return true;
        }

        private void SetRadioButon(string controlname, bool value)
        {
            // Assumes the control exists; a missing radio button throws.
            ProLinkRadioButton obj = this._DeviceWidget.GetControl(controlname) as ProLinkRadioButton;
            obj.SetProLinkRadioButtonChecked(value);
        }

        /// <summary>
        /// Changes only the icon, not the checked state, and skips silently when the control is
        /// missing or not a radio button.
        /// </summary>
        private void SetRadioButtonErrorStatus(IOStatus status, string controlname)
        {
            ProLinkRadioButton obj = this._DeviceWidget.GetControl(controlname) as ProLinkRadioButton;
            if (obj != null)
            {
                obj.SetStatusIcon(status);
            }
        }
    }
}
