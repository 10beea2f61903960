/*
 * Writes 1 to the SavePPIContrastSetting device item when executed and always returns true,
 * whatever status the write returns.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    public class SavePPIContrastSetting : OperationBase, IOperation, IDisposable
    {
        public SavePPIContrastSetting(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            Device.Write("SavePPIContrastSetting", 1);
            return true;
        }
    }
}
