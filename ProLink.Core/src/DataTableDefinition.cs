namespace ProLink.Core
{
    using System;
    using ProLink.Core.Configuration;

    /// <summary>
    /// The autoWrite attribute for the whole table; left unset in XML it stays false.
    /// </summary>
    [Serializable]
    public class DataTableDefinition : ControlDefinition
    {
        /// <summary>
        /// A Boolean value that indicates whether the DataTable automatically 
        /// synchronizes its value to a data item when a change occurs.
        /// </summary>
        /// <value><c>true</c> if [auto write]; otherwise, <c>false</c>.</value>
        [ConfigXMLField("autoWrite")]
        public bool AutoWrite { get { return _autoWrite; } set { _autoWrite = value; } }
        private bool _autoWrite = false;

        [ConfigXMLField("margin")]
        public string Margin { get; set; }
    }
}
