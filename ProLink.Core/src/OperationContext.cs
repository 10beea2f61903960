/*
 * Per-operation settings: an I/O priority that is Normal unless given to the constructor, and a
 * retry count that starts at 3.
 */
namespace ProLink.Core
{
    public class OperationContext
    {
        private int _NumberOfRetry = 3;

        public OperationContext()
        {
            Priority = IOPriority.Normal;
        }

        public OperationContext(IOPriority priority)
        {
            Priority = priority;
        }

        public int NumberOfRetry
        {
            get
            {
                return _NumberOfRetry;
            }
            set
            {
                // Any value is accepted, including zero or negative.
                _NumberOfRetry = value;
            }
        }

        public IOPriority Priority { get; set; }
    }
}
