namespace ProLink.Core
{
    using System;
    using System.Collections.ObjectModel;

    /// <summary>
    /// The ValueContainerGroupCollection is used to group specific data items into categories, for applications such as diagnostics and setup.
    /// It inherits from the KeyedCollection so that ValueContainer groups can be retrieved by their key as well as by index.
    /// </summary>
    public class ValueContainerGroupCollection : KeyedCollection<string, ValueContainerGroup>, IDisposable
    {
        /// <summary>
        /// Override - Keyed Collection need to override this function and return the Key of the type, this would be used whilke doing a lookup..
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override string GetKeyForItem(ValueContainerGroup item)
        {
            return item.Name;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposable)
        {
            // Groups are disposed, then cleared, so their containers are disposed with them.
            if (Items != null)
            {
                var itemEnumerator = GetEnumerator();
                if (itemEnumerator != null)
                {
                    while (itemEnumerator.MoveNext())
                    {
                        var currentItem = itemEnumerator.Current as ValueContainerGroup;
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
