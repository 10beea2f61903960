using ProLink.Core.Configuration;
using System;

namespace ProLink.Core
{
    [Serializable]
    /// <summary>
    /// Up/Down Write Item Definition Element 
    /// </summary>
    public class UpDownWriteItemDefinition : ElementDefinition
    {
        /// <summary>
        /// Both value and Range are kept as text; nothing here checks the value against the range.
        /// </summary>
        [ConfigXMLField("value")]
        public string value { get; set; }

        [ConfigXMLField("range")]
        public string Range { get; set; }

        [ConfigXMLField("address")]
        /// <summary>
        /// Gets or Sets the Address of Interger Type
        /// </summary>
        public string Address { get; set; }
    }
}
