/*
 * Queued write request holding the item values to write and the callback for the results. Disposal
 * releases the value collection and then lets the base request mark its async result completed and
 * cancelled.
 */
namespace ProLink.Core.Client
{
    public class WriteRequest : Request
    {
        private ItemValueCollection itemsToWrite;
        public ItemValueCollection ItemsToWrite
        {
            get { return itemsToWrite; }
            set { itemsToWrite = value; }
        }

        private DeviceWriteCallback _Callback;
        public DeviceWriteCallback Callback
        {
            get { return _Callback; }
            set { _Callback = value; }
        }

        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (ItemsToWrite != null)
                {
                    ItemsToWrite.Dispose();
                    ItemsToWrite = null;
                }
            }
            base.Dispose(disposable);
        }
    }
}
