using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// A grid column whose XML attribute names are capitalised, unlike most here; Width is zero
    /// when absent.
    /// </summary>
    [Serializable]
    public class ProLinkColumnDefinition : ElementDefinition
    {
        /// <summary>
        /// Gets or sets the width of the Cloumn.
        /// </summary>
        /// <value>The width.</value>
        [ConfigXMLField("Width")]
        public int Width { get; set; }
        /// <summary>
        /// Gets or sets the header of the Cloumn.
        /// </summary>
        [ConfigXMLField("Header")]
        public string Header { get; set; }

        /// <summary>
        /// Gets or sets the property name of the Cloumn.
        /// </summary>
        [ConfigXMLField("PropertyName")]
        public string PropertyName { get; set; }

        /// <summary>
        /// Gets or sets the name of the Group the column belongs to.
        /// </summary>
        [ConfigXMLField("GroupName")]
        public string GroupName { get; set; }
    }
}
