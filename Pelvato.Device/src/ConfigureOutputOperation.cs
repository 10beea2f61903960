using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using System;
using System.Windows;

namespace Pelvato.Device
{
	/// <summary>
	/// Responsible for handling change spec output operation.
	/// </summary>
	public class ConfigureOutputOperation : OperationBase, IOperation
	{
		public ConfigureOutputOperation(IDeviceWidget deviceDataConfiguration)
			: base(deviceDataConfiguration)

		{
						
		}

		#region IOperation Members

		
		/// <summary>
		/// Opens the setup wizard for whichever output is currently selected. Always returns true,
		/// because launch failures are not reported back.
		/// </summary>
		public override bool Execute()
		{
			// A missing "AnalogOutput_CW" item throws a NullReferenceException here. A null Value
			// converts to false and so opens the pulse wizard.
			var output2 = Convert.ToBoolean(this._DeviceWidget.GetItem("AnalogOutput_CW").Value);

			if(output2) //output2 value ==1 means true, it is ouput 2. output1 == 0, false
			{

				LaunchWizard("AnalogOutputWizard_CW");
			}
			else 
			{
				LaunchWizard("PulseOutputWizard_CW");
			}

			return true;

		}

		private void LaunchWizard(String WizardName)
		{
			Device.Context.UseCaseController.LaunchUseCase(WizardName);
		}

		#endregion
	}
}
