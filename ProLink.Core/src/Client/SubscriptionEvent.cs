/*
 * Subscription result arguments that add the source device to the status, item values and
 * diagnostics kept by the base class. The device is fixed at construction.
 */
namespace ProLink.Core.Client
{
    public class SubscriptionEvent : ResultValueItemsEventArgs
    {
        private readonly ClientNDDADevice _Device;
        public ClientNDDADevice Device { get { return _Device; } }

        public SubscriptionEvent(StatusCode statusCode
        , ItemValueResultCollection results
        , DiagnosticInfoCollection diagnosticInfoColleciton
        , ClientNDDADevice device)
            : base(statusCode, results, diagnosticInfoColleciton)
        {
            this._Device = device;
        }
    }
}
