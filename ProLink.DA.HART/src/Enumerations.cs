namespace ProLink.DA.HART
{
	// AccessType and ConnectionType are ProLink.Core's (one copy each).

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
