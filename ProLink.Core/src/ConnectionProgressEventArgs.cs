/*
 * Event arguments that carry a single typed value, fixed at construction and readable only through
 * Data.
 */
#region Using
using System;
#endregion

namespace ProLink.Core
{
    public class ConnectionProgressEventArgs<T> : EventArgs
    {
        public ConnectionProgressEventArgs(T data)
        {
            _data = data;
        }

        public T Data
        {
            get { return _data; }
        }

        private readonly T _data;
    }
}
