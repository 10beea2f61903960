/*
 * Configuration for a status box control. The status, image, background and action source are
 * strings bound to XML attributes, and height and width are integers.
 */
using System;
using ProLink.Core.Configuration;
using ProLink.Core.Util;

namespace ProLink.Core
{
    /// <summary>
    /// Configuration definition for Status box.
    /// </summary>
    [Serializable]
    public class StatusBoxDefinition : ControlDefinition
    {
        /// <summary>
        /// Leaves every property at its default: the strings are null, and Height and Width are
        /// zero.
        /// </summary>
        public StatusBoxDefinition()
        {

        }

        [ConfigXMLField("status")]
        public string Status { get; set; }

        [ConfigXMLField("imageSource")]
        public string ImageSource { get; set; }

        [ConfigXMLField("background")]
        public string Background { get; set; }

        [ConfigXMLField("height")]
        public int Height { get; set; }

        [ConfigXMLField("width")]
        public int Width { get; set; }

        [ConfigXMLField("actionSource")]
        public string ActionSource { get; set; }
    }
}
