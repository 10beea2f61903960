/*
 * Base for host-to-device encoders. It keeps the data source for subclasses and a no-op
 * Initialize, and its constructor is protected so only subclasses can build it.
 */
namespace ProLink.DA.Modbus
{
    public class HostToDeviceConverter
    {
        protected IModbusDataSource m_DataSource;

        protected HostToDeviceConverter(IModbusDataSource dataSource)
        {
            m_DataSource = dataSource;
        }

        public virtual void Initialize()
        {
        }

    }
}
