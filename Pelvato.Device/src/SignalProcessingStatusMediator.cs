/*
 * Mediator deriving from WidgetMediatorBase whose subscription, user-edit and write-completion
 * overrides only defer to the base class. Two helpers act on controls directly: one sets the
 * checked state of a named radio-button control on this widget, and the other looks up a separate
 * wizard widget through the device context and switches its buttons.
 */
using log4net;

using ProLink.Core.Client;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.Controls;
using ProLink.DataEntityLibrary;

using GALRAVIO.Device;

using ProLink.DeviceUI;

namespace Pelvato.Device
{
    public class SignalProcessingStatusMediator : ProLink.DeviceUI.WidgetMediatorBase, IWidgetMediator
    {
        private bool WidgetOpened = false;
        
        public SignalProcessingStatusMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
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
        }

        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            base.AfterWriteItems(source, eventArgs);
        }

        //only for the rbtn's
        private void SetRadioButton(string name, bool value)
        {  
            IProLinkControl widget = this._DeviceWidget.GetControl(name);
            ProLink.Controls.ProLinkRadioButton ctrl = widget as ProLink.Controls.ProLinkRadioButton;
            // The as-cast gives null when the control is not a ProLinkRadioButton, so such names
            // are skipped without error.
            if (ctrl != null)
                ctrl.SetDataItemChecked(value);
        }

        //enable / disable screen buttons
        public void SetButtonState(bool value)
        {
            IDeviceWidget widget = Device.Context.GetWidget("OptimizeSignalProcessingWizard");
            // When the context returns no widget, or one whose Widget is not a WizardWidget, the
            // call does nothing.
            if (widget != null)
            {
                WizardWidget wiz = widget.Widget as WizardWidget;
                if (wiz != null)
                {
                    // A true value passes (false, true, false) and a false value passes (false,
                    // false, true), so exactly one of the last two flags is set and the first is
                    // always false.
                    if (value) wiz.SetButtonState(false, true, false);
                    else wiz.SetButtonState(false, false, true); 
                }
            }
        }

    }
}
