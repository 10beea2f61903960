/*
 * Starts the APMGasDensityWizard use case through the widget context's use case controller and
 * returns true without checking the launch.
 */
using System.Windows;
using GALRAVIO.Device;
using NLog;
using ProLink.MessageBox;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
	/// <summary>
	/// This operation launches the APM StdGas Density Wizard.
	/// </summary>
	public class LaunchAPMStdGasDensityWizardOperation : SequenceOperationBase
	{
		public LaunchAPMStdGasDensityWizardOperation(IDeviceWidget deviceDataConfiguration)
			: base(deviceDataConfiguration)
		{
		}

		public override bool Execute()
		{
			_DeviceWidget.Context.UseCaseController.LaunchUseCase("APMGasDensityWizard");
			return true;
		}
	}
}
