using System.Xml.Serialization;
using System.Xml.Schema;

using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class ExternalRTDWriteHotItems : OperationBase, IOperation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalRTDWriteHotItems"/> class.
        /// </summary>
        /// <param name="deviceDataConfiguration">The device data configuration.</param>
        public ExternalRTDWriteHotItems(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
            //Place holder.
        }

        /// <summary>
        /// Always reports success without touching the device.
        /// </summary>
        public override bool Execute()
        {
            return true;
        }
    }
}
