/*
 * Resets pulse output test state. Setup and close write zeros to POFIXED_FREQ, pulse_output_test
 * and pulse_output_value, and which items are written depends on the device type code and the
 * IsSimulation and IsOffline features. After a read on PulseLoopTestWidget_CW it enables
 * Task4PerformloopTest buttons when this widget is the active wizard step.
 */
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using System.Timers;
using ProLink.Controls;

namespace Pelvato.Device
{
    public class PulseOutputFixUnfixtMediator:WidgetMediatorBase
    {
        public PulseOutputFixUnfixtMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // The three widget values are zeroed for every device type before any device write.
            _DeviceWidget.SetValue("FOSetOutputTo", (int)0);
            _DeviceWidget.SetValue("pulse_output_test", (int)0);
            _DeviceWidget.SetValue("pulse_output_test1", (int)0);
            
            // Device type 61 skips the POFIXED_FREQ write, both here and on close.
            if( Device.Identity.DeviceTypeCode!=61)
                Device.Write("POFIXED_FREQ", (int)0);

            // Only simulated or offline devices get pulse_output_value and pulse_output_test
            // zeroed during setup.
            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                Device.Write("pulse_output_value", (int)0);
                Device.Write("pulse_output_test", (int)0);
                return;
            }
            
        }
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            if (_DeviceWidget.Name == "PulseLoopTestWidget_CW")
            {
                SetButtonState(true);
            }
        }
        /// <summary>
        /// A true value passes (true, false, true) to the wizard and a false value passes (false,
        /// false, true). Nothing happens unless this widget is the wizard's active step.
        /// </summary>
        public void SetButtonState(bool value)
        {
            
            var wizardTask4 = Device.Context.GetWidget("Task4PerformloopTest");
            if (wizardTask4 != null)
            {
                var task4 = wizardTask4.Widget as WizardWidget;
                if (task4 != null)
                {
                    if (task4.GetActiveWidegt() == _DeviceWidget.Definition.Name)
                    {
                        if (value)
                            task4.SetButtonState(true, false, true);
                        else
                            task4.SetButtonState(false, false, true);
                    }
                }
            }
        }

        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
           
            if (Device.Identity.DeviceTypeCode != 61)
                Device.Write("POFIXED_FREQ", (int)0);

            // On close, every type except 58 and 63 zeroes pulse_output_test, whatever the
            // connection. During setup, only the simulation or offline path writes it.
            if (Device.Identity.DeviceTypeCode != 58 && Device.Identity.DeviceTypeCode != 63)
                Device.Write("pulse_output_test",(int)0);

            // pulse_output_value is zeroed again only for simulated or offline devices.
            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                Device.Write("pulse_output_value", (int)0);
                
            }
        }
    }
}
