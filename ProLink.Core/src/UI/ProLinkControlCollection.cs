/*
 * Keyed list of UI controls indexed by the Name of each control's Definition, whose disposal
 * disposes the controls it holds.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;

namespace ProLink.Core.UI
{
    public class ProLinkControlCollection : KeyedCollection<string, IProLinkControl>, IDisposable
    {
        /// <summary>
        /// Each control needs a non-null Definition when it is added, since the Definition's name
        /// becomes the key.
        /// </summary>
        protected override string GetKeyForItem(IProLinkControl item)
        {
            return item.Definition.Name;
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposable)
        {
            if (disposable)
            {
                IEnumerator enumerator = GetEnumerator();
                if (enumerator != null)
                {
                    while (enumerator.MoveNext())
                    {
                        IProLinkControl control = enumerator.Current as IProLinkControl;

                        // Controls without a Definition are skipped; disposed controls stay in the
                        // collection.
                        if (control != null && control.Definition != null)
                        {
                            control.Dispose();
                        }
                    }
                }
            }
        }

        #endregion IDisposable Members
    }
}
