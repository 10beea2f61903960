namespace ProLink.DA.HART
{
	/// <summary>
	/// Enumerates the different access modes to the underlying data.
	/// </summary>
	public enum AccessType
	{
		/// <summary>
		/// Data is read-only.
		/// </summary>
		Read,
		/// <summary>
		/// Data is write-only.
		/// </summary>
		Write,
		/// <summary>
		/// Data is read-write.
		/// </summary>
		ReadWrite
	}

	/// <summary>
	/// Enumerates the supported connection types.
	/// </summary>
	public enum ConnectionType
	{
		/// <summary>
		/// Connection type is Modbus RTU
		/// </summary>
		MODBUS_RTU,
		/// <summary>
		/// Connection type is Modbus ASCII
		/// </summary>
		MODBUS_ASCII,
		/// <summary>
		/// Connection type is Modbus Service
		/// </summary>
		MODBUS_SERVICE,
		/// <summary>
		/// Connection type is HART (RS-485)
		/// </summary>
		HART_RS485,
		/// <summary>
		/// Connection type is HART (BEL-202)
		/// </summary>
		HART_BEL202
	}

	/// <summary>
	/// Enumerates the supported data source types.
	/// </summary>
	public enum DataSourceType
	{
		/// <summary>
		/// Data source type is device.
		/// </summary>
		Device = 0,
		/// <summary>
		/// Data source type is static.
		/// </summary>
		Static = 2,
		/// <summary>
		/// Data source type is reserved and not be used.
		/// </summary>
		Reserved = 4
	}
}
