using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// Defines a hot spot
    /// </summary>
    [System.Serializable]
    public class HotSpotDefinition : ElementDefinition
    {
        #region Attributes
        /// <summary>
        /// Highlight color
        /// </summary>
        [ConfigXMLField("color")]
        public string Color { get; set; }

        /// <summary>
        /// Tool tip to display
        /// </summary>
        [ConfigXMLField("title")]
        public string Title { get; set; }

        /// <summary>
        /// Image to display
        /// </summary>
        [ConfigXMLField("display")]
        public string Display { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        [ConfigXMLField("id")]
        public string ID { get; set; }

        /// <summary>
        /// X Axis Value1
        /// </summary>
        [ConfigXMLField("x1")]
        public string X1 { get; set; }

        /// <summary>
        /// X Axis Value2
        /// </summary>
        [ConfigXMLField("x2")]
        public string X2 { get; set; }

        /// <summary>
        /// Y Axis Value1
        /// </summary>
        [ConfigXMLField("y1")]
        public string Y1 { get; set; }

        /// <summary>
        /// Y Axis Value2
        /// </summary>
        [ConfigXMLField("y2")]
        public string Y2 { get; set; }
        #endregion
    }
}
