using System;
using ProLink.Core.Configuration;
using ProLink.Core.Util;

namespace ProLink.Core {
    /// <summary>
    /// Extended grid definition with support for auto sized grid cells and 
    /// item containers that span across multiple grid cells.
    /// </summary>
    [Serializable]
    public class GridDefinitionEx : LayoutDefinition {
        /// <summary>
        /// Width of the column split.
        /// Format: "gi=wi" where g is the split index, and i is the width.
        /// * Specify the split index to apply the minimum width to all splits
        /// * Specify "Auto" to indicate that the column width should be calculated during runtime
        /// * Indexes are ZERO based
        /// Example: "0=200, 1=Auto"
        /// </summary>
        [ConfigXMLField("columns")]
        public string Columns { get; set; }

        /// <summary>
        /// Height of the row split.
        /// Format: "gi=hi" where g is the split index, and i is the height.
        /// * Specify "Auto" to indicate that the row height should be calculated during runtime
        /// * Indexes are ZERO based
        /// Example: "*=36, 1=200, 2=Auto"
        /// </summary>
        [ConfigXMLField("rows")]
        public string Rows { get; set; }

        /// <summary>
        /// No default, so MinColumnWidth is null when the minColWidth attribute is absent.
        /// </summary>
        [ConfigXMLField("minColWidth")]
        public string MinColumnWidth { get; set; }

        /// <summary>
        /// Until the columns or rows attribute replaces them, the grid is a single auto-sized
        /// column and a single auto-sized row ("0=Auto").
        /// </summary>
        public GridDefinitionEx() {
            this.Columns = "0=Auto";
            this.Rows = "0=Auto";
        }
        //GridDefinitionEx
    }
}
