/*
 * Holds alerts keyed by their Name and disposes them together. Adding a second alert with an
 * existing name throws an ArgumentException from KeyedCollection. Dispose first disposes every
 * non-null alert and then empties the underlying list.
 */
using ProLink.Core.Client;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ProLink.Controls
{
    /// <summary>
    /// This class holds a collection of alerts.
    /// </summary>
    public class AlertCollection : KeyedCollection<string, Alert>, IDisposable
    {

        #region Overrides

        protected override string GetKeyForItem(Alert item)
        {
            return item.Name;
        }
        #endregion Overrides

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (this.Items != null)
                {
                    IEnumerator<Alert> iter = GetEnumerator();
                    // Each alert is disposed before Items.Clear. Iterating while the list is
                    // cleared would invalidate the enumerator.
                    while(iter.MoveNext())
                    {
                        Alert alert = iter.Current;
                        if (alert != null)
                        {
                            alert.Dispose();
                            alert = null;
                        }
                    }
                    this.Items.Clear();
                }
            }
        }

        #endregion
    }
}
