/*
 * Extends ButtonDefinition with an image source and an image size, each tagged with its
 * ConfigXMLField key.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class ButtonImageDefinition : ButtonDefinition
    {
        public ButtonImageDefinition()
        {
        }

        /// <summary>
        /// Height and width both start at 50 unless something assigns them. The setters store any
        /// value unchecked, including zero or negatives.
        /// </summary>
        private int _imageHeight = 50;
        private int _imageWidth = 50;

        [ConfigXMLField("imageSource")]
        public string ImageSource { get; set; }

        [ConfigXMLField("imageHeight")]
        public int ImageHeight {
            get { return _imageHeight; }
            set { this._imageHeight = value; }
        }

        [ConfigXMLField("imageWidth")]
        public int ImageWidth 
        {
            get { return _imageWidth; } 
            set { this._imageWidth = value; } 
        }
    }
}
