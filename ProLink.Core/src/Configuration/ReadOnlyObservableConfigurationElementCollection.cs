/*
 * Read-only, change-notifying view of configuration elements, built by copying a
 * ConfigurationElementCollection into a new observable list. Because it is a copy, later changes
 * to the source do not show here, which is why ConfigurationElement rebuilds it after each change.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;

namespace ProLink.Core.Configuration
{
    public class ReadOnlyObservableConfigurationElementCollection : ReadOnlyObservableCollection<IConfigurationElement>, IDisposable
    {
        public ReadOnlyObservableConfigurationElementCollection(ObservableCollection<IConfigurationElement> collection)
            : base(collection)
        {
        }

        public static ReadOnlyObservableConfigurationElementCollection ToReadOnlyCollection(ConfigurationElementCollection collection)
        {
            ObservableCollection<IConfigurationElement> observable = new ObservableCollection<IConfigurationElement>();
            // A null source gives an empty collection.
            if (collection != null)
            {
                foreach (var item in collection)
                {
                    observable.Add(item);
                }
            }
            return new ReadOnlyObservableConfigurationElementCollection(observable);
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes each element, which are the same objects the source collection holds, then
        /// clears the wrapped list through Items, since the public surface is read-only.
        /// </summary>
        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                IEnumerator enumerator = GetEnumerator();
                if (enumerator != null)
                {
                    while (enumerator.MoveNext())
                    {
                        IConfigurationElement element = enumerator.Current as IConfigurationElement;

                        if (element != null)
                        {
                            element.Dispose();
                        }
                    }
                }
                if(Items!=null)  
                {                  
                    Items.Clear();
                }
            }
        }

        #endregion IDisposable Members
    }
}
