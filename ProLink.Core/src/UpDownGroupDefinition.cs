using ProLink.Core.Configuration;
using System;


namespace ProLink.Core
{
    /// <summary>
    /// IsCoil is a string here, while UpDownItemDefinition holds it as bool, so the attribute text
    /// is kept unparsed.
    /// </summary>
    [Serializable]
    public class UpDownGroupDefinition : ElementDefinition
    {
        /// <summary>
        /// Gets or sets the device ID.
        /// </summary>
        [ConfigXMLField("deviceIDName")]
        public string DeviceIDName { get; set; }

        /// <summary>
        /// Gets or Sets the Address of Interger Type
        /// </summary>
        [ConfigXMLField("address")]
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is coil.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is coil; otherwise, <c>false</c>.
        /// </value>
        [ConfigXMLField("isCoil")]
        public string IsCoil { get; set; }
    }
}
