using System.Threading;


namespace ProLink.Core
{
    /// <summary>
    /// State Result
    /// </summary>
    public class AsyncQueryResult : System.IAsyncResult
    {
        /// <summary>
        /// Response
        /// </summary>
        private ChannelResponse m_Response = new ChannelResponse();

        /// <summary>
        /// Gets the response.
        /// </summary>
        /// <value>The response.</value>
        public ChannelResponse Response
        {
            // Starts as a new ChannelResponse, so Response is non-null until a caller assigns
            // null.
            get { return m_Response; }
            set { m_Response = value; }
        }


        /// <summary>
        /// Completion status, synchronous completion and retry count
        /// </summary>
        private bool m_CompletionStatus;
        /// <summary>
        /// These start at false, false and zero retries.
        /// </summary>
        private bool m_CompletedSynchronously;
        private int m_RetryCount;
        
        /// <summary>
        /// Gets or sets a value indicating whether this instance is completed.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is completed; otherwise, <c>false</c>.
        /// </value>
        public bool IsCompleted
        {
            // Settable, so the code performing the query must mark completion itself.
            get { return this.m_CompletionStatus; }
            set { this.m_CompletionStatus = value; }
        }


        /// <summary>
        /// Gets the async wait handle.
        /// </summary>
        /// <value>The async wait handle.</value>
        public WaitHandle AsyncWaitHandle
        {
            get { return null; }
        }


        /// <summary>
        /// Gets the state of the async.
        /// </summary>
        /// <value>The state of the async.</value>
        public object AsyncState
        {
            get { return true; }
        }

        /// <summary>
        /// Gets or sets the completed synchronously.
        /// </summary>
        /// <value>The completed synchronously.</value>
        public bool CompletedSynchronously
        {
            get { return m_CompletedSynchronously; }
            set { m_CompletedSynchronously = value; }
        }

        /// <summary>
        /// Gets or sets the retry count.
        /// </summary>
        /// <value>
        /// The retry count.
        /// </value>
        public int RetryCount
        {
            // Nothing here increments or caps the count; the caller tracks retries.
            get { return m_RetryCount; }
            set { m_RetryCount = value; }
        }


}
}
