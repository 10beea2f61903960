using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// Definition Class for Alert Control
    /// </summary>
    [Serializable]
    public class AlertAssignmentDefinition : ControlDefinition
    {
        /// <summary>
        /// Gets or sets the Dependent Lable Text
        /// </summary>
        [ConfigXMLField("dependentLabel")]
        public string DependentLabel { get; set; }

        /// <summary>
        /// Gets or sets the Dependent Description
        /// </summary>
        [ConfigXMLField("dependentDescription")]
        public string DependentDescription { get; set; }
    }
}
