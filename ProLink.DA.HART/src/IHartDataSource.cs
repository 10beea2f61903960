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

		/// <summary>
		/// Index values cached from earlier writes, by item name.
		/// </summary>
		void SetIndexItemValue(string name, object value);
		object GetIndexItemValue(string name);

		/// <summary>
		/// Writes the items, one result per item.
		/// </summary>
		StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo);
	}
}
