/*
 * Packages an overall StatusCode, per-item results and diagnostics for handlers of
 * AfterWriteItemsEventDelegate. All three values are fixed in the constructor and exposed
 * read-only, so handlers see exactly what the sender passed.
 */
namespace ProLink.Core.Client
{
    public delegate void AfterWriteItemsEventDelegate(object source, ResultItemsEventArgs eventArgs);

    /// <summary>
    /// Does not derive from EventArgs, unlike ResultValueItemsEventArgs, although its handler
    /// delegate follows the sender-and-args shape.
    /// </summary>
    public class ResultItemsEventArgs
    {
        
        private readonly StatusCode _StatusCode;
        private readonly ItemResultCollection _itemResultCollection;
        private readonly DiagnosticInfoCollection _diagnosticInfoColleciton;


        public StatusCode StatusCode
        {
            get
            {
                return _StatusCode;
            }
        }

        public ItemResultCollection ItemResultCollection
        {
            get
            {
                return _itemResultCollection;
            }
        }


        public DiagnosticInfoCollection DiagnosticInfoColleciton
        {
            get
            {
                return _diagnosticInfoColleciton;
            }
        }
        public ResultItemsEventArgs(StatusCode statusCode, ItemResultCollection results, DiagnosticInfoCollection diagnosticInfoColleciton)
        {
            _StatusCode = statusCode;
            _itemResultCollection = results;
            _diagnosticInfoColleciton = diagnosticInfoColleciton;
        }

    }
}
