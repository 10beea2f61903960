/*
 * Starts the analog trim use case through the widget context's use case controller whenever the
 * operation executes.
 */
using ProLink.Core;
using ProLink.DeviceUI;
using System;
namespace Pelvato.Device
{
    public class LaunchAnalogOutputTrim : OperationBase, IOperation, IDisposable
    {
        /// <summary>
        /// The widget goes to the base class, which exposes it as the _DeviceWidget that Execute
        /// uses.
        /// </summary>
        public LaunchAnalogOutputTrim(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Always returns true, whatever the launch does.
        /// </summary>
        public override bool Execute()
        {
            _DeviceWidget.Context.UseCaseController.LaunchUseCase("Task5AnalogTrim");
            return true;
        }
    }
}
