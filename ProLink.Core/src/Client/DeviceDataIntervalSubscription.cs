/*
 * Reads the subscribed items through the device's asynchronous read, blocks until that read
 * completes, and publishes every result to DeviceSubscriptionEvent with no change filtering.
 * Execute starts the read with the subscription's Priority and passes
 * DeviceReadSubscriptionCallback for the results. It then polls the returned IAsyncResult and
 * stamps the read time that IsExpired uses.
 */
using System;
using ProLink.Core.Client;
using System.Threading;

namespace ProLink.Core.Client {
    public class DeviceDataIntervalSubscription : DeviceDataSubscription, IDeviceDataSubscription, IDisposable {
        /// <summary>
        /// Backing delegate for the event's explicit accessors, kept so the callback can invoke the
        /// handlers directly.
        /// </summary>
        private DeviceSubscriptionEventDelegate _DeviceSubscriptionDelegate;

        #region Events

        public event DeviceSubscriptionEventDelegate DeviceSubscriptionEvent {
            add {
                
                _DeviceSubscriptionDelegate += value;
            }
            remove {
                _DeviceSubscriptionDelegate -= value;
            }
        }

        #endregion

        #region Constructor

        public DeviceDataIntervalSubscription(ClientNDDADevice device)
            : base(device) {
            
        }

        public DeviceDataIntervalSubscription(string name, ClientNDDADevice device)
            : base(name, device) {
            
        }

        #endregion Constructor

        #region IDeviceDataSubscription Members

        public void Execute() {
            if (_ItemsToSubscribeCollection.Count < 1) {
                return;
            }

            IAsyncResult result = _Device.ReadAsync(new OperationContext(Priority), _ItemsToSubscribeCollection, DeviceReadSubscriptionCallback);
            // Polls every 5 ms instead of waiting on a handle, so Execute holds the calling thread
            // for the whole read.
            while (!result.IsCompleted) {
                Thread.Sleep(5);
            }
            _lastReadTime = DateTime.Now;
        }

        public void DeviceReadSubscriptionCallback(StatusCode statusCode, ItemValueResultCollection valueResultColelction, DiagnosticInfoCollection diagnosticInfoColleciton) {
            // Reads still run while unsubscribed, but their results are dropped unless the
            // subscription is active and a handler is attached.
            if (_IsActive && _DeviceSubscriptionDelegate != null && valueResultColelction!=null) {
                ResultCollection = valueResultColelction;
                UpdatedOnce = true;
                SubscriptionEvent subscriptionEvent = new SubscriptionEvent(statusCode, valueResultColelction, diagnosticInfoColleciton,_Device);
                _DeviceSubscriptionDelegate(this, subscriptionEvent);
            }
        }

        #endregion IDeviceDataSubscription Members

        #region IDisposable Members

        public void Dispose() {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(Boolean disposable) {
            if (disposable) {

                if (_ItemsToSubscribeCollection != null) {
                    _ItemsToSubscribeCollection.Dispose();
                    _ItemsToSubscribeCollection = null;
                }

                if(ResultCollection!=null){
                    ResultCollection.Dispose();
                    ResultCollection = null;
                }
            }
        }

        #endregion IDisposable Members
    }
}
