/*
 * Reads the device synchronously and raises DeviceSubscriptionEvent only for items that are new or
 * whose value changed since an earlier read. Execute reads every subscribed item in the base
 * class's list and stamps the read time that IsExpired uses. It then compares each result with a
 * per-name cache of last seen values, and only the differing results go into the event. Dispose
 * drops the handlers and disposes the cache and the latest results.
 */
using System;
using ProLink.Core.Client;
using System.Linq;

namespace ProLink.Core.Client {
    public class DeviceDataChangeSubscription : DeviceDataSubscription, IDeviceDataSubscription, IDisposable {

        /// <summary>
        /// Last seen result per item name; it survives across Execute calls and drives change
        /// detection.
        /// </summary>
        private ItemValueResultCollection _CurrentValueResultColelction = new ItemValueResultCollection();

        #region Events

        public event DeviceSubscriptionEventDelegate DeviceSubscriptionEvent;

        #endregion

        #region Constructor

        public DeviceDataChangeSubscription(ClientNDDADevice device) : base(device) {
            PublishingInterval = 10;
        }

        public DeviceDataChangeSubscription(string name, ClientNDDADevice device) : base(name, device) {
            PublishingInterval = 10;
        }

        #endregion Constructor

        #region IDeviceDataSubscription Members

        public void Execute() {
            if (_ItemsToSubscribeCollection.Count < 1) {
                return;
            }

            StatusCode status;
            DiagnosticInfoCollection diagnostics = null;
            ItemValueResultCollection valueResultCollection =null;
            status = _Device.Read(new OperationContext(), _ItemsToSubscribeCollection, out valueResultCollection, out diagnostics);
            // The read time is updated even when the subscription is inactive or the read returned
            // nothing, so the interval restarts after every attempt.
            _lastReadTime = DateTime.Now;

            // Results are published only while subscribed and while a handler is attached;
            // ResultCollection holds the whole read, not just the changed part.
            if (_IsActive && DeviceSubscriptionEvent != null && valueResultCollection != null) {
                ResultCollection = valueResultCollection;
                UpdatedOnce = true;
                ItemValueResultCollection _CustomValueResultCollection = new ItemValueResultCollection();
                foreach (ItemValueResult valueresult in valueResultCollection) {
                    bool addResultToSubscriptionEvent = false;
                    // An item not yet in the cache is always reported, so the first published read
                    // includes every item.
                    if (!_CurrentValueResultColelction.Contains(valueresult.Name)) {
                        _CurrentValueResultColelction.Add(valueresult);
                        addResultToSubscriptionEvent = true;
                    }
                    // check for value change in items
                    object currentValue = _CurrentValueResultColelction[valueresult.Name].Value;

                    // A change counts only when both values are non-null and unequal: 5 then 7 is
                    // reported, but 5 then null or null then 7 is not.
                    if (currentValue != null && valueresult.Value != null && !currentValue.Equals(valueresult.Value)) {
                        addResultToSubscriptionEvent = true;
                    }

                    if (addResultToSubscriptionEvent) {
                        _CustomValueResultCollection.Add(valueresult);
                    }
                    currentValue = valueresult.Value;
                    // A null reading never overwrites the cache, so after 5, null, 7 the 7 is
                    // compared with 5.
                    if (_CurrentValueResultColelction.Contains(valueresult.Name) && currentValue != null) {
                        _CurrentValueResultColelction[valueresult.Name].Value = valueresult.Value;
                    }
                    
                }
                if (_CustomValueResultCollection.Count > 0) {
                    SubscriptionEvent subscriptionEvent = new SubscriptionEvent(status, _CustomValueResultCollection, diagnostics, _Device);

                   DeviceSubscriptionEvent(this, subscriptionEvent);
                }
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

                if (DeviceSubscriptionEvent != null) {
                    DeviceSubscriptionEvent = null;
                }
                if (_CurrentValueResultColelction != null) {
                    _CurrentValueResultColelction.Dispose();
                    _CurrentValueResultColelction = null;
                }

                if (ResultCollection != null) {
                    ResultCollection.Dispose();
                    ResultCollection = null;
                }
            }
        }
        #endregion IDisposable Members
    }

}
