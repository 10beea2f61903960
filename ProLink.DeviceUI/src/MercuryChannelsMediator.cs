/*
 * Keeps the channel B output-type radio buttons in step with the device's
 * OutputChannelBTypeAssignment value and lets a click on a border panel select its radio, with an
 * FO option as the third choice. InitializeSubscription attaches a mouse handler to three border
 * layouts. AfterReadItems sets exactly one of three radios for assignment 3, 4 or 1 and clears the
 * other two, and it never disables borders. UserValueChanged marks an edited radio control as
 * dirty, and SetRadioButton changes a radio only when its state differs.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Controls;
using ProLink.Core.UI;


namespace ProLink.DeviceUI
{
    /// <summary>
    /// Mediator for Mercury Output Channel screen.
    /// </summary>
    internal class MercuryChannelsMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Parameterized constructor defines the contract for the mediators
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataConfiguration"></param>
        /// <param name="widgetDefinition"></param>
        public MercuryChannelsMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #region "Override Methods"

       
        /// <summary>
        /// Initialize Subscription Override method 
        /// </summary>
        public override void InitializeSubscription()
        {
            // Subscription setup in the base runs before the handlers are attached; each call
            // attaches one more handler per border.
            base.InitializeSubscription();
            InitializeProlinkBorder();

        }


        /// <summary>
        /// After Read Items Override method 
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // The base read runs first so that the assignment value used below is current.
            base.AfterReadItems(source, eventArgs);
            IProLinkControl mAOutputBorder = _DeviceWidget.GetControl("ChannelBmAOutputtBorder");
            IProLinkControl DOBorder = _DeviceWidget.GetControl("ChannelBDOBorder");
            IProLinkControl FOBorder = _DeviceWidget.GetControl("ChannelBFOBorder");

            if (mAOutputBorder != null && DOBorder != null)
            {

            }
            //Read ChannelB Type Assignment and set initial state
            var ChannelBAssignment = _DeviceWidget.GetItem("OutputChannelBTypeAssignment");
            // With no item or no value, all three radios are left as they were.
            if (ChannelBAssignment != null && ChannelBAssignment.Value != null)
            {
                // The value is compared as text, so the string cases match whatever numeric type
                // the item holds.
                switch (ChannelBAssignment.Value.ToString())
                {
                    // Assignment 3 selects mA1-mA2 and clears DO and FO.
                    case "3":
                        SetRadioButton("Channel_mA1_mA2", true);
                        SetRadioButton("Channel_mA1_DO", false);
                        SetRadioButton("Channel_mA1_FO", false);                        
                        break;
                    // Assignment 4 selects DO and clears mA1-mA2 and FO.
                    case "4":
                        SetRadioButton("Channel_mA1_DO", true);
                        SetRadioButton("Channel_mA1_mA2", false);
                        SetRadioButton("Channel_mA1_FO", false);
                        break;
                    // Assignment 1 selects FO and clears the other two.
                    case "1":                       
                        SetRadioButton("Channel_mA1_FO", true);
                        SetRadioButton("Channel_mA1_mA2", false);
                        SetRadioButton("Channel_mA1_DO", false);
                        break;
                    // Any other assignment leaves all three radios unchanged.
                    default:
                        break;
                }
            }
            // Clears the hot items from source "Screen" after the radio changes made above.
            _DeviceWidget.ClearHotItemsBySource("Screen");
        }

        /// <summary>
        /// Border names that are missing or not ProLinkBorderLayout are skipped without error.
        /// </summary>
        private void InitializeProlinkBorder()
        {
            string[] controlsToListen = new string[] { "ChannelBmAOutputtBorder", "ChannelBDOBorder", "ChannelBFOBorder" };


            foreach (string controlName in controlsToListen)
            {
                IProLinkControl control = _DeviceWidget.GetControl(controlName);
                if (control != null)
                {
                    ProLinkBorderLayout prolinkControl = control as ProLinkBorderLayout;
                    if (prolinkControl != null)
                    {
                        // In WPF the Preview event tunnels, so a press on the border or on any
                        // child reaches this handler first.
                        prolinkControl.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.ProlinkBorder_PreviewMouseLeftButtonDown);
                    }
                                    
                }
            }
        }
 
        private void ProlinkBorder_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The sender is always a ProLinkBorderLayout because only those get this handler; the
            // click only checks the matching radio.
            string WidgetName = (sender as ProLinkBorderLayout).Definition.Name;
            switch (WidgetName)
            {
                case "ChannelBmAOutputtBorder":
                    SetRadioButton("Channel_mA1_mA2", true);
                    break;
                case "ChannelBDOBorder":
                    SetRadioButton("Channel_mA1_DO", true);
                    break;
                case "ChannelBFOBorder":
                    SetRadioButton("Channel_mA1_FO", true);
                    break;
                default:
                    break;
            }

        }
        
        /// <summary>
        /// User value changed Event Override method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Only an edited item whose name matches a radio button control gets the dirty icon
            // and an emptied background.
            base.UserValueChanged(sender, eventArgs);
            IProLinkControl control = _DeviceWidget.GetControl(eventArgs.Item.Name);
            if (control != null)
            {
                ProLink.Controls.ProLinkRadioButton prolinkControl = control as ProLink.Controls.ProLinkRadioButton;
                if (prolinkControl != null)
                {
                    prolinkControl.SetStatusIcon(IOStatus.Dirty);
                    prolinkControl.SetBackgroundempty();
                }
            }
        }

        /// <summary>
        /// Does nothing when the name does not resolve to a radio button.
        /// </summary>
        private void SetRadioButton(string name, bool value)
        {
            ProLink.Controls.ProLinkRadioButton systemType = _DeviceWidget.GetControl(name) as ProLink.Controls.ProLinkRadioButton;
            if (systemType != null)
            {
                // The setter is called only on a real change, so a radio already in the requested
                // state is not set again.
                if (systemType.IsChecked() != value)
                {
                    systemType.SetProLinkRadioButtonChecked(value);
                }
            }
        }
        #endregion "Override Methods"
    }
}
