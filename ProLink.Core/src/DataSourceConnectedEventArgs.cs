#region Using
using System;
#endregion

namespace ProLink.Core
{
    /// <summary>
    /// EventArgs for a <see cref="IDataSource"/> event such as Connected.
    /// </summary>
    public class DataSourceConnectedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataSourceConnectedEventArgs"/> class.
        /// </summary>
        /// <param name="dataSource">The connected data source.</param>
        public DataSourceConnectedEventArgs(IDataSource dataSource)
        {
            // The setter is protected, so only subclasses can replace the source after
            // construction.
            DataSource = dataSource;
        }

        /// <summary>
        /// Gets the <see cref="IDataSource"/> that is connected to.
        /// </summary>
	    /// <value>The data source.</value>
        public IDataSource DataSource { get; protected set; }
    }
}
