using ProLink.Core.Configuration;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// Item Value Definition
    /// </summary>
    [Serializable]
    public class ItemValueDefinition : ElementDefinition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ItemValueDefinition"/> class.
        /// </summary>
        public ItemValueDefinition():base()
        {
            // Starts false, so an item without the isWellIndex attribute is not a well index; the
            // sensor and duplicate data stay null until set.
            this.IsWellIndex = false;
        }

        /// <summary>
        /// Gets or sets the sensor1 data.
        /// </summary>
        /// <value>The sensor1 data.</value>
        [ConfigXMLField("sensor1Data")]
        public string Sensor1Data { get; set; }
        /// <summary>
        /// Gets or sets the sensor2 data.
        /// </summary>
        /// <value>The sensor2 data.</value>
        [ConfigXMLField("sensor2Data")]
        public string Sensor2Data { get; set; }
        /// <summary>
        /// Gets or sets the duplicate data.
        /// </summary>
        /// <value>The duplicate data.</value>
        [ConfigXMLField("duplicateData")]
        public string DuplicateData { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether this instance is well index.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is well index; otherwise, <c>false</c>.
        /// </value>
        [ConfigXMLField("isWellIndex")]
        public bool IsWellIndex { get; set; }

    }
}
