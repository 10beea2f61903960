/*
 * A button definition adding an ImageSource string; it inherits every ButtonDefinition default.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class ImageDefinition : ButtonDefinition
    {
        [ConfigXMLField("imageSource")]
        public string ImageSource { get; set; }

    }
}
