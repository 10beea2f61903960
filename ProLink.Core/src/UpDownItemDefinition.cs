using ProLink.Core.Configuration;
using System;


namespace ProLink.Core
{
    /// <summary>
    /// Address is stored as text with no numeric check here; IsCoil is typed bool, unlike the
    /// string IsCoil on UpDownGroupDefinition.
    /// </summary>
    [Serializable]
    /// <summary>
    /// UpDownItem of config element
    /// </summary>
    public class UpDownItemDefinition : ElementDefinition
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
        public bool IsCoil { get; set; }
    }
}
