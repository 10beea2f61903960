using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ProLink.Core.Client
{
    /// <summary>
    /// Holds device widgets keyed by their Name, and on disposal disposes each widget it contains.
    /// </summary>
    public class DeviceWidgetCollection : KeyedCollection<string, IDeviceWidget>, IDisposable
    {
        /// <summary>
        /// A widget with a null Name is stored but cannot be found by key, and inserting a null
        /// widget throws here.
        /// </summary>
        protected override string GetKeyForItem(IDeviceWidget item)
        {
            return item.Name;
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
                // Widgets are disposed in enumeration order, then Items.Clear empties the
                // underlying list that the collection enumerates.
                IEnumerator<IDeviceWidget> enumerator = GetEnumerator();
                while (enumerator.MoveNext())
                {
                    IDeviceWidget item = enumerator.Current;
                    if (item != null)
                        item.Dispose();
                }
                Items.Clear();
            }
        }

        #endregion Dispose
    }
}
