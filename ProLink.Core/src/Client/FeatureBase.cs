/*
 * Base for device features that lets all items a feature monitors share one device subscription
 * and their value containers, and funnels value changes from both sources into overridable hooks.
 * The first Add call fetches the named subscription and attaches the event handler, and every Add
 * call puts the item on that subscription and, by default, hooks the item's value container.
 * Incoming values go to OnMonitoredItemValueChanged or OnMonitoredRFItemValueChanged depending on
 * the device's vendor code. RemoveMonitoredItem and Dispose undo the registrations, while Close
 * only drops the device reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ProLink.Core.Client;
using ProLink.Core.Util;

namespace ProLink.Core.Client
{
    /// <summary>
    /// A base implementation of a service feature.
    /// </summary>
    public abstract class FeatureBase : IDisposable
    {
        /// <summary>
        /// Cleared and set to null on Dispose, so derived classes must not use it afterwards.
        /// </summary>
        protected SortedSet<string> _CurrentFeatureSet = new SortedSet<string>();
        /// <summary>
        /// Names registered through the Add methods, duplicates included; when it becomes empty,
        /// the shared subscription is released.
        /// </summary>
        private readonly List<string> FeatureSubscriptionItems = new List<string>();
        /// <summary>
        /// One subscription per feature: once it is set, later Add calls reuse it and ignore their
        /// subscriptionName argument.
        /// </summary>
        private IDeviceDataSubscription _FeatureSubscription = null;
        protected ClientNDDADevice _Device = null;
        /// <summary>
        /// The feature's configuration string, as passed to the constructor; derived features
        /// interpret it.
        /// </summary>
        protected String value;
        private FeatureChangedDelegate _FeatureChanged;

        public virtual void InitializeFeature()
        {
        }

        public event FeatureChangedDelegate FeatureChanged
        {
            add { _FeatureChanged += value; }
            remove { _FeatureChanged -= value; }
        }

        protected FeatureBase(String value, ClientNDDADevice device)
        {
            this.value = value;
            _Device = device;
        }

        /// <summary>
        /// Unlike Dispose, this leaves monitored items and handlers attached. Later Add calls that
        /// reach _Device throw NullReferenceException.
        /// </summary>
        public virtual void Close()
        {
            _Device = null;
            value = null;
        }

        protected void OnFeatureChanged(String featureName, FeatureActionType e)
        {
            OnFeatureChanged(new FeatureChangedEventArgs(featureName, e));
        }

        protected void OnFeatureChanged(FeatureChangedEventArgs args)
        {
            if (_FeatureChanged != null)
            {
                _FeatureChanged(this, args);
            }
        }

        /// <summary>
        /// When subscribeValueChangeNotification is false, the item only joins the subscription and
        /// the list, so its changes arrive only through subscription events. Adding the same item
        /// twice attaches the value-changed handler twice, and each change is then delivered twice.
        /// </summary>
        protected void AddMonitoredItem(string monitorItem, string subscriptionName = "FeatureKeyCode", bool subscribeValueChangeNotification = true)
        {
            //only create a const subscription if we don't already have one
            if (_FeatureSubscription == null)
            {
                _FeatureSubscription = _Device.GetSubscription(subscriptionName);
                if (_FeatureSubscription != null)
                    _FeatureSubscription.DeviceSubscriptionEvent += _FeatureSubscription_DeviceSubscriptionEvent;
            }

            //add item to subscription
            if (_FeatureSubscription != null)
            {
                _FeatureSubscription.AddItem(new Item(monitorItem));
            }

            FeatureSubscriptionItems.Add(monitorItem);

            if (!subscribeValueChangeNotification)
            {
                return;
            }

            IValueContainer featureKeyCodeContainer = _Device.GetOrCreateValueContainer(monitorItem);
            if (featureKeyCodeContainer != null)
            {
                featureKeyCodeContainer.ValueChanged += featureKeyCodeContainer_ValueChanged;
            }
        }

        /// <summary>
        /// Takes the same steps as AddMonitoredItem with a different default subscription. Both
        /// share _FeatureSubscription, so whichever runs first fixes the subscription that both
        /// use.
        /// </summary>
        protected void AddMonitoredItemforRF(string monitorItem, string subscriptionName = "license_state_0", bool subscribeValueChangeNotification = true)
        {
            //only create a const subscription if we don't already have one
            if (_FeatureSubscription == null)
            {
                _FeatureSubscription = _Device.GetSubscription(subscriptionName);
                if (_FeatureSubscription != null)
                    _FeatureSubscription.DeviceSubscriptionEvent += _FeatureSubscription_DeviceSubscriptionEvent;
            }

            //add item to subscription
            if (_FeatureSubscription != null)
            {
                _FeatureSubscription.AddItem(new Item(monitorItem));
            }

            FeatureSubscriptionItems.Add(monitorItem);

            if (!subscribeValueChangeNotification)
            {
                return;
            }

            IValueContainer featureKeyCodeContainer = _Device.GetOrCreateValueContainer(monitorItem);
            if (featureKeyCodeContainer != null)
            {
                featureKeyCodeContainer.ValueChanged += featureKeyCodeContainer_ValueChanged;
            }
        }


        protected void RemoveMonitoredItem(string monitorItem)
        {
            // Removes one occurrence only and ignores names never added. The event handler is
            // detached when the last name goes, and errors while looking up the value container
            // are swallowed so removal always completes.
            if (FeatureSubscriptionItems.Remove(monitorItem))
            {
                if (FeatureSubscriptionItems.Count == 0 && _FeatureSubscription != null)
                {
                    _FeatureSubscription.DeviceSubscriptionEvent -= _FeatureSubscription_DeviceSubscriptionEvent;
                    _FeatureSubscription = null;
                }
                try
                {
                    IValueContainer featureKeyCodeContainer = _Device.GetValueContainer(monitorItem);
                    if (featureKeyCodeContainer != null)
                    {
                        featureKeyCodeContainer.ValueChanged -= featureKeyCodeContainer_ValueChanged;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Wraps the single changed value in a collection so both hooks receive the same shape as
        /// subscription events. A null _Device sends it to the non-RF hook.
        /// </summary>
        private void featureKeyCodeContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            ItemValueCollection singleItemValue = new ItemValueCollection();
            singleItemValue.Add(new ItemValue(args.Name, args.Value));

            if (_Device != null && _Device.Identity.VendorCode == 38)
                this.OnMonitoredRFItemValueChanged(singleItemValue);
            else
                this.OnMonitoredItemValueChanged(singleItemValue);
        }

        private void _FeatureSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            ItemValueCollection filteredItemvalues = new ItemValueCollection();
            // Keeps only values for names this feature registered that also appear in the result.
            // With none, or with no device, no hook runs.
            foreach (string subscriptionItem in FeatureSubscriptionItems.Where(subscriptionItem => eventArgs.ItemValueResultCollection.Contains(subscriptionItem)))
            {
                filteredItemvalues.Add(new ItemValue(subscriptionItem, eventArgs.ItemValueResultCollection[subscriptionItem].Value));
            }
            if (filteredItemvalues.Count >= 1 && _Device != null && _Device.Identity.VendorCode != 38)
            {
                this.OnMonitoredItemValueChanged(filteredItemvalues);
            }
            else if (filteredItemvalues.Count >= 1 && _Device != null && _Device.Identity.VendorCode == 38)
            {
                this.OnMonitoredRFItemValueChanged(filteredItemvalues);
            }
        }

        /// <summary>
        /// Receives changes for devices whose vendor code is not 38; the base version does nothing.
        /// </summary>
        protected virtual void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
        }

        protected virtual void OnMonitoredRFItemValueChanged(ItemValueCollection itemValueCollection)
        {
        }

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isdisposing)
        {
            if (isdisposing)
            {
                if (_CurrentFeatureSet != null)
                {
                    _CurrentFeatureSet.Clear();
                    _CurrentFeatureSet = null;
                }
                // Iterates over a copy because RemoveMonitoredItem removes from the list being
                // walked.
                foreach (string monitorItem in FeatureSubscriptionItems.ToList())
                {
                    RemoveMonitoredItem(monitorItem);
                }
                _Device = null;
            }
        }

        #endregion Dispose
    }
}
