/*
 * Holds the image names a wave image control shows for true and false, read from onTrueImage and
 * onFalseImage.
 */
using System;
using ProLink.Core.Configuration;
namespace ProLink.Core
{
    [System.Serializable]
    public class WaveImageDefinition: WaveControlDefinition
    {
        #region Attribute
        /// <summary>
        /// Both fields are null until their attributes are set, so a missing image reads null, not
        /// "".
        /// </summary>
        private string _trueImage;
        private string _falseImage;
        [ConfigXMLField("onTrueImage")]
        public string TrueImage
        {
            get { return _trueImage; }
            set { _trueImage = value; }
        }

        
        [ConfigXMLField("onFalseImage")]
        public string FalseImage
        {
            get { return _falseImage; }
            set { _falseImage = value; }
        }

        #endregion  Attribute
    }
}
