/*
 * Keeps eight radio buttons in step with the device and the user, where each button stands for one
 * pairing of the OutputChannelBTypeAssignment and OutputChannelCTypeAssignment codes. After each
 * read, the two codes are turned into a button index, and exactly that button is checked while the
 * other seven are unchecked. Clicking any of eight group layouts checks the matching button. A
 * user change on a radio button marks that button with a warning icon. InitializeSubscription must
 * run before the layout clicks do anything, because the mouse handlers are only attached there.
 */
namespace ProLink.DeviceUI
{
    using ProLink.Controls;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.Configuration;
    using ProLink.Core.UI;
    using System;
    using System.Windows.Input;

    public class ConfigIOChannelMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public ConfigIOChannelMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Picks a button from the B and C codes read from the device, then applies it. The table
        /// runs only when both values are non-null. For example, B = 1 and C = 5 matches the sixth
        /// branch, so ButtonSelected is 6 and Channel_mA1_FO_DI is checked.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // The default of 1 is kept when either value is null or the pair is not in the table.
            // An unlisted pair such as B = 4, C = 1 therefore shows Channel_mA1_mA2_FO.
            int ButtonSelected = 1;
            DataItem item1 = this._DeviceWidget.GetItem("OutputChannelBTypeAssignment");
            DataItem item2 = this._DeviceWidget.GetItem("OutputChannelCTypeAssignment");
            if (item1.Value != null && item2.Value != null)
            {
                // Convert.ToInt16 throws on a value it cannot convert to a 16-bit integer, so a
                // non-numeric reading ends the handler at this point.
                if ((Convert.ToInt16(item1.Value) == 3) && (Convert.ToInt16(item2.Value) == 1))
                {
                    ButtonSelected = 1;
                }
                else if ((Convert.ToInt16(item1.Value) == 3) && (Convert.ToInt16(item2.Value) == 4))
                {
                    ButtonSelected = 2;
                }
                else if ((Convert.ToInt16(item1.Value) == 3) && (Convert.ToInt16(item2.Value) == 5))
                {
                    ButtonSelected = 3;
                }
                else if ((Convert.ToInt16(item1.Value) == 1) && (Convert.ToInt16(item2.Value) == 1))
                {
                    ButtonSelected = 4;
                }
                else if ((Convert.ToInt16(item1.Value) == 1) && (Convert.ToInt16(item2.Value) == 4))
                {
                    ButtonSelected = 5;
                }
                else if ((Convert.ToInt16(item1.Value) == 1) && (Convert.ToInt16(item2.Value) == 5))
                {
                    ButtonSelected = 6;
                }
                else if ((Convert.ToInt16(item1.Value) == 4) && (Convert.ToInt16(item2.Value) == 4))
                {
                    ButtonSelected = 7;
                }
                else if ((Convert.ToInt16(item1.Value) == 4) && (Convert.ToInt16(item2.Value) == 5))
                {
                    ButtonSelected = 8;
                }
            }

            // Each case checks one button and unchecks the other seven by name. After a read, only
            // the chosen button among the eight that exist stays checked.
            switch (ButtonSelected)
            {
                case 1:
                    this.SetRadioButton("Channel_mA1_mA2_FO", true);
                    this.SetOtherRadioButtonfalse(new string[] { "Channel_mA1_mA2_DO", "Channel_mA1_mA2_DI", "Channel_mA1_FO_FO", "Channel_mA1_FO_DO", "Channel_mA1_FO_DI", "Channel_mA1_DO_DO", "Channel_mA1_DO_DI" });
                    break;

                case 2:
                    this.SetRadioButton("Channel_mA1_mA2_DO", true);
                    this.SetOtherRadioButtonfalse(new string[] { "Channel_mA1_mA2_FO", "Channel_mA1_mA2_DI", "Channel_mA1_FO_FO", "Channel_mA1_FO_DO", "Channel_mA1_FO_DI", "Channel_mA1_DO_DO", "Channel_mA1_DO_DI" });
                    break;

                case 3:
                    this.SetRadioButton("Channel_mA1_mA2_DI", true);
                    this.SetOtherRadioButtonfalse(new string[] { "Channel_mA1_mA2_DO", "Channel_mA1_mA2_FO", "Channel_mA1_FO_FO", "Channel_mA1_FO_DO", "Channel_mA1_FO_DI", "Channel_mA1_DO_DO", "Channel_mA1_DO_DI" });
                    break;

                case 4:
                    this.SetRadioButton("Channel_mA1_FO_FO", true);
                    this.SetOtherRadioButtonfalse(new string[] { "Channel_mA1_mA2_DO", "Channel_mA1_mA2_DI", "Channel_mA1_mA2_FO", "Channel_mA1_FO_DO", "Channel_mA1_FO_DI", "Channel_mA1_DO_DO", "Channel_mA1_DO_DI" });
                    break;

                case 5:
                    this.SetRadioButton("Channel_mA1_FO_DO", true);
                    this.SetOtherRadioButtonfalse(new string[] { "Channel_mA1_mA2_DO", "Channel_mA1_mA2_DI", "Channel_mA1_FO_FO", "Channel_mA1_mA2_FO", "Channel_mA1_FO_DI", "Channel_mA1_DO_DO", "Channel_mA1_DO_DI" });
                    break;

                case 6:
                    this.SetRadioButton("Channel_mA1_FO_DI", true);
                    this.SetOtherRadioButtonfalse(new string[] { "Channel_mA1_mA2_DO", "Channel_mA1_mA2_DI", "Channel_mA1_FO_FO", "Channel_mA1_FO_DO", "Channel_mA1_mA2_FO", "Channel_mA1_DO_DO", "Channel_mA1_DO_DI" });
                    break;

                case 7:
                    this.SetRadioButton("Channel_mA1_DO_DO", true);
                    this.SetOtherRadioButtonfalse(new string[] { "Channel_mA1_mA2_DO", "Channel_mA1_mA2_DI", "Channel_mA1_FO_FO", "Channel_mA1_FO_DO", "Channel_mA1_FO_DI", "Channel_mA1_mA2_FO", "Channel_mA1_DO_DI" });
                    break;

                case 8:
                    this.SetRadioButton("Channel_mA1_DO_DI", true);
                    this.SetOtherRadioButtonfalse(new string[] { "Channel_mA1_mA2_DO", "Channel_mA1_mA2_DI", "Channel_mA1_FO_FO", "Channel_mA1_FO_DO", "Channel_mA1_FO_DI", "Channel_mA1_DO_DO", "Channel_mA1_mA2_FO" });
                    break;
            }
            // This drops hot items from the "Screen" source. When no other hot items remain,
            // ConfigIOChannelScreenWidgetOperation.Execute then finds none and writes nothing.
            this._DeviceWidget.ClearHotItemsBySource("Screen");
        }

        /// <summary>
        /// The layout click handlers are attached only after the base subscription setup has run.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            this.InitializeProlinkBorder();
        }

        /// <summary>
        /// Looks up grouplayout1 to grouplayout8 and hooks PreviewMouseLeftButtonDown on each one
        /// that exists and is a ProLinkBorderLayout. A missing name or a control of another type is
        /// skipped without error.
        /// </summary>
        private void InitializeProlinkBorder()
        {
            string[] arrControlNames = new string[] { "grouplayout1", "grouplayout2", "grouplayout3", "grouplayout4", "grouplayout5", "grouplayout6", "grouplayout7", "grouplayout8" };
            foreach (string ProlinkName in arrControlNames)
            {
                IProLinkControl pc = this._DeviceWidget.GetControl(ProlinkName);
                if (pc != null)
                {
                    ProLinkBorderLayout pb = pc as ProLinkBorderLayout;
                    if (pb != null)
                    {
                        pb.PreviewMouseLeftButtonDown += this.ProlinkBorder_PreviewMouseLeftButtonDown;
                    }
                }
            }
        }

        /// <summary>
        /// Maps the clicked layout's definition name to its radio button and checks that button.
        /// Layout N selects the button that AfterReadItems uses for index N; for example,
        /// grouplayout5 checks Channel_mA1_FO_DO. The other buttons are not unchecked here, and a
        /// name outside the list does nothing.
        /// </summary>
        private void ProlinkBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string ProlinkName = ((ConfigurationElement)(sender as ProLinkBorderLayout).Definition).Name;
            switch (ProlinkName)
            {
                case "grouplayout1": this.SetRadioButton("Channel_mA1_mA2_FO", true); break;
                case "grouplayout2": this.SetRadioButton("Channel_mA1_mA2_DO", true); break;
                case "grouplayout3": this.SetRadioButton("Channel_mA1_mA2_DI", true); break;
                case "grouplayout4": this.SetRadioButton("Channel_mA1_FO_FO", true); break;
                case "grouplayout5": this.SetRadioButton("Channel_mA1_FO_DO", true); break;
                case "grouplayout6": this.SetRadioButton("Channel_mA1_FO_DI", true); break;
                case "grouplayout7": this.SetRadioButton("Channel_mA1_DO_DO", true); break;
                case "grouplayout8": this.SetRadioButton("Channel_mA1_DO_DI", true); break;
            }
        }

        /// <summary>
        /// Unchecks each named radio button. Names with no control, or whose control is not a
        /// ProLinkRadioButton, are skipped.
        /// </summary>
        private void SetOtherRadioButtonfalse(string[] controlnames)
        {
            foreach (string controlname in controlnames)
            {
                ProLinkRadioButton obj = this._DeviceWidget.GetControl(controlname) as ProLinkRadioButton;
                if (obj != null)
                {
                    obj.SetProLinkRadioButtonChecked(false);
                }
            }
        }

        /// <summary>
        /// Changes the checked state only when it differs from the current one, so a button already
        /// in the requested state is left untouched. Missing or non-radio controls are ignored.
        /// </summary>
        private void SetRadioButton(string name, bool value)
        {
            ProLinkRadioButton obj = this._DeviceWidget.GetControl(name) as ProLinkRadioButton;
            if ((obj != null) && (obj.IsChecked() != value))
            {
                obj.SetProLinkRadioButtonChecked(value);
            }
        }

        /// <summary>
        /// After the base handling, an edit whose item name matches a radio button control gives
        /// that button a warning status icon and an empty background. Edits on any other control
        /// only pass through the base handler.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            IProLinkControl obj = this._DeviceWidget.GetControl(eventArgs.Item.Name);
            if (obj != null)
            {
                ProLinkRadioButton radioButton = obj as ProLinkRadioButton;
                if (radioButton != null)
                {
                    radioButton.SetStatusIcon(IOStatus.Warning);
                    radioButton.SetBackgroundempty();
                }
            }
        }
    }
}
