/*
 * Holds one HART operation: the channel query, how many retries it may get, the async result to
 * report into, and an I/O priority. The parameterless constructor leaves the query, retry count
 * and result unset for later assignment through the properties. The other two constructors check
 * the query and result arguments before storing them.
 */
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class HartRequest
    {

        private ChannelQuery _Query;
        private int _MaxRetry;
        private AsyncQueryResult _AsyncResult;
        /// <summary>
        /// Defaults to Low in the first two constructors; only the four-argument constructor sets
        /// another level.
        /// </summary>
        public IOPriority Priority { get; set; }

        public HartRequest()
        {
            Priority = IOPriority.Low;
       }

        public HartRequest(ChannelQuery query, int maxRetry, AsyncQueryResult asyncRequest)
        {
            Guard.ArgumentNotNull(query,"query");
            Guard.ArgumentNotNull(maxRetry, "maxRetry");
            Guard.ArgumentNotNull(asyncRequest, "asyncRequest");

            _Query = query;
            _MaxRetry = maxRetry;
            _AsyncResult = asyncRequest;
            Priority = IOPriority.Low;
        }

        public HartRequest(ChannelQuery query, int maxRetry, AsyncQueryResult asyncRequest,IOPriority priority)
        {
            Guard.ArgumentNotNull(query, "query");
            Guard.ArgumentNotNull(maxRetry, "maxRetry");
            Guard.ArgumentNotNull(asyncRequest, "asyncRequest");

            _Query = query;
            _MaxRetry = maxRetry;
            _AsyncResult = asyncRequest;
            Priority = priority;
        }

        public ChannelQuery Query
        {
            get { return _Query; }
            set { _Query = value; }
        }

        /// <summary>
        /// Stored as given with no range check, so zero or negative values are accepted here.
        /// </summary>
        public int MaxRetry
        {
            get { return _MaxRetry; }
            set { _MaxRetry = value; }
        }

        public AsyncQueryResult AsyncResult
        {
            get { return _AsyncResult; }
            set { _AsyncResult = value; }
        }

    }
}
