/*
 * Queued read request holding the items to read and the callback for the results. Disposal
 * releases the item collection before the base request marks its async result completed and
 * cancelled.
 */
namespace ProLink.Core.Client
{
     public class ReadRequest : Request
    {
        private ItemCollection itemsToRead;
        public ItemCollection ItemsToRead
        {
            get { return itemsToRead; }
            set { itemsToRead = value; }
        }

        private DeviceReadCallback _Callback;
        public DeviceReadCallback Callback
        {
            get { return _Callback; }
            set { _Callback = value; }
        }

        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (ItemsToRead != null)
                {
                    ItemsToRead.Dispose();
                    ItemsToRead = null;
                }
            }
            base.Dispose(disposable);
        }
    }
}
