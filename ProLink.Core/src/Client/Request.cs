/*
 * Base for queued device requests. It holds the operation context, whose Priority orders requests,
 * and the async result handle; disposing marks that result completed and cancelled.
 */
using System;

namespace ProLink.Core.Client
{
    public class Request : IComparable<Request>, IDisposable
    {
        /// <summary>
        /// The context of the operation.
        /// </summary>
        private OperationContext _context;
        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public OperationContext Context
        {
            get { return _context; }
            set { _context = value; }
        }

        private DeviceReadWriteAsyncResult asyncResult;
        /// <summary>
        /// Gets or sets the async result.
        /// </summary>
        /// <value>The async result.</value>
        public DeviceReadWriteAsyncResult AsyncResult
        {
            get { return asyncResult; }
            set { asyncResult = value; }
        }

        #region IComparable<Request> Members
        public int CompareTo(Request other)
        {
            // Orders by Context.Priority, lower first, so both contexts must be set. Equal
            // priorities compare as 0.
            if (Context.Priority < other.Context.Priority)
                return -1;
            else if (Context.Priority > other.Context.Priority)
                return 1;
            return 0;
        }
        #endregion
        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposable)
        {
            // Does anything only when called with true. It sets IsCompleted and CancelRequest on
            // an attached async result; subclasses release their own collections first and then
            // call this.
            if (disposable)
            {
                if (asyncResult != null)
                {
                    asyncResult.IsCompleted = true;
                    asyncResult.CancelRequest = true;
                }
            }
        }

        #endregion
    }
}
