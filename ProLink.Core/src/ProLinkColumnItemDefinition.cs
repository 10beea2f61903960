using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// One item placed in a grid cell, matched to its column by Header and to its row by RowName.
    /// </summary>
    [Serializable]
    public class ProLinkColumnItemDefinition : ElementDefinition
    {
        /// <summary>
        /// Gets or sets the header of the cloumn to which the item belongs.
        /// </summary>
        [ConfigXMLField("Header")]
        public string Header { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this is Date field.
        /// </summary>
        [ConfigXMLField("IsDateField")]
        public bool IsDateField { get; set; }

        /// <summary>
        /// Gets or sets the property name.
        /// </summary>
        [ConfigXMLField("PropertyName")]
        public string PropertyName { get; set; }

        /// <summary>
        /// Gets or sets Label Text.
        /// </summary>
        [ConfigXMLField("label")]
        public string label { get; set; }

        /// <summary>
        /// Get or sets a value indicating whether this is Unit field.
        /// </summary>
        [ConfigXMLField("IsUnitField")]
        public bool IsUnitField { get; set; }

        /// <summary>
        /// Gets or sets the name of the Row to which the column belongs.
        /// </summary>
        [ConfigXMLField("RowName")]
        public string RowName { get; set; }

        /// <summary>
        /// Gets or sets the DataItem(value, numerator, denominator or status) to display
        /// </summary>
        [ConfigXMLField("DataItem")]
        public string DataItem { get; set; }
    }
}
