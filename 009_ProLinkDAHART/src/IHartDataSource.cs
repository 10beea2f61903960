using System;
using ProLink.Core;
using ProLink.DA.Modbus;

namespace ProLink.DA.HART
{
	/// <summary>
	/// Defines the operations and properties supported by an IDataSource for HART devices.
	/// </summary>
	public interface IHartDataSource : IDataSource, IDisposable
	{
		/// <summary>
		/// Gets or sets the current device Address
		/// </summary>
		int Address { get; set; }
	}
}
