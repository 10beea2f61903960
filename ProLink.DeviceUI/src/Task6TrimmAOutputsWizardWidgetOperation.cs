/*
 * Starts the trim wizard for the selected mA output. Output 1 takes priority, then output 3, and
 * output 2 is launched when neither is selected.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    internal class Task6TrimmAOutputsWizardWidgetOperation : OperationBase
    {

        public Task6TrimmAOutputsWizardWidgetOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            DataItem dataItem = _DeviceWidget.GetItem("mAOutput1ChannelA");
            DataItem dataItem3 = _DeviceWidget.GetItem("mAOutput3ChannelC");
            // Convert.ToBoolean returns false for a null value, so an unset selection falls
            // through to the next check. LFInlineMeter3050 devices get their own output 1 trim
            // wizard.
            if ((dataItem != null) && (Convert.ToBoolean(dataItem.Value)))
            {
                if (Device.Identity.DeviceTypeCode == (byte)DeviceTypeRange.DeviceTypeCodes.LFInlineMeter3050)
                {
                    _DeviceWidget.Context.UseCaseController.LaunchUseCase("2200SmATrim1Wizard");
                }
                else
                {
                    _DeviceWidget.Context.UseCaseController.LaunchUseCase("mATrim1Wizard");
                }
            }
            else if((dataItem3 != null) && (Convert.ToBoolean(dataItem3.Value)))
            {
                _DeviceWidget.Context.UseCaseController.LaunchUseCase("mATrim3Wizard");
            }
            else
            {
                // Only this branch uses the launch result: when the output 2 wizard starts, the
                // trim page's buttons become SetButtonState(false, false, true). Execute returns
                // true in every case.
                if (_DeviceWidget.Context.UseCaseController.LaunchUseCase("mATrim2Wizard"))
                {
                    IDeviceWidget currentWidget = Device.Context.GetWidget("Task6TrimmAOutputsWizard");
                    if (currentWidget != null)
                    {
                        if (currentWidget.Widget is WizardWidget)
                        {
                            (currentWidget.Widget as WizardWidget).SetButtonState(false, false, true);
                        }
                    }
                }
            }
            return true;
        }
    }
}
