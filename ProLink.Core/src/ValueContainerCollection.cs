namespace ProLink.Core
{
    using System;
    using System.Collections.ObjectModel;

    public class ValueContainerCollection : KeyedCollection<string, IValueContainer>, IDisposable
    {
        /// <summary>
        /// Override - Keyed Collection need to override this function and return the Key of the type, this would be used whilke doing a lookup..
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override string GetKeyForItem(IValueContainer item)
        {
            // The key is the container name, so two containers with the same name cannot both be
            // added.
            return item.Name;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposable)
        {
            // Every contained container is disposed before the list is cleared, so the collection
            // owns its items.
            if (Items != null)
            {
                var itemEnumerator = GetEnumerator();
                if (itemEnumerator != null)
                {
                    while (itemEnumerator.MoveNext())
                    {
                        var currentItem = itemEnumerator.Current as IValueContainer;
                        if (currentItem != null)
                        {
                            currentItem.Dispose();
                        }
                    }
                }

                Items.Clear();
            }
        }
    }
}
