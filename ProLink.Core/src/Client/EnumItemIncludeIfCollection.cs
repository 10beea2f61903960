/*
 * Wraps a list of enum items and, when disposed, disposes each non-null item in it.
 */
using System;
using System.Collections.Generic;

namespace ProLink.Core.Client
{
    public class EnumItemIncludeIfCollection : IDisposable
    {
        public List<EnumItem> LstEnumItem { get; set; }

        public EnumItemIncludeIfCollection()
        {
            // The list starts empty and can be replaced through the setter, even with null, which
            // Dispose tolerates.
            LstEnumItem = new List<EnumItem>();
        }

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (LstEnumItem != null)
                {
                    // Items are disposed in place and are not removed, so the list still holds
                    // disposed items after Dispose returns.
                    List<EnumItem>.Enumerator enumerator = LstEnumItem.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        if (enumerator.Current != null)
                        {
                            EnumItem item = enumerator.Current;
                            if (item != null)
                                item.Dispose();
                        }
                    }
                }
            }
        }

        #endregion Dispose
    }
}
