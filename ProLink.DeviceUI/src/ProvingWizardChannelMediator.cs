/*
 * Shows in four radio buttons which of four channel pairings the device is set to. It also toggles
 * an FODualMode status control that is shown only for the B = 1, C = 1 pairing. After each read,
 * the B and C type assignment codes pick one button, which is checked while the other three are
 * unchecked, and then all hot items are cleared. A user change on a radio button sets a warning
 * icon and decides the message from that button alone.
 */
namespace ProLink.DeviceUI
{
    using ProLink.Controls;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.UI;
    using System;

    public class ProvingWizardChannelMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public ProvingWizardChannelMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Only pairs with B = 1 are told apart. Any other non-null pair, including B = 3 with C =
        /// 1, falls to index 1 and Channel_mA1_mA2_FO. For example, B = 1 and C = 1 gives index 2,
        /// which checks Channel_mA1_FO_FO and shows the message.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            int ButtonSelected = 1;
            DataItem item1 = this._DeviceWidget.GetItem("OutputChannelBTypeAssignment");
            DataItem item2 = this._DeviceWidget.GetItem("OutputChannelCTypeAssignment");
            // When either value is null, no branch runs. The message keeps its earlier visibility,
            // while index 1 is still applied below.
            if (item1.Value != null && item2.Value != null)
            {
                if ((Convert.ToInt16(item1.Value) == 1) && (Convert.ToInt16(item2.Value) == 1))
                {
                    ButtonSelected = 2;
                    this.SetFlashMessage(true);
                }
                else if ((Convert.ToInt16(item1.Value) == 1) && (Convert.ToInt16(item2.Value) == 4))
                {
                    ButtonSelected = 3;
                    this.SetFlashMessage(false);
                }
                else if ((Convert.ToInt16(item1.Value) == 1) && (Convert.ToInt16(item2.Value) == 5))
                {
                    ButtonSelected = 4;
                    this.SetFlashMessage(false);
                }
                else
                {
                    ButtonSelected = 1;
                    this.SetFlashMessage(false);
                }
            }

            switch (ButtonSelected)
            {
                case 1:
                    this.SetRadioButton("Channel_mA1_mA2_FO");
                    this.SetOtherRadioButtonfalse(new string[] { "Channel_mA1_FO_FO", "Channel_mA1_FO_DO", "Channel_mA1_FO_DI" });
                    break;

                case 2:
                    this.SetRadioButton("Channel_mA1_FO_FO");
                    this.SetOtherRadioButtonfalse(new string[] { "Channel_mA1_mA2_FO", "Channel_mA1_FO_DO", "Channel_mA1_FO_DI" });
                    break;

                case 3:
                    this.SetRadioButton("Channel_mA1_FO_DO");
                    this.SetOtherRadioButtonfalse(new string[] { "Channel_mA1_FO_FO", "Channel_mA1_mA2_FO", "Channel_mA1_FO_DI" });
                    break;

                case 4:
                    this.SetRadioButton("Channel_mA1_FO_DI");
                    this.SetOtherRadioButtonfalse(new string[] { "Channel_mA1_FO_FO", "Channel_mA1_FO_DO", "Channel_mA1_mA2_FO" });
                    break;
            }
            // Unlike the Screen-only clear in ConfigIOChannelMediator, every hot item is dropped
            // here, whatever its source.
            this._DeviceWidget.ClearAllHotItems();
        }

        /// <summary>
        /// Sets the status key before showing the control; hiding the control leaves its status as
        /// it was. The FODualMode control is used without a null check, so it has to exist on the
        /// widget.
        /// </summary>
        private void SetFlashMessage(bool value)
        {
            IProLinkStatusControl control = this._DeviceWidget.GetControl("FODualMode") as IProLinkStatusControl;
            if (value)
            {
                control.SetStatus("FODualModeEnabled");
                control.Visible = true;
            }
            else
            {
                control.Visible = false;
            }
        }

        /// <summary>
        /// Unchecks each named button through SetDataItemChecked, skipping names whose control is
        /// missing or is not a radio button.
        /// </summary>
        private void SetOtherRadioButtonfalse(string[] controlnames)
        {
            foreach (string controlname in controlnames)
            {
                ProLinkRadioButton obj = this._DeviceWidget.GetControl(controlname) as ProLinkRadioButton;
                if (obj != null)
                {
                    obj.SetDataItemChecked(false);
                }
            }
        }

        /// <summary>
        /// Checks the named button whenever it exists, without comparing against its current state.
        /// </summary>
        private void SetRadioButton(string name)
        {
            ProLinkRadioButton obj = this._DeviceWidget.GetControl(name) as ProLinkRadioButton;
            if (obj != null)
            {
                obj.SetDataItemChecked(true);
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            IProLinkControl obj = this._DeviceWidget.GetControl(eventArgs.Item.Name);
            if (obj != null)
            {
                ProLinkRadioButton obj1 = obj as ProLinkRadioButton;
                if (obj1 != null)
                {
                    obj1.SetStatusIcon(IOStatus.Warning);
                    obj1.SetBackgroundempty();
                    // The message follows only the button just changed. It shows when
                    // Channel_mA1_FO_FO is now checked, and it hides on a change to any other
                    // radio button, even if Channel_mA1_FO_FO stays checked.
                    if ((eventArgs.Item.Name == "Channel_mA1_FO_FO") && obj1.IsChecked())
                    {
                        this.SetFlashMessage(true);
                    }
                    else
                    {
                        this.SetFlashMessage(false);
                    }
                }
            }
        }
    }
}
