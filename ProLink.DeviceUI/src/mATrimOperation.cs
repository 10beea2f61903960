/*
 * Matches a trim selection string against MilliampTrim1 and MilliampTrim2 to launch the first or
 * second mA output trim wizard use case with the device ID; Execute returns true in every case.
 */
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    internal class mATrimOperation : SequenceOperationBase
    {
        public mATrimOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            var trimSelection = string.Empty;
            if (trimSelection == "MilliampTrim1")
            {
                LaunchUseCase("MAOutput1TrimWizardUseCase", Device.DeviceID);
            }
            else if (trimSelection == "MilliampTrim2")
            {
                LaunchUseCase("MAOutput2TrimWizardUseCase", Device.DeviceID);
            }
            return true;
        }
    }
}
