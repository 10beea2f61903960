/*
 * Keeps the digital communication wizard's HART choice consistent between the ReportprocessData
 * and FixedAt4mA radio buttons. The buttons are set from device data when the widget subscribes
 * (device type codes 72 and 78) and after every read. They also follow the user's HART slave
 * address nickname, where 0 selects ReportprocessData, and selecting ReportprocessData in turn
 * sets the nickname to 0 and marks it hot. For device type code 79, the wizard's button state is
 * set once, on the first read that finds the wizard.
 */
using System;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;


namespace ProLink.DeviceUI
{
    public class DigCommWizardMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Set on the first AfterReadItems that finds the wizard for type code 79, so later reads
        /// on this instance do not set the button state again.
        /// </summary>
        private bool IsButtonSet;

        public DigCommWizardMediator(string name, IDeviceWidget dataConfiguration,WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)

        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            //Set the value on DigCommWizard1/ReportWizard widget
            if (((Device)Device).Identity.DeviceTypeCode == 72 || ((Device)Device).Identity.DeviceTypeCode == 78)
            {
                SetComoboValue();
            }
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {

            base.AfterReadItems(source, eventArgs);
            //Set the value on DigCommWizard1/ReportWizard widget
            SetComoboValue();

            _DeviceWidget.ClearHotItemsBySource("Screen");
            if (((Device)Device).Identity.DeviceTypeCode == 79)
            {
                var digCommWiz = Device.Context.GetWidget("Task3ConfigureDigitalCommunicationWizard")?.Widget as WizardWidget;
                if (digCommWiz != null)
                {
                    if (!IsButtonSet)
                    {
                        IsButtonSet = true;
                        // Here the button state depends only on licences: channel C licensed
                        // without channel A selects (false, true, false), and every other
                        // combination selects (false, false, true).
                        if (Device.IsFeatureEnabled("IsChannelCLicensed") && !Device.IsFeatureEnabled("IsChannelALicensed"))
                        {
                            digCommWiz.SetButtonState(false, true, false);
                        }
                        else
                        {
                            digCommWiz.SetButtonState(false, false, true);
                        }
                    }
                }
            }
        }

        private void SetComoboValue()
        {
            // ReportprocessData is chosen when the device reports Bell202HARTLoopCurrentMode as
            // true or is type code 72 or 78; otherwise FixedAt4mA is chosen. All hot items are
            // cleared only after both buttons are set.
            if (Device.ReadValue<bool>("Bell202HARTLoopCurrentMode") || ((Device)Device).Identity.DeviceTypeCode == 72 || ((Device)Device).Identity.DeviceTypeCode == 78)
            {

                SetRadioButton("ReportprocessData", true);
                SetRadioButton("FixedAt4mA", false);
            }
            else
            {
                SetRadioButton("FixedAt4mA", true);
                SetRadioButton("ReportprocessData", false);
            }
            _DeviceWidget.ClearAllHotItems();
        }

        private void SetRadioButton(string name, bool value)
        {
            // The named control must exist and be a ProLinkRadioButton; otherwise the as-cast
            // yields null and the call throws NullReferenceException.
            var control = (_DeviceWidget.GetControl(name) as ProLinkRadioButton);
            control.SetDataItemChecked(value);
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "HARTSlaveAddressNickname")
            {
                // Example: nickname 0 checks ReportprocessData and unchecks FixedAt4mA, while
                // nickname 5 does the reverse.
                if (Convert.ToInt32(eventArgs.Item.Value) == 0)
                {
                    (_DeviceWidget.GetControl("ReportprocessData") as ProLinkRadioButton).SetProLinkRadioButtonChecked(true);
                    (_DeviceWidget.GetControl("FixedAt4mA") as ProLinkRadioButton).SetProLinkRadioButtonChecked(false);
                }
                else
                {
                    (_DeviceWidget.GetControl("ReportprocessData") as ProLinkRadioButton).SetProLinkRadioButtonChecked(false);
                    (_DeviceWidget.GetControl("FixedAt4mA") as ProLinkRadioButton).SetProLinkRadioButtonChecked(true);
                }
            }
            if (eventArgs.Item.Name == "ReportprocessData" && Convert.ToBoolean(eventArgs.Item.Value))
            {

                var item = _DeviceWidget.GetItem("HARTSlaveAddressNickname");
                // The nickname is forced to 0 only when it has a non-null value other than "0" and
                // is not already hot, so a nickname already pending as hot is not overwritten;
                // after the change it is marked hot itself.
                if (item != null && item.Value != null && item.Value.ToString() != "0" && !item.IsHot)
                {

                    _DeviceWidget.SetValue("HARTSlaveAddressNickname", 0);
                    _DeviceWidget.SetHotItem("HARTSlaveAddressNickname");
                }
            }
        }
    }
}
