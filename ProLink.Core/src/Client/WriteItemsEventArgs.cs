/*
 * Gives BeforeWriteItemsEventDelegate handlers the item values about to be written, held read-only
 * after construction. DeviceWriteCallback reports a write's status code, per-item results and
 * diagnostics as plain parameters.
 */
namespace ProLink.Core.Client
{    
     public delegate void DeviceWriteCallback(StatusCode statusCode, ItemResultCollection results, DiagnosticInfoCollection diagnosticInfoColleciton);
     public delegate void BeforeWriteItemsEventDelegate(object source, WriteItemsEventArgs eventArgs);
     public class WriteItemsEventArgs
     {
        private readonly ItemValueCollection _itemValueCollection;
        public ItemValueCollection ItemValueCollection
        {
            get
            {
                return _itemValueCollection;
            }
        }
        public WriteItemsEventArgs( ItemValueCollection itemValueCollection)
        {           
            _itemValueCollection = itemValueCollection;
        }

     }
    
}
