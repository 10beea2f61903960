/*
 * An ObservableCollection whose change notifications reach each subscriber on a thread it may use.
 * Handlers owned by a DispatcherObject on another thread are run through that object's Dispatcher.
 * All other handlers are called directly on the raising thread.
 */
namespace ProLink.Core
{
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows.Threading;

    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
        #region Protected Methods
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Marks the collection busy while handlers run so reentrant edits can be detected; the
            // using lifts the mark even if a handler throws.
            using (this.BlockReentrancy())
            {
                NotifyCollectionChangedEventHandler eventHandler = this.CollectionChanged;
                // No subscribers means there is nothing to deliver.
                if (eventHandler == null)
                {
                    return;
                }

                // Walk thru invocation list
                var delegates = eventHandler.GetInvocationList();
                foreach (var d in delegates.OfType<NotifyCollectionChangedEventHandler>())
                {
                    var dispatcherObject = d.Target as DispatcherObject;
                    if (dispatcherObject != null && !dispatcherObject.CheckAccess())
                    {
                        // If the subscriber is a DispatcherObject and different thread
                        dispatcherObject.Dispatcher.Invoke(DispatcherPriority.DataBind, d, this, e);
                    }
                    else
                    {
                        // Execute handler as is
                        d(this, e);
                    }
                }
            }
        }
        #endregion Protected Methods
    }
}
