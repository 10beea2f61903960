/*
 * Drives the meter verification status page and the wizard registered as MeterVerificationWizard.
 * On subscription it hides the trim status, progress, time and result controls and sets the wizard
 * buttons. On Back it enables or disables the PreviewPreviousReport control of
 * MVInfoPropertyGridWidget, depending on whether stored verification data exists. After each read
 * on the widget named MeterVerificationStatusWidget, the wizard's finish button follows the
 * Enabled state of the EnableFinishButtonState control. Both button helpers do nothing when no
 * MeterVerificationWizard widget is registered.
 */
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using System;

namespace Pelvato.Device
{
    public class MeterverificationStatusMediator : WidgetMediatorBase
    {
        private static readonly new Logger log = LogManager.GetCurrentClassLogger();
        public MeterverificationStatusMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            IProLinkStatusControl trimStatus = _DeviceWidget.GetControl("TrimStatus") as IProLinkStatusControl;
            _DeviceWidget.HideControl(trimStatus);
            IProLinkControl trimProgressStatus = _DeviceWidget.GetControl("MVProgressBar");
            _DeviceWidget.HideControl(trimProgressStatus);
            IProLinkControl TimeRemaining = _DeviceWidget.GetControl("TimeRemaininig");
            _DeviceWidget.HideControl(TimeRemaining);

            ////disable next button
            SetButtonState(true);
            // The result control is hidden here as well, so a new visit to the page starts with no
            // verification result shown.
            IProLinkControl control = _DeviceWidget.GetControl("meter_verif_result");
            _DeviceWidget.HideControl(control);
        }

        public override void OnBack()
        {
            base.OnBack();
            // The control belongs to MVInfoPropertyGridWidget, but it is enabled or disabled
            // through this widget's _DeviceWidget. The existence test is the same one
            // MVInfoMediator uses.
            IProLinkControl previewReportButtonControl = Device.Context.GetWidget("MVInfoPropertyGridWidget").GetControl("PreviewPreviousReport"); 
            if (previewReportButtonControl != null)
            {
                RFMeterVerificationContext mvDatacontext = new RFMeterVerificationContext();
                if (mvDatacontext.ISMVDataExist(Device.CPHartDeviceID.ToString(), Device.SensorSerialNumber.ToString()))
                {
                    _DeviceWidget.EnableControl(previewReportButtonControl);
                }
                else
                {
                    _DeviceWidget.DisableControl(previewReportButtonControl);
                }
            }
        }

        public void SetButtonState(bool value)
        {
         
            IDeviceWidget mvWidget = Device.Context.GetWidget("MeterVerificationWizard");
            if(mvWidget != null)
            {
                WizardWidget wizardWidget = mvWidget.Widget as WizardWidget;

                // true passes (true, false, false) and also enables the close button. false passes
                // (true, true, false) and leaves the close button unchanged.
                if (value)
                {
                    wizardWidget.SetButtonState(true, false, false);
                    wizardWidget.SetCloseButtonState(true);
                }
                else
                {
                    wizardWidget.SetButtonState(true, true, false);
                }
            }           
          
        }
        public void EnableDisableFinishButton(bool value)
        {
            IDeviceWidget mvWidget = Device.Context.GetWidget("MeterVerificationWizard"); 
            if (mvWidget != null)
            {
                WizardWidget wizardWidget = mvWidget.Widget as WizardWidget;

                // The flag is inverted: true disables the finish button and false enables it.
                if (value)
                {
                    // Previous “NEXT” button was disabled still success count was 15
                    // On click of next button we are getting set in eventing, successAchieved50=true. But we are not getting update it to DB.
                    // By enabling the  button we getting the success50_achieved back to false at DB.
                    // Earlier it was updating only previous to DB. Modified it
                    wizardWidget.SetFinishButtonState(false);
                }
                else
                {
                    wizardWidget.SetFinishButtonState(true);
                }
            }
            
        }
        
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            try
            {
                // Only the widget named MeterVerificationStatusWidget performs the finish-button
                // sync; under any other name the read handler does nothing more.
                if (this._DeviceWidget.Name == "MeterVerificationStatusWidget")
                {
                    IProLinkControl button = this._DeviceWidget.GetControl("EnableFinishButtonState");

                    // A disabled EnableFinishButtonState control leads to
                    // EnableDisableFinishButton(true), which disables finish. An enabled one leads
                    // to false, which enables finish. The two inversions cancel, so finish matches
                    // the control's Enabled state.
                    if (!(button.Enabled))
                    {
                        EnableDisableFinishButton(true);
                    }
                    else
                    {
                        EnableDisableFinishButton(false);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception in the sync is logged and not rethrown, so it does not propagate
                // out of the read handler.
                log.Error("Exception captured at StartUniversalTrim   operation", e);
            }
        }
    }
}
