/*
 * Keeps the zero-check progress bar and the TimeRemaininig control hidden in this widget, both
 * when the subscription starts and again after every read. SetButtonState sets the three button
 * flags of the wizard registered as AutoZeroWizard.
 */
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    public class AutoZeroNotSelectedMediator : WidgetMediatorBase
    {
        public AutoZeroNotSelectedMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            IProLinkControl control = _DeviceWidget.GetControl("ZeroCheckProgressBar");
            IProLinkControl control2 = _DeviceWidget.GetControl("TimeRemaininig");
            // The as cast gives null if ZeroCheckProgressBar is not a ProLinkProgressBar, and
            // neither control is null-checked, so the widget definition must contain both
            // controls.
            var proLinkProgressBar = control as ProLinkProgressBar;

            control2.Visible = false;
            proLinkProgressBar.Visible = false;
        }
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            IProLinkControl control = _DeviceWidget.GetControl("TimeRemaininig");
            // Repeated after every read, so these controls stay hidden for as long as the widget
            // is read, not only at subscription.
            _DeviceWidget.HideControl(control);
            
            IProLinkControl control2 = _DeviceWidget.GetControl("ZeroCheckProgressBar");
            _DeviceWidget.HideControl(control2);
            
        }

        public void SetButtonState(bool value)
        {
            WizardWidget mywidget = Device.Context.GetWidget("AutoZeroWizard").Widget as WizardWidget;
            // true passes (true, true, false) to the wizard, and false passes the opposite pattern
            // (false, false, true).
            if (value)
            {
                mywidget.SetButtonState(true, true, false);

            }
            else
            {
                mywidget.SetButtonState(false, false, true);
            }
        }

    }

}
