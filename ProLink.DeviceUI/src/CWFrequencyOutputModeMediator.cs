/*
 * After each read, when none of seven channel features is enabled, tells the I/O configuration
 * wizard to change its button states and runs a status operation. AfterReadItems lets the base
 * class finish the read before testing the features, and Applybuttonstate does the wizard work.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Controls;
using ProLink.Core.UI;
namespace ProLink.DeviceUI
{
    public class CWFrequencyOutputModeMediator : WidgetMediatorBase
    {
        public CWFrequencyOutputModeMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // All seven checks must be false for the wizard update; a single enabled feature skips
            // it.
            if (!Device.IsFeatureEnabled("IsChannelBDiscreteOutput") && !Device.IsFeatureEnabled("IsChannelDTertiaryDiscreteOutput")
                && !Device.IsFeatureEnabled("IsChannelDSecondaryDiscreteInput") && !Device.IsFeatureEnabled("IsChannelDFrequencyInput")
                && !Device.IsFeatureEnabled("IsChannelDPrimaryInput") && !Device.IsFeatureEnabled("IsChannelASecondaryDiscreteOutput")
                && !Device.IsFeatureEnabled("IsChannelBDiscreteIntput"))
            {
                Applybuttonstate(); 
            }
          
        }
        
         public void Applybuttonstate()
        {
            IDeviceWidget __wizardwidget = Device.Context.GetWidget("Task2ConfigureIOWizard");
            if (__wizardwidget != null)
            {
                var __wizardwidgetcontrol = __wizardwidget.Widget as WizardWidget;
                if (__wizardwidgetcontrol != null)
                {
                    __wizardwidgetcontrol.SetButtonState(true, false, true);
                }
            }
         
            // This runs on this widget even when the wizard is not found, so every call ends with
            // the status operation.
            _DeviceWidget.ExecuteOperation("Task2StatusOperation");

        }
       
    }
}
