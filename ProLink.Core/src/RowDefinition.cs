/*
 * A row element that exposes its ColumnDefinition children as a list, carries an enableIf string,
 * and starts with a height of 100.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// A Row contained in a Grid
    /// </summary>
    [Serializable]
    public class RowDefinition : ElementDefinition
    {
        /// <summary>
        /// Gets a collection of Columns that comprise the Row.
        /// </summary>
        /// <value>The columns.</value>
        public List<ColumnDefinition> Columns
        {
            get
            {
                // Each read builds a new list by filtering Children, so adding to the returned
                // list does not change the row. Subclasses such as TableColumnWidgetDefinition are
                // included.
                var columnDefinitions = new List<ColumnDefinition>();
                var widgetColumnDefinitions = Children.OfType<ColumnDefinition>();
                foreach (ColumnDefinition columnDefinition in widgetColumnDefinitions)
                {
                    columnDefinitions.Add(columnDefinition);
                }
                return columnDefinitions;
            }
        }

        /// <summary>
        /// The field starts empty rather than null, so EnableIf reads null only if it is explicitly
        /// set to null.
        /// </summary>
        private string _enableIf = string.Empty;
        [ConfigXMLField("enableIf")]
        public string EnableIf
        {
            get { return _enableIf; }
            set { _enableIf = value; }
        }

        public RowDefinition()
        {
            // This is assigned after the base constructor runs, so rows start at a height of 100.
            _Height = 100;
        }
    }
}
