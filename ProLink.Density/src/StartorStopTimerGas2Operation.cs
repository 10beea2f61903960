/*
 * Drives the gas 2 calibration timer from OperationDefinition.Value. On "Start" it waits for the
 * device flag 14_CalibrationInProgress, polling until it is true or the HiPerfTimer expires. If
 * the flag never turns true, it publishes Gas2AcceptorAbortState, shows a "not started" message
 * and returns false. "Accept" stops the timer and clears IsExpired, and other values only stop it.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Util;
using ProLink.DeviceUI;
using System;
using System.Text;
using System.Threading;
namespace ProLink.Density
{
    public class StartorStopTimerGas2Operation : OperationBase
    {
        public StartorStopTimerGas2Operation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            var calBool = false;

            var control = _DeviceWidget.GetControl("CalibrationStatus2");
            var targetControl = control as ProLinkStaticTextBlock;
            var hrControl = _DeviceWidget.GetControl("Gas2Timer") as TimerControl;

            // A missing Gas2Timer control, or a blank operation value, skips everything, and
            // Execute returns true.
            if (hrControl != null)
            {
                if (!string.IsNullOrWhiteSpace(OperationDefinition.Value))
                {
                    if (OperationDefinition.Value.ToString() == "Start")
                    {
                        // The wait blocks the calling thread, reading once, then sleeping 2000 ms
                        // between reads.
                        HiPerfTimer timer = new HiPerfTimer();
                        timer.Start(10000);
                        while (!timer.IsExpired)
                        {
                            calBool = Device.ReadValue<Boolean>("14_CalibrationInProgress");
                            // The loop stops as soon as one read is true, so the timer can start
                            // before the HiPerfTimer expires.
                            if (calBool == true)
                            {
                                break;
                            }
                            Thread.Sleep(2000);
                        }
                        if (calBool == true)
                        {
                            hrControl.StartTimer();
                            _DeviceWidget.HideControl(control);
                        }
                        else
                        {
                            // This runs only when every read during the wait returned false;
                            // CalibrationStatus2 must be a ProLinkStaticTextBlock.
                            _DeviceWidget.PublishState(@"Gas2AcceptorAbortState");
                            _DeviceWidget.ShowControl(control);
                            targetControl.SetLabelText(Device.ResourceProvider.GetString("CalibrationNotStarted"));
                            return false;
                        }
                    }
                    else if (OperationDefinition.Value.ToString() == "Accept")
                    {
                        // Accept clears IsExpired after stopping; any other non-Start value stops
                        // the timer and leaves IsExpired as it was.
                        hrControl.StopTimer();
                        hrControl.IsExpired = false;
                    }
                    else
                    {
                        hrControl.StopTimer();
                    }
                }
            }
            return true;
        }
    }
}
