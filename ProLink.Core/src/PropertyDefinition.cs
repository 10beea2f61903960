using ProLink.Core.Configuration;
using System;
using System.Xml.Serialization;
using ProLink.Core.Util;

namespace ProLink.Core
{
    /// <summary>
    /// Property Element Definition 
    /// </summary>
    [Serializable]
    public class PropertyDefinition : ElementDefinition
    {
        /// <summary>
        /// -1 means no index was assigned.
        /// </summary>
        private int _Index = -1;
        
        /// <summary>
        /// Gets/ sets the index.
        /// </summary>
        /// <value>The index.</value>
        [ConfigXMLField("index")]
        public int Index
        {
            get { return _Index; }
            set { _Index = value; }
        }
    }
}
