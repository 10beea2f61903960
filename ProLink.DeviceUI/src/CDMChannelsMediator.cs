/*
 * Keeps the channel B output-type radio buttons in step with the device's
 * OutputChannelBTypeAssignment value, and lets a click on a surrounding border panel select its
 * radio. InitializeSubscription attaches a mouse handler to three border layouts, and
 * AfterReadItems maps the assignment value read from the device onto radio states, disabling
 * borders in some cases. UserValueChanged marks an edited radio control as dirty. The shared
 * SetRadioButton helper changes a radio only when its checked state differs from the one
 * requested.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Controls;
using ProLink.Core.UI;


namespace ProLink.DeviceUI
{
    /// <summary>
    /// Mediator for CDM Output Channel screen.
    /// </summary>
    internal class CDMChannelsMediator : WidgetMediatorBase
    {        
        /// <summary>
        /// Parameterized constructor defines the contract for the mediators
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataConfiguration"></param>
        /// <param name="widgetDefinition"></param>
        public CDMChannelsMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #region "Override Methods"

       
        /// <summary>
        /// Initialize Subscription Override method 
        /// </summary>
        public override void InitializeSubscription()
        {
            // Subscription setup in the base runs before the border handlers are attached; each
            // call attaches one more handler per border.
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

            // Both stay null when the control is missing or is not a ProLinkBorderLayout.
            ProLinkBorderLayout mAOutputBorderControl = null;
            ProLinkBorderLayout DOBorderControl = null;

            IProLinkControl mAOutputBorder = _DeviceWidget.GetControl("ChannelBmAOutputtBorder");
            IProLinkControl DOBorder = _DeviceWidget.GetControl("ChannelBDOBorder");
            
            if (mAOutputBorder != null)
            {
                mAOutputBorderControl = mAOutputBorder as ProLinkBorderLayout;
            }
            if (DOBorder != null)
            {
                DOBorderControl = DOBorder as ProLinkBorderLayout;
            }
             //Read ChannelB Type Assignment and set initial state
            var ChannelBAssignment = _DeviceWidget.GetItem("OutputChannelBTypeAssignment");
            // With no item or no value yet, the radios and borders are left untouched.
            if (ChannelBAssignment != null && ChannelBAssignment.Value != null)
            {
                // The value is compared as text, so the string cases match whatever numeric type
                // the item holds.
                switch (ChannelBAssignment.Value.ToString())
                {
                    // Assignment 3 selects mA1-mA2 and clears DO; the Stp radio is not touched.
                    case "3":
                        SetRadioButton("Channel_mA1_mA2", true);
                        SetRadioButton("Channel_mA1_DO", false);
                        if (Device.IsFeatureEnabled("IsOrionViscomaster") || Device.IsFeatureEnabled("IsOrionViscomasterDynamic") || Device.IsFeatureEnabled("IsOrionViscDradatia"))
                        {
                            mAOutputBorderControl.Enabled = false;   // disable mA1-mA2 selection for orion viscomaster
                        }
                        break;
                    // Assignment 4 selects DO and clears mA1-mA2.
                    case "4":
                        SetRadioButton("Channel_mA1_DO", true);
                        SetRadioButton("Channel_mA1_mA2", false);
                        break;
                    // Assignment 8 checks only the Stp radio and turns off both other borders, so
                    // neither mA1-mA2 nor DO can be clicked.
                    case "8":
                        SetRadioButton("Channel_mA1_Stp", true);
                        mAOutputBorderControl.Enabled = false;   // disable mA1-mA2 selection if none type assignment is stp
                        DOBorderControl.Enabled = false;
                        break;
                    // Any other assignment leaves the radios and the enabled state of the borders
                    // as they were.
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
            string[] controlsToListen = new string[] { "ChannelBmAOutputtBorder", "ChannelBDOBorder", "ChannelBStpBorder" };

            foreach (string controlName in controlsToListen)
            {
                IProLinkControl control = _DeviceWidget.GetControl(controlName);
                if (control != null)
                {
                    ProLinkBorderLayout prolinkControl = control as ProLinkBorderLayout;
                    if (prolinkControl != null)
                    {
                        // In WPF the Preview event tunnels, so a press anywhere inside the border,
                        // including on child content, reaches this handler first.
                        prolinkControl.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.ProlinkBorder_PreviewMouseLeftButtonDown);
                    }
                                    
                }
            }
        }
 
        /// <summary>
        /// The sender is always a ProLinkBorderLayout because only those controls get this handler;
        /// the click only sets the matching radio to true.
        /// </summary>
        private void ProlinkBorder_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            string WidgetName = (sender as ProLinkBorderLayout).Definition.Name;
            switch (WidgetName)
            {
                case "ChannelBmAOutputtBorder":
                    SetRadioButton("Channel_mA1_mA2", true);
                    break;
                case "ChannelBDOBorder":
                    SetRadioButton("Channel_mA1_DO", true);
                    break;
                case "ChannelBStpBorder":
                    SetRadioButton("Channel_mA1_Stp", true);
                    break;
                // A border with any other name changes nothing.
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
