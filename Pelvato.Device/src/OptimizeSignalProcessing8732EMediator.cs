using NLog;
using ProLink.Core.Client;
using ProLink.Controls;
using System;
using ProLink.Core;

namespace Pelvato.Device
{
    /// <summary>
    /// Sets the DSP status text after a read. It also unlocks the wizard when DSP is off and the
    /// coil drive frequency code is 0.
    /// </summary>
    public class OptimizeSignalProcessing8732EMediator : ProLink.DeviceUI.WidgetMediatorBase, ProLink.Core.Client.IWidgetMediator, IDisposable
   {
        public OptimizeSignalProcessing8732EMediator(string name, ProLink.Core.Client.IDeviceWidget dataConfiguration, ProLink.Core.WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
            
            
        }
        /// <summary>
        ///  Use below code to disable/enable requirement in Optimize Signal Processing screen
        ///  By default always Next button should be disabled. As soon as Read is done from device 
        /// and if Optimize Signal Processing status is enabled then I have to give  provision to user to go to
        /// next step without writing any new values.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void AfterReadItems(object source, ProLink.Core.Client.ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            var label = _DeviceWidget.GetControl("DigitalSignalaprocessingStatus") as ProLinkStaticTextBlock;
            var dataitem1 = _DeviceWidget.GetItem("signal_processing_status");
            var item = _DeviceWidget.GetItem("coil_drive_frequency");
            
            // dataitem1 and label are used without null checks. A missing item or control throws
            // here.
            if (Convert.ToInt16(dataitem1.Value) == 1)
            { 
                label.SetLabelText(_DeviceWidget.ResourceProvider.GetString("DSPEnabled"));
            }
            else
            {
                label.SetLabelText(_DeviceWidget.ResourceProvider.GetString("DSPDisabled"));
                
                if (item != null && Convert.ToInt16(item.Value) == 0 )
                {
                    SetButtonState(true);
                }          
            }
            
        }

        /// <summary>
        /// The widget is not null-checked, so the named wizard must exist and be a WizardWidget.
        /// </summary>
        public void SetButtonState(bool value)
        {
            var iDevice = Device.Context.GetWidget("OptimizeSignalProcessingWizard");

                var widget = iDevice.Widget as WizardWidget;
                if (value)
                {
                    widget.SetButtonState(true, false, true); 
                }
                else
                {
                    widget.SetButtonState(true, true, false); 
                }
            
        }
   }

}
