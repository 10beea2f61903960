using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ProLink.Core.Common.Util
{
    /// <summary>
    /// Binary min-heap stored in a list: Dequeue returns the smallest item by CompareTo. Items that
    /// compare equal do not come out in insertion order.
    /// </summary>
    public class PriorityQueue<T> where T : IComparable<T>
    {
        #region Members

        private readonly List<T> _Data;
        private readonly object _Lock;

        #endregion

        #region Constructors

        public PriorityQueue()
        {
            _Data = new List<T>();
            _Lock = new object();
        }

        #endregion

        #region System.Object methods

        /// <summary>
        /// Items are listed in heap array order, not in priority order.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append(string.Format("count = {0} ", _Data.Count));
            for (var i = 0; i < _Data.Count; i++)
            {
                sb.Append(_Data[i].ToString());
                sb.Append(" ");
            }

            return sb.ToString();
        }


        #region Methods

        /// <summary>
        /// Sift-up, O(log n). The parent of index i is (i - 1) / 2, e.g. index 5 has parent 2 and
        /// index 2 has parent 0.
        /// </summary>
        public void Enqueue(T item)
        {
            lock (_Lock)
            {
                _Data.Add(item);

                for (int ci = _Data.Count - 1; ci > 0;)
                {
                    int pi = (ci - 1)/2; // parent index
                    if (_Data[ci].CompareTo(_Data[pi]) >= 0) break; // child item is larger than (or equal) parent so we're done  

                    var tmp = _Data[ci];
                    _Data[ci] = _Data[pi];
                    _Data[pi] = tmp;
                    ci = pi;
                }
            }
        }

        /// <summary>
        /// Gives default(T) on an empty queue (the device's reader thread and Stop both dequeue, and
        /// both skip a null request). The last item moves to the root and sinks toward the smaller
        /// child until neither child is smaller.
        /// </summary>
        public T Dequeue()
        {
            T firstItem = default(T);
            lock (_Lock)
            {
                if (_Data.Count == 0)
                    return firstItem;
                int li = _Data.Count - 1; // last index (before removal)
                firstItem = _Data[0]; // fetch the first value  
                // With a single item this is a self-assignment, and the removal below leaves the
                // queue empty. li then becomes -1, so the loop exits at once.
                _Data[0] = _Data[li];
                _Data.RemoveAt(li);

                --li; // last index (after removal)  

                int pi = 0; // parent index; start at the top  
                while (true)
                {
                    int ci = pi*2 + 1; // left child index of parent  
                    if (ci > li) break; // no children so done  

                    int rc = ci + 1; // right child  
                    if (rc <= li && _Data[rc].CompareTo(_Data[ci]) < 0) // if there is a rc (ci + 1), and it is smaller than left child, use the rc instead  
                        ci = rc;

                    if (_Data[pi].CompareTo(_Data[ci]) <= 0) break; // parent is smaller than (or equal to) smallest child so done  

                    var tmp = _Data[pi];
                    _Data[pi] = _Data[ci];
                    _Data[ci] = tmp; // swap parent and child  
                    pi = ci;
                }
            }
            return firstItem;
        }

        /// <summary>
        /// Returns the smallest item without removing it. Throws on an empty queue.
        /// </summary>
        public T Peek()
        {
            T frontItem = default(T);
            lock (_Lock) 
            {
                // assumes pq is not empty; up to calling code
                frontItem = _Data[0];
            }
            return frontItem;
        }


        #endregion

        #region Properties

        public int Count
        {
            get { return _Data.Count; }
        }

        public bool IsEmpty
        {
            get { return _Data.Count == 0; }
        }

        #endregion

        /// <summary>
        /// This function is for testing only.
        /// </summary>
        public bool IsConsistent()
        {
            // is the heap property true for all data?

            if (_Data.Count == 0) return true;
            int li = _Data.Count - 1; // last index
            // Each parent must compare no greater than both of its children, at 2i+1 and 2i+2.
            for (var pi = 0; pi < _Data.Count; ++pi)
            {
                // each parent index  
                int lci = 2*pi + 1; // left child index  
                int rci = 2*pi + 2; // right child index  

                if (lci <= li)
                {
                    if (_Data[pi].CompareTo(_Data[lci]) > 0) return false; // if lc exists and it's greater than parent then bad.  
                }

                if (rci <= li)
                {
                    if (_Data[pi].CompareTo(_Data[rci]) > 0) return false; // check the right child too.  
                }
            }
            return true; // passed all checks  
        } // IsConsistent  

        #endregion
    }
}
