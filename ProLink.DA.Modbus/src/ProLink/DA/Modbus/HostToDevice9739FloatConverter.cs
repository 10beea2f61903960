/*
 * Encodes four-byte floats with one fixed byte order. Initialize skips the base's device read, so
 * the shared order index must be 0.
 */
namespace ProLink.DA.Modbus
{
    public class HostToDevice9739FloatConverter : HostToDeviceFloatConverter, IHostToDeviceConverter
    {
        public HostToDevice9739FloatConverter(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        public override void Initialize()
        {
            //only support 9739 format
            m_FloatByteOrders = new uint[] { 0x02030001 };
        }
    }
}
