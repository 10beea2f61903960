/*
 * Shows the meter verification report in a modal viewer bound to the current widget and its
 * context. Once the user closes it, the verification screen goes back to its idle state: the trim
 * status, progress bar and remaining-time controls are hidden and the start item is enabled again.
 * If a MeterVerificationWizard widget is registered, its buttons are reset as well.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using System.Windows;

namespace Pelvato.Device
{
    public class MeterVerificationGraphOperation:OperationBase
    {
        public MeterVerificationGraphOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {}

        /// <summary>
        /// Shows the verification report modally, then hides the progress controls and re-enables
        /// starting a new verification.
        /// </summary>
        public override bool Execute()
        {
            RFMVReportViewer report = new RFMVReportViewer() { DeviceWidget = _DeviceWidget, Context = _DeviceWidget.Context };
            report.Initialize();
            // ShowDialog blocks, so the clean-up below runs only after the report window is
            // closed.
            report.ShowDialog();

            IProLinkStatusControl controlTrimStatus = _DeviceWidget.GetControl("TrimStatus") as IProLinkStatusControl;
            _DeviceWidget.HideControl(controlTrimStatus);

            IProLinkControl controlProgress = _DeviceWidget.GetControl("MVProgressBar");
            _DeviceWidget.HideControl(controlProgress);

            IProLinkControl controlTimeRemain = _DeviceWidget.GetControl("TimeRemaininig");
            _DeviceWidget.HideControl(controlTimeRemain);

            _DeviceWidget.EnableItem("StartMeterverifcation");
            // The wizard is looked up through the device context; when it is absent or is not a
            // WizardWidget, the button reset is skipped.
            IDeviceWidget wizardWidget = base.Device.Context.GetWidget("MeterVerificationWizard");
            if (wizardWidget != null)
            {
                WizardWidget widget = wizardWidget.Widget as WizardWidget;
                if (widget != null)
                {
                    // Resets the wizard buttons once the report is closed.
                    widget.SetButtonState(true, false, true);
                }
            }
            
            return true;
        }


    }
}
