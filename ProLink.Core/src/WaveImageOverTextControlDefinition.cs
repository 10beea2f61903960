/*
 * Holds the settings of a wave control that draws an image over text, with one set for the true
 * state and one for the false state. Each set has a main image, a prefix image, a suffix image and
 * a label, all read from XML attributes. WaveStatusDefinition derives from this class and inherits
 * all of them.
 */
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [System.Serializable]
    public class WaveImageOverTextControlDefinition : WaveControlDefinition
    {
        #region Attribute
        /// <summary>
        /// None of the eight fields has an initializer, so every image and label not in
        /// configuration reads null.
        /// </summary>
        private string _trueImage;
        private string _truePrefixImage;
        private string _trueSufixImage;
        private string _falseImage;
        private string _falsePrefixImage;
        private string _falseSufixImage;
        private string _falseLabel;
        private string _trueLabel;

        [ConfigXMLField("onTrueImage")]
        public string TrueImage
        {
            get { return _trueImage; }
            set { _trueImage = value; }
        }

        [ConfigXMLField("onTruePrefixImage")]
        public string TruePrefixImage
        {
            get { return _truePrefixImage; }
            set { _truePrefixImage = value; }
        }

        /// <summary>
        /// The attribute name uses the spelling "Sufix", as the property does, and so does
        /// onFalseSufixImage below.
        /// </summary>
        [ConfigXMLField("onTrueSufixImage")]
        public string TrueSufixImage
        {
            get { return _trueSufixImage; }
            set { _trueSufixImage = value; }
        }

        [ConfigXMLField("onFalseImage")]
        public string FalseImage
        {
            get { return _falseImage; }
            set { _falseImage = value; }
        }

        [ConfigXMLField("onFalsePrefixImage")]
        public string FalsePrefixImage
        {
            get { return _falsePrefixImage; }
            set { _falsePrefixImage = value; }
        }

        [ConfigXMLField("onFalseSufixImage")]
        public string FalseSufixImage
        {
            get { return _falseSufixImage; }
            set { _falseSufixImage = value; }
        }

        /// <summary>
        /// The labels have their own attributes, separate from the image attributes, so a state may
        /// have a label without an image.
        /// </summary>
        [ConfigXMLField("onFalseLabel")]
        public string FalseLabel
        {
            get { return _falseLabel; }
            set { _falseLabel = value; }
        }

        [ConfigXMLField("onTrueLabel")]
        public string TrueLabel
        {
            get { return _trueLabel; }
            set { _trueLabel = value; }
        }

        #endregion Attribute
    }


}
