/*
 * Opens the density test calculation screen: Execute asks the widget context's use-case controller
 * to launch the use case named DensityTestCalculationWidget and then reports success.
 */
using System;
using ProLink.Core;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    public class DensityTestCalculationOperation : OperationBase, IOperation
    {
        /// <summary>
        /// Initializes a new instance of 
        /// DensityTestCalculationOperation class.
        /// </summary>
        /// <param name="deviceDataConfiguration">Object of IDeviceWidget.</param>
        public DensityTestCalculationOperation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            // Nothing from the launch is checked, so Execute returns true every time.
            _DeviceWidget.Context.UseCaseController.LaunchUseCase("DensityTestCalculationWidget");
            return true;
        }

    }
}
