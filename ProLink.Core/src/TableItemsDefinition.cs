using System;
using System.Resources;

namespace ProLink.Core
{
    /// <summary>
    /// Table Items Definition Class
    /// </summary>
    [Serializable]
    public class TableItemsDefinition : ProLink.Core.Configuration.ElementDefinition
    {
        /// <summary>
        /// Gets or sets the Version Value.
        /// </summary>
        /// <value>
        /// Checking the Version.
        /// </value>

        [ProLink.Core.Configuration.ConfigXMLField("VersionValue")]
        
        public string versionvalue { get; set; }
    }
}
