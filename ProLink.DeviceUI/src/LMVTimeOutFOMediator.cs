/*
 * Manages the last-measured-value fault timeout. On setup it picks one of two radio buttons from
 * the device's stored timeout. After each read it enables the timeout field only for a non-zero
 * value, and checking either radio enables or disables that field. For device type codes 78 and 72
 * on the widget named CWFaultActionTimeOut, each read also sets the fault-action wizard to back
 * on, next off, finish on.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;
using NLog;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    public class LMVTimeOutFOMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();

        public LMVTimeOutFOMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            int deviceTimeout =Convert.ToInt32( Device.ReadValue<int>("LastMeasuredValueFaultTimeout") );
            // Any non-zero timeout selects WaitForSeconds; example: 0 checks ZeroSeconds and
            // clears WaitForSeconds, while 5 does the reverse.
            int runtimeTimeout = (deviceTimeout == 0) ? 0 : 1;

            if (runtimeTimeout == 0)
            {
                SetRadioButton("ZeroSeconds", true);
                SetRadioButton("WaitForSeconds", false);
            }
            else
            {
                SetRadioButton("ZeroSeconds", false);
                SetRadioButton("WaitForSeconds",true);
            }
        
        }

        private void SetRadioButton(string name,bool value)
        {

            // Missing controls, or ones that are not a ProLinkRadioButton, are skipped silently.
            ProLinkRadioButton rb = _DeviceWidget.GetControl(name) as ProLinkRadioButton;
            if (rb != null) rb.SetDataItemChecked(value);

        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // Any exception in the enable or wizard steps is logged and not rethrown; if the
            // enable step throws, the wizard step is skipped.
            try
            {
                EnableDisableControls(Convert.ToInt32(_DeviceWidget.GetItem("LastMeasuredValueFaultTimeout").Value));

                //Enable Disable Next Button on SET and Check wizard
                if (Device.Identity.DeviceTypeCode == 78 || Device.Identity.DeviceTypeCode == 72)
                {
                    if (_DeviceWidget.Name == "CWFaultActionTimeOut")
                    {
                        IDeviceWidget widget = Device.Context.GetWidget("Task4ConfigureFaultActionWizard");
                        if (widget != null)
                        {
                            WizardWidget control = widget.Widget as WizardWidget;
                            if (control != null)
                            {
                                control.SetButtonState(true, false, true);
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

            
        }

        private void EnableDisableControls(int value)
        {
            bool isEnabled = (value != 0 ) ? true : false;
            _DeviceWidget.EnableOrDisableItems(isEnabled, "LastMeasuredValueFaultTimeout");
        }

        public override void UserValueChanged( object sender, DataItemEventArgs eventArgs )
        {
            base.UserValueChanged( sender, eventArgs );

            // Only a true value acts, so unchecking a radio leaves the field's state to whichever
            // radio becomes checked.
            if (eventArgs.Item.Name == "ZeroSeconds")
            {
                bool value = Convert.ToBoolean(eventArgs.Item.Value);
                if (value) _DeviceWidget.DisableItem("LastMeasuredValueFaultTimeout");
            }

            if (eventArgs.Item.Name == "WaitForSeconds")
            {
                bool value = Convert.ToBoolean(eventArgs.Item.Value);
                if (value)
                {
                    _DeviceWidget.EnableItem("LastMeasuredValueFaultTimeout");
                }
            }
        }
    }

} // end namespace
