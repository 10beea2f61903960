/*
 * A sequence operation whose Execute does no work and always reports success by returning true.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class CMLauncherOperation : SequenceOperationBase
    {
        public CMLauncherOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            return true;
        }
    }
}
