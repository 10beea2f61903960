/*
 * Keyed list of configuration elements indexed by each item's Name, so each name appears at most
 * once and lookup by name is direct.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;

namespace ProLink.Core.Configuration
{
    [Serializable]
    public class ConfigurationElementCollection : KeyedCollection<string, IConfigurationElement>, IDisposable
    {
        /// <summary>
        /// The key is read when an item is added; renaming an element while it is held leaves it
        /// under its old key.
        /// </summary>
        protected override string GetKeyForItem(IConfigurationElement item)
        {
            return item.Name;
        }

        /// <summary>
        /// Items that are not ConfigurationElement become null slots, so the array always has Count
        /// entries.
        /// </summary>
        public ConfigurationElement[] ToArray()
        {
            ConfigurationElement[] arrayMembers = new ConfigurationElement[this.Count];

            for (int i = 0; i < this.Count; i++)
            {
                arrayMembers[i] = this.Items[i] as ConfigurationElement;
            }

            return arrayMembers;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes every element in list order, then removes all items.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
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
                ClearItems();
            }
        }

        #endregion IDisposable Members
    }
}
