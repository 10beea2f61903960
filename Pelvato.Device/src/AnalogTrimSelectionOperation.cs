/*
 * Launches trim wizards according to three boolean selection items on the widget. Execute checks
 * AnalogOutputTrimWizard, ScaledAnalogTrimWizard and Analog4_20TrimWizard in that order. For each
 * item that is present and whose value converts to true, it launches the mapped use case through
 * the device context, so several true items launch several wizards in that order. It returns true
 * whether or not anything was launched.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using System;
using System.Windows;
namespace Pelvato.Device
{
    public class AnalogTrimSelectionOperation : OperationBase, IOperation, IDisposable
    {
        public AnalogTrimSelectionOperation(IDeviceWidget deviceDataConfiguration)
          : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            string[] wizardItems = new string[]{ "AnalogOutputTrimWizard",
                "ScaledAnalogTrimWizard",
                "Analog4_20TrimWizard"
            };
            foreach (string item in wizardItems)
            {
                DataItem itemDefinition = _DeviceWidget.GetItem(item);
                if (itemDefinition != null && Convert.ToBoolean(itemDefinition.Value))
                {
                    string itemName = item;
                    string selectedName = itemName;
                    if (itemName != null)
                    {
                        // Selection names map to use case names: AnalogOutputTrimWizard to
                        // mATrim1Wizard, Analog4_20TrimWizard to 4_20mAVerificationWizard, and
                        // ScaledAnalogTrimWizard to itself.
                        if (selectedName == "AnalogOutputTrimWizard")
                        {
                            this.LaunchWizard("mATrim1Wizard");
                        }
                        else if (selectedName == "ScaledAnalogTrimWizard")
                        {
                            this.LaunchWizard("ScaledAnalogTrimWizard");
                        }
                        else if (selectedName == "Analog4_20TrimWizard")
                        {
                            this.LaunchWizard("4_20mAVerificationWizard");
                        }
                    }
                }
            }
            return true;
        }

        private void LaunchWizard(string WizardName)
        {
            base.Device.Context.UseCaseController.LaunchUseCase(WizardName);
        }
    }
}
