/*
 * Holds device data subscriptions keyed by their Name, so lookup by name goes through the key
 * dictionary and adding a second subscription with the same name throws. Disposing the collection
 * tears down every subscription it holds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ProLink.Core.Client
{
    public class DeviceDataSubscriptionCollection : KeyedCollection<string, IDeviceDataSubscription>, IDisposable
    {
        protected override String GetKeyForItem(IDeviceDataSubscription item)
        {
            return item.Name;
        }

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                // Each subscription is unsubscribed and then disposed, and afterwards ClearItems
                // empties both the item list and the name lookup.
                IEnumerator<IDeviceDataSubscription> enumerator = GetEnumerator();
                while (enumerator.MoveNext())
                {
                    IDeviceDataSubscription item = enumerator.Current;
                    if (item != null)
                    {
                        item.Unsubscribe();
                        item.Dispose();
                    }
                }
                ClearItems();
            }
        }
        #endregion Dispose
    }
}
