/*
 * Updates the 4_20mAVerificationWizard buttons whenever the user changes a value on this widget,
 * using one button pattern when the No item is true and another otherwise.
 */
using ProLink.Controls;
using ProLink.MessageBox;
using System;
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using System.Timers;

namespace Pelvato.Device
{
    public class mAVerificationMediator:WidgetMediatorBase
    {
        public mAVerificationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // A missing No item and a false value both lead to SetButtonState(true).
            // Convert.ToBoolean turns a null Value into false.
            var dataItemNo = _DeviceWidget.GetItem("No") ;
            if (dataItemNo != null && Convert.ToBoolean(dataItemNo.Value))
            {
                SetButtonState(false);
            }
            else
            {
                SetButtonState(true);
            }
            
        }
        /// <summary>
        /// Acts only when the wizard is registered, is a WizardWidget, and has this widget as its
        /// active step. A true value passes (false, true, false) and a false value passes (false,
        /// false, true).
        /// </summary>
        public void SetButtonState(bool value)
        {
            var presentWizard = Device.Context.GetWidget("4_20mAVerificationWizard");
            if (presentWizard != null)
            {
                var widtget = presentWizard.Widget as WizardWidget;
                if (widtget != null)
                {
                    if (widtget.GetActiveWidegt() == _DeviceWidget.Definition.Name )
                    {
                        if (value)
                            widtget.SetButtonState(false, true, false);
                        else
                            widtget.SetButtonState(false,false,true);

                    }

                }

            }
        }
            
        
    }
}
