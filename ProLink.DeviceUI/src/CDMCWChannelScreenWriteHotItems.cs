/*
 * Writes the channel B type for whichever of three radio buttons is checked. Execute acts only
 * when there are pending edits and DeathByStupidity passes. It scans the buttons' data items in a
 * fixed order and maps the first checked one to a code. It passes that code to writeChannelB,
 * which writes the device. On success writeChannelB checks the button and clears screen-sourced
 * pending edits; on failure it sets a bad status icon. The two radio helpers find controls by name
 * and act only on a ProLinkRadioButton.
 */
namespace ProLink.DeviceUI
{
    using global::ProLink.Controls;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.UI;
    using System;

    /// <summary>
    /// Writes only the channel B type from the three-button screen.
    /// </summary>
    public class CDMCWChannelScreenWriteHotItems : PropertyGridWriteHotItemsOperation
    {
        public CDMCWChannelScreenWriteHotItems(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {


            // With no pending edits nothing is written, and the method returns true.
            if (this._DeviceWidget.GetHotItems().Count != 0)
			{
                // A false result from DeathByStupidity ends the operation with false before any
                // button is read or changed.
                if (!this.DeathByStupidity())
				{
                    return false;
                }

                string[] controlnames = { "Channel_mA1_mA2", "Channel_mA1_DO", "Channel_mA1_FO" };
                DataItem ChannelB = this._DeviceWidget.GetItem("OutputChannelBTypeAssignment");

                // The first checked button wins; earlier unchecked ones are cleared, later ones
                // are untouched.
                foreach (string controlname in controlnames)
                {
                    DataItem item = this._DeviceWidget.GetItem(controlname);
                    // A button counts as checked only if its data item exists, has a value, and
                    // converts to true; a missing item or null value is treated as unchecked and
                    // cleared below.
                    if (item != null && item.Value != null && Convert.ToBoolean(item.Value) == true)
                    {
                        switch (controlname)
                        {
                            // Values: mA2=3, DO=4, FO=1, matching channel B codes on the
                            // eight-button screen.
                            case "Channel_mA1_mA2": return this.writeChannelB(3, controlname);

                            case "Channel_mA1_DO": return this.writeChannelB(4, controlname);

                            case "Channel_mA1_FO": return this.writeChannelB(1, controlname);
                        }
                    }
                    else
                    {
                        this.SetRadioButon(controlname, false);
                    }
                }
            }

            // Also reached when none of the three buttons is checked: all are cleared, nothing is
            // written, and success is still reported.
            return true;
        }

        private bool writeChannelB(int ChannelB, string controlname)
        {

            // A single write; on failure the button is flagged bad and the pending edits stay for
            // retry.
            if (StatusCode.IsGood(Device.Write("OutputChannelBTypeAssignment", ChannelB)))
            {
                this.SetRadioButon(controlname, true);
                // Runs only after a good write, so a failed write keeps the edits queued for the
                // next Execute.
                this._DeviceWidget.ClearHotItemsBySource("Screen");
                return true;
            }
            else
            {
                this.SetRadioButtonErrorStatus(IOStatus.Bad, controlname);
                return false;
            }
        }

        /// <summary>
        /// Quietly skips names that are not radio buttons.
        /// </summary>
        private void SetRadioButon(string controlname, bool value)
        {
            IProLinkControl item = this._DeviceWidget.GetControl(controlname);
            if (item != null)
            {
                ProLinkRadioButton obj = item as ProLinkRadioButton;
                if (obj != null)
                {
                    obj.SetProLinkRadioButtonChecked(value);
                }
            }
        }

        /// <summary>
        /// Changes only the status icon, not the checked state, with the same null and type checks
        /// as SetRadioButon.
        /// </summary>
        private void SetRadioButtonErrorStatus(IOStatus status, string controlname)
        {
            IProLinkControl item = this._DeviceWidget.GetControl(controlname);
            if (item != null)
            {
                ProLinkRadioButton obj = item as ProLinkRadioButton;
                if (obj != null)
                {
                    obj.SetStatusIcon(status);
                }
            }
        }
    }
}
