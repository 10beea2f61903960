#region Using
using System.Collections.ObjectModel;
#endregion

namespace ProLink.Core
{
    public class OperationCollection : KeyedCollection<string, IOperation>, System.IDisposable
    {
        /// <summary>
        /// Operations are keyed by Name, so names must be unique and non-null.
        /// </summary>
        protected override string GetKeyForItem( IOperation item )
        {
            return item.Name;
        }

        #region IDisposable Members

        /// <summary>
        /// Dispose(bool disposing) executes in two distinct scenarios.
        /// If disposing equals true, the method has been called directly
        /// or indirectly by a user's code. Managed and unmanaged resources
        /// can be disposed.
        /// </summary>
        public void Dispose()
        {
            Dispose( true );
            System.GC.SuppressFinalize( this );
        }

        /// <summary>
        /// Dispose the object.
        /// </summary>
        /// <param name="disposable">should dispose</param>
        protected virtual void Dispose(bool disposable)
	    {
            if (disposable)
            {
                // Every operation is disposed before the collection is cleared, so operations must
                // not be reused afterwards.
                foreach (IOperation item in this)
                {
                    if (item != null)
                        item.Dispose();
                }
                Clear();
            }
	    }

        #endregion
    }
}
