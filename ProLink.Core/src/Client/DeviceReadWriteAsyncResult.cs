using System;
using System.Threading;

namespace ProLink.Core.Client
{
    /// <summary>
    /// Minimal IAsyncResult whose completion flags are set by whoever runs the read or write.
    /// AsyncState always returns a boxed true and AsyncWaitHandle always returns null, so callers
    /// can only poll IsCompleted rather than block on a handle.
    /// </summary>
    public class DeviceReadWriteAsyncResult : IAsyncResult
    {
        bool completedSynchronously = false;
        bool completionStatus;

        /// <summary>
        /// Starts false, and nothing in this class reads it, so acting on a cancel is left to the
        /// code that performs the operation.
        /// </summary>
        public bool CancelRequest { get; set; }

        public DeviceReadWriteAsyncResult()
        {
            CancelRequest = false;
        }

        public Object AsyncState
        {
            get
            {
                //no-op
                return true;
            }
        }

        public WaitHandle AsyncWaitHandle
        {
            get
            { 
                //no-op
                return null;
            }
        }
        
        public bool CompletedSynchronously
        {
            get
            {
                return completedSynchronously;
            }
            set
            {
                completedSynchronously = value;
            }
        }
        
        public bool IsCompleted
        {
            get
            {
                return completionStatus;
            }
            set
            {
                completionStatus = value;
            }
        }
    } 
}
