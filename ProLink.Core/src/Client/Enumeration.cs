/*
 * An observable list of EnumItem values, with lookup by name and a disposal that disposes each
 * item.
 */
using System;
using System.Collections.Generic;

namespace ProLink.Core.Client
{
    public class Enumeration : ObservableCollectionEx<EnumItem>, IDisposable
    {
        /// <summary>
        /// Public field that starts true; nothing in this class reads it.
        /// </summary>
        public bool IsIncludeIfSubscriptionActive = true;

        /// <summary>
        /// Linear scan with an exact, case-sensitive Name match. The first match wins when names
        /// repeat, and null is returned when none matches.
        /// </summary>
        public EnumItem GetEnumItem(string name)
        {
            foreach (EnumItem item in this)
            {
                if (item.Name == name)
                {
                    return item;
                }
            }
            return null;
        }

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                // Items are disposed but not removed, so the collection still lists them
                // afterwards.
                IEnumerator<EnumItem> enumerator = GetEnumerator();
                if (enumerator != null)
                {
                    while (enumerator.MoveNext())
                    {
                        EnumItem item = enumerator.Current;
                        if (item != null)
                            item.Dispose();
                    }
                }
            }
        }

        #endregion Dispose
    }
}
