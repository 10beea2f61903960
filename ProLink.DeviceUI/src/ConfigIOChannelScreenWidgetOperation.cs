/*
 * Writes the channel pairing chosen on the screen's radio buttons to the device as the B and C
 * type assignment codes. Execute does nothing and returns true when there are no hot items.
 * Otherwise it walks the eight buttons in a fixed order and unchecks each one whose item is not
 * true. On the first button whose item is true, it writes that button's code pair and returns the
 * result. A failed write marks that button with a Bad status icon.
 */
namespace ProLink.DeviceUI
{
    using global::ProLink.Controls;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.UI;
    using System;

    public class ConfigIOChannelScreenWidgetOperation : PropertyGridWriteHotItemsOperation
    {
        public ConfigIOChannelScreenWidgetOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {


            if (this._DeviceWidget.GetHotItems().Count != 0)
			{
                // When DeathByStupidity returns false, the operation fails before any write or
                // button change.
                if (!this.DeathByStupidity())
				{
                    return false;
                }

                string[] controlnames = { "Channel_mA1_mA2_FO", "Channel_mA1_mA2_DO", "Channel_mA1_mA2_DI", "Channel_mA1_FO_FO", "Channel_mA1_FO_DO", "Channel_mA1_FO_DI", "Channel_mA1_DO_DO", "Channel_mA1_DO_DI" };
                DataItem ChannelB = this._DeviceWidget.GetItem("OutputChannelBTypeAssignment");
                DataItem ChannelC = this._DeviceWidget.GetItem("OutputChannelCTypeAssignment");
                // Buttons before the selected one are unchecked as the loop passes them. Buttons
                // after it are never visited, because the switch returns. If no item is true, all
                // eight buttons end up unchecked and Execute returns true.
                foreach (string controlname in controlnames)
                {
                    DataItem item = this._DeviceWidget.GetItem(controlname);
                    if (item != null && item.Value != null && Convert.ToBoolean(item.Value) == true)
                    {
                        switch (controlname)
                        {
                            // The code pairs match the table in
                            // ConfigIOChannelMediator.AfterReadItems; for example,
                            // Channel_mA1_FO_DO writes B = 1 and C = 4.
                            case "Channel_mA1_mA2_FO": return this.writeChannelB_C(3, 1, controlname);

                            case "Channel_mA1_mA2_DO": return this.writeChannelB_C(3, 4, controlname);

                            case "Channel_mA1_mA2_DI": return this.writeChannelB_C(3, 5, controlname);

                            case "Channel_mA1_FO_FO": return this.writeChannelB_C(1, 1, controlname);

                            case "Channel_mA1_FO_DO": return this.writeChannelB_C(1, 4, controlname);

                            case "Channel_mA1_FO_DI": return this.writeChannelB_C(1, 5, controlname);

                            case "Channel_mA1_DO_DO": return this.writeChannelB_C(4, 4, controlname);

                            case "Channel_mA1_DO_DI": return this.writeChannelB_C(4, 5, controlname);
                        }
                    }
                    else
                    {
                        this.SetRadioButon(controlname, false);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Writes B first. If that write fails, it writes C and, only if C succeeds, writes B
        /// again, so a pair the device accepts only in C-then-B order still gets applied. For
        /// example, if B fails, C succeeds and the second B succeeds, both statuses are good, the
        /// button is checked and the method returns true. If C fails in that branch, B is not
        /// retried.
        /// </summary>
        private bool writeChannelB_C(int ChannelB, int ChannelC, string controlname)
        {
            StatusCode statusChannelC = StatusCode.Good;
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

            // A bad status from either write fails the operation. The button's checked state is
            // not changed here; only its icon shows the error.
            if (!StatusCode.IsGood(statusChannelC) || !StatusCode.IsGood(statusChannelB))
            {
                this.SetRadioButtonErrorStatus(IOStatus.Bad, controlname);
                return false;
            }
            this.SetRadioButon(controlname, true);
            // Clearing the Screen hot items after success means that a following Execute with no
            // other hot items returns true without writing.
            this._DeviceWidget.ClearHotItemsBySource("Screen");
            return true;
        }

        private void SetRadioButon(string controlname, bool value)
        {
            ProLinkRadioButton obj = this._DeviceWidget.GetControl(controlname) as ProLinkRadioButton;
            obj.SetProLinkRadioButtonChecked(value);
        }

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
