using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ProLink.Controls
{
    /// <summary>
    /// A subcategory of Alert Collection,
    /// with alerts attributed w.r.t group
    /// names.
    /// </summary>
    public class AlertGroupCollection : KeyedCollection<string, AlertGroup>, IDisposable
    {
        /// <summary>
        /// Get key for items.
        /// <param name="item">
        /// <see cref="AlertGroup"/> instance whose GroupName
        ///  will be used to map to the key.
        /// </param> 
        /// </summary>
        protected override string GetKeyForItem(AlertGroup item)
        {
            // GroupName is the key. It must be set before the group is added and must not change
            // while the group is in the collection, or keyed lookups will miss. A null name makes
            // Add throw.
            return item.GroupName;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposable)
        {
            // Items is the base class list and is never null, so this check only guards the
            // disposing flag.
            if (disposable && Items != null)
            {
                IEnumerator<AlertGroup> listEnumerator = GetEnumerator();
                while (listEnumerator.MoveNext())
                {
                    AlertGroup alert = listEnumerator.Current;
                    if (alert != null)
                    {
                        alert.Dispose();
                        // Assigning null clears only the local variable; the group stays in Items
                        // until Clear below.
                        alert = null;
                    }
                }

                // Clear also empties the key dictionary, so the collection stays usable, but it
                // now holds no groups.
                Items.Clear();
            }
        }
    }
}
