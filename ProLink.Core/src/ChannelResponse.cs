using System.Collections.Generic;

namespace ProLink.Core
{
    /// <summary>
    /// ChannelResponse acts as response class.
    /// </summary>
    public class ChannelResponse
    {
     /// <summary>
        /// Gets or sets the response data.
        /// </summary>
        /// <value>The response data.</value>
        public byte[] Data
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the bulk data.
        /// </summary>
        /// <value>The bulk data.</value>
        public List<byte[]> BulkData
        {
            get;
            set;

        }

        /// <summary>
        /// Gets or sets the response status.
        /// </summary>
        /// <value>The response status.</value>
        public uint StatusCode
        {
            get;
            set;

        }
        /// <summary>
        /// Gets or sets the diagnostic code.
        /// </summary>
        /// <value>The diagnostic code.</value>
        public DiagnosticInfo DiagnosticInfo
        {
            get;
            set;

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelResponse"/> class.
        /// </summary>
        public ChannelResponse()
        {
            // Data and BulkData start null, StatusCode at 0 and DiagnosticInfo at null, so each
            // must be checked before use.
            this.Data = null;
            this.BulkData = null;
        }
    }
}
