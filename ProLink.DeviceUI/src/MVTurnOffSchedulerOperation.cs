/*
 * Turns off the meter verification scheduler by setting both timer values in the widget, the hours
 * until the first run and the time between runs, to zero. It then writes the widget's hot items to
 * the device. The write results are not checked, and Execute always returns true.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation class to Turnoff Ecxise Meter Verification Schedular
    /// </summary>
    internal class MVTurnOffSchedulerOperation : OperationBase, IOperation, IDisposable
    {

        public MVTurnOffSchedulerOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        public override bool Execute()
        {

            _DeviceWidget.SetUserValue("FCFVTimer_TimeUntilFirstRunHours", 0);
            _DeviceWidget.SetUserValue("FCFVTimer_TimeBetweenEachRun", 0);
            _DeviceWidget.WriteHotItems();
            return true;
        }

    }
}
