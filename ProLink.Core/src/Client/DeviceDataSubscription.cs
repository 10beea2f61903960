/*
 * Holds the state shared by the device subscriptions: the target device, a list of items unique by
 * name, an active flag, a read priority and a publishing interval in seconds. Derived Execute
 * methods read the item list and check the active flag before publishing. IsExpired compares the
 * last read time with the interval, so a caller can decide when to execute again. The interval can
 * be overridden for a while and then restored to the value last assigned through
 * PublishingInterval.
 */
using ProLink.Core.Client;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProLink.Core.Client {
    public class DeviceDataSubscription {
        protected ClientNDDADevice _Device;
        private int _PublishingInterval;
        protected bool _IsActive;
        /// <summary>
        /// The value RestorePublishingIntervalRate returns to after a temporary refresh.
        /// </summary>
        protected int OriginalPublishingInterval = -1;

        protected ItemCollection _ItemsToSubscribeCollection = new ItemCollection();
        /// <summary>
        /// MinValue makes a new subscription count as expired at once.
        /// </summary>
        protected DateTime _lastReadTime = DateTime.MinValue;

        public DeviceDataSubscription(ClientNDDADevice device) {
            // A fresh GUID string gives each unnamed subscription its own name.
            Name = Guid.NewGuid().ToString();
            _Device = device;
            UpdatedOnce = false;
            PublishingInterval = 10;
            Priority = IOPriority.Normal;
            IsRefereshPublishIntervalAllowed = true;
        }

        public DeviceDataSubscription(string name, ClientNDDADevice device) {
            _Device = device;
            Name = name;
            UpdatedOnce = false;
            PublishingInterval = 10;
            Priority = IOPriority.Normal;
            IsRefereshPublishIntervalAllowed = true;
        }

        public bool UpdatedOnce { get; set; }

        public ItemValueResultCollection ResultCollection { get; protected set; }

        public string Name { get; protected set; }

        public int PublishingInterval
        {
            get { return _PublishingInterval; }
            set
            {
                _PublishingInterval = value;
                OriginalPublishingInterval = value;
            }
        }

        public IOPriority Priority { get; set; }

        public bool IsRefereshPublishIntervalAllowed { get; set; }

        public bool IsActive {
            get { return _IsActive; }
        }

        public void AddItem(Item item) {
            // Duplicate names are ignored, so adding an item twice keeps the first instance.
            if (!ContainsItem(item.Name)) {
                _ItemsToSubscribeCollection.Add(item);
            }
        }

        public override string ToString()
        {
            // Items A and B give "A;B;", with a trailing separator; no items give an empty string.
            string printItems = "";
            if (_ItemsToSubscribeCollection != null)
            {
                foreach (Item i in _ItemsToSubscribeCollection)
                    printItems = printItems + i.Name + ";";
            }
            return printItems;

        }

        public void AddItems(ItemCollection items) {
            foreach (Item item in items) {
                AddItem(item);
            }
        }

        public bool ContainsItem(string itemName) {
            return _ItemsToSubscribeCollection.Contains(itemName);
        }

        public void RemoveItem(string itemName) {
            if (ContainsItem(itemName)) {
                _ItemsToSubscribeCollection.Remove(itemName);
            }
        }

        public void RemoveAllItems() {
            _ItemsToSubscribeCollection.Clear();
        }

        public void Subscribe() {
            _IsActive = true;
        }

        public void Unsubscribe() {
            _IsActive = false;
        }

        public bool IsExpired {
            get {
                // Expired once PublishingInterval seconds have passed since the last read: with
                // interval 10, a read 9 s ago gives false and one 10 s ago gives true.
                if (_lastReadTime.AddSeconds(PublishingInterval) > DateTime.Now) {
                    return false;
                }
                return true;
            }
        }

        public void UpdateLastReadTime() {

            _lastReadTime = DateTime.Now;
        }

        public ItemCollection GetItems() {

            return _ItemsToSubscribeCollection;
        }

        /// <summary>
        /// Changes only the active interval and leaves OriginalPublishingInterval, so Restore can
        /// undo it; both calls do nothing when refresh is disallowed.
        /// </summary>
        public void RefreshPublishingIntervalRate(int updateInterval) {
            if (IsRefereshPublishIntervalAllowed)
               _PublishingInterval = updateInterval;
        }

        public void RestorePublishingIntervalRate() {
            if (IsRefereshPublishIntervalAllowed)
                _PublishingInterval = OriginalPublishingInterval;
        }
    }
}
