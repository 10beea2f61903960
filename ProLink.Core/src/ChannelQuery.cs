using System.Collections.Generic;
namespace ProLink.Core
{
    /// <summary>
    /// ChannelQuery properties.
    /// </summary>
    public class ChannelQuery
    {
        /// <summary>
        /// Data store.
        /// </summary>
        private byte[] m_Data;

        /// <summary>
        /// Gets or sets query data.
        /// </summary>
        /// <value>Query request.</value>
        public byte[] Data
        {
            get { return m_Data; }
            set { m_Data = value; }
        }



        /// <summary>
        /// Gets or sets the bulk query data.
        /// </summary>
        /// <value>The bulk query data.</value>
        public List<byte[]> BulkData
        {
            get;
            set;
        }

        /// <summary>
        /// Channel Query
        /// </summary>
        public ChannelQuery()
        {
            // Both payload forms start null; nothing here enforces that exactly one is set.
            this.Data = null;
            this.BulkData = null;

        }
    }
}
