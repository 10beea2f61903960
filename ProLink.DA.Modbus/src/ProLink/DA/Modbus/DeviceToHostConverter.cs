/*
 * Base for device-to-host decoders. It stores the data source for subclasses and gives a no-op
 * Initialize that the order-aware decoders override.
 */
namespace ProLink.DA.Modbus
{
    public class DeviceToHostConverter
    {
        protected IModbusDataSource m_DataSource;

        public DeviceToHostConverter(IModbusDataSource dataSource)
        {
            m_DataSource = dataSource;
        }

        public virtual void Initialize()
        {
        }
    }
}
