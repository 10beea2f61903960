/*
 * Keeps widget mediators keyed by their Name, so a lookup by name is direct, and adding a second
 * mediator with the same name throws, as KeyedCollection does. Disposing the collection disposes
 * each non-null mediator and then empties the collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ProLink.Core.Client
{
    public class MediatorCollection : KeyedCollection<string, IWidgetMediator>, IDisposable
    {
        protected override string GetKeyForItem(IWidgetMediator item)
        {
            return item.Name;
        }

        #region IDisposable members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this); 
        }
        protected virtual void Dispose(bool disposable)
        {

            // Runs only for an explicit Dispose; with false, nothing is released.
            if (disposable)
            {
                IEnumerator<IWidgetMediator> widgetEnumerator = GetEnumerator();
                while (widgetEnumerator.MoveNext())
                {
                    IWidgetMediator widget = widgetEnumerator.Current;
                    if (widget != null)
                    {
                        widget.Dispose();
                    }
                }
                this.Clear();
            }
          
        }
        #endregion
    }
}
