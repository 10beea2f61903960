
/*
 * Holds the Modbus data source and a settable name for write handlers derived from it.
 */
namespace ProLink.DA.Modbus
{
    public class WriteHandlerBase
    {
        protected IModbusDataSource m_DataSource;
        public string Name { get; set; }

        public WriteHandlerBase(IModbusDataSource dataSource)
        {
            m_DataSource = dataSource;
        }
    }
}
