#region Using
using System.Collections.ObjectModel;
#endregion

namespace ProLink.Core
{
    /// <summary>
    /// Device registry class that maintains a collection of IDataSource's that can be connected to.
    /// </summary>
    public class DataSourceCollection : KeyedCollection<string, IDataSource>
    {
        /// <summary>
        /// Gets the key for specified data source.
        /// </summary>
        /// <param name="dataSource">The data source instance.</param>
        /// <returns>Key that identifies the data source.</returns>
        protected override string GetKeyForItem(IDataSource dataSource)
        {
            // DeviceID is the key, so adding two sources with the same ID throws
            // ArgumentException.
            return dataSource.DeviceID;
        }
    }
}
