/*
 * Holds the Modbus data source that derived read handlers query, set once at construction.
 */
namespace ProLink.DA.Modbus
{
    public class ReadHandlerBase
    {
        protected IModbusDataSource m_DataSource;
        public string Name { get; set; }

        public ReadHandlerBase(IModbusDataSource dataSource)
        {
            m_DataSource = dataSource;
        }
    }
}
