using ProLink.Core;


namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Defines a generic Modbus data source
    /// </summary>
    public class GalravioGenericDataSource : ModbusDataSource
    {
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public GalravioGenericDataSource()
            : base()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connectionProperties">The set of connection and identify properties</param>
        public GalravioGenericDataSource(NamedProperties connectionProperties)
            : base(connectionProperties)
        {
        }
        #endregion
    }
}
