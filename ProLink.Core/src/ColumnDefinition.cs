using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// A Vertical section in a <see cref="RowDefinition"/>
    /// </summary>
    [Serializable]
    public class ColumnDefinition : ElementDefinition
    {

        /// <summary>
        /// Gets or sets the width of the vertical slice.
        /// </summary>
        /// <value>The width.</value>
        [ConfigXMLField("width")]
        public int Width { get; set; }

        /// <summary>
        /// A column is 200 wide unless the XML gives a width.
        /// </summary>
        public ColumnDefinition()
        {
            Width = 200;
        }
    } 
}
