#region Using
using System;
using System.Collections.Generic;
using ProLink.Core.Util;
#endregion

namespace ProLink.Core
{
    /// <summary>
    /// DiagnosticInfo collection 
    /// </summary>
    public class DiagnosticInfoCollection : List<DiagnosticInfo>, ICloneable
    {
        #region Constructor

        /// <summary>
        /// Default Constructor
        /// </summary>
        public DiagnosticInfoCollection()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="collection">Existing collection</param>
        public DiagnosticInfoCollection( IEnumerable<DiagnosticInfo> collection )
            : base( collection )
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="capacity">size of the collection</param>
        public DiagnosticInfoCollection( int capacity )
            : base( capacity )
        {
        }

        /// <summary>
        /// Implements the C# compiler defined conversion
        /// </summary>
        /// <param name="values">DiagnosticInfo Array</param>
        /// <returns>DiagnosticInfo collection</returns>
        public static implicit operator DiagnosticInfoCollection( DiagnosticInfo[] values )
        {
            // Throws on a null array, so the conversion never produces null.
            Guard.ArgumentNotNull( values, "values" );
            return ToDiagnosticInfoCollection( values );
        }

        /// <summary>
        /// Convert an array of DiagnosticInfo to a collection.
        /// </summary>
        /// <param name="values">array of DiagnosticInfo objects</param>
        /// <returns>
        /// DiagnosticInfoCollection or null
        /// </returns>
        public static DiagnosticInfoCollection ToDiagnosticInfoCollection( DiagnosticInfo[] values )
        {
            // The guard already throws on null, so the fallback to an empty collection is not
            // reached.
            Guard.ArgumentNotNull( values, "values" );
            if (values != null)
                return new DiagnosticInfoCollection( values );
            return new DiagnosticInfoCollection();
        }


        #endregion

        #region ICloneable Members

        /// <summary>
        /// Create a new copy of the collection.
        /// </summary>
        /// <returns>
        /// A shallowcopy.
        /// </returns>
        public object Clone()
        {
            // The DiagnosticInfo items are shared between the copy and the original. Only the list
            // itself is new.
            return new DiagnosticInfoCollection( this );
        }

        #endregion
    }
}
