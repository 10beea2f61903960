/*
 * Two button definitions. ImageButtonDefinition adds an image source, text, and integer width and
 * height. MCImageButtonDefinition adds only an image source. Both inherit ButtonDefinition's
 * defaults.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{

    [Serializable]
    public class ImageButtonDefinition : ButtonDefinition
    {
        [ConfigXMLField("imageSource")]
        public string ImageSource { get; set; }

        [ConfigXMLField("text")]
        public string Text { get; set; }

        [ConfigXMLField("width")]
        public int Width { get; set; }

        [ConfigXMLField("height")]
        public int Height { get; set; }
    }

    [Serializable]
    public class MCImageButtonDefinition : ButtonDefinition
    {
        [ConfigXMLField("imageSource")]
        public string ImageSource { get; set; }
    }

}
