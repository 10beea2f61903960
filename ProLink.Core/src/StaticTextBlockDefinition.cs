/*
 * Holds text formatting and sizing settings for a static text control, each in a backing field
 * behind a ConfigXMLField property. The constructor seeds the weight "Normal" and the alignment
 * "Left". Field width falls back to "600" when blank, and setWidth starts true. TimerDefinition
 * inherits all of these.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class StaticTextBlockDefinition : ControlDefinition
    {
        public StaticTextBlockDefinition()
        {
            // These fields are assigned in the constructor even though they are declared below it;
            // configured values can later overwrite them.
            _FontWeight = "Normal";
            _TextAlignment = "Left";
        }
        [ConfigXMLField("fontWeight")]
        public string FontWeight
        {
            get
            {
                return _FontWeight;
            }
            set
            {
                _FontWeight = value;
            }
        }

        private string _FontWeight;
        private string _FieldWidth;
        private string _TextAlignment;
        /// <summary>
        /// This field starts empty rather than null, and its getter has no fallback.
        /// </summary>
        private string _MaxFieldWidth = string.Empty;
        /// <summary>
        /// FontSize, FontColor and IsItalic have no defaults, so they read 0, null and false unless
        /// configured.
        /// </summary>
        private int _FontSize;
        private string _FontColor;
        private bool _IsItalic;
        /// <summary>
        /// Use of the explicit width is on unless the setWidth key turns it off.
        /// </summary>
        private bool _setWidth = true;


        [ConfigXMLField("fieldWidth")]
        public string FieldWidth
        {
            get
            {
                // Null, empty and whitespace-only values all read as "600", so FieldWidth never
                // returns a blank value. Any other string, such as "350", is returned as is.
                if (string.IsNullOrWhiteSpace(_FieldWidth))
                {
                    return "600";
                }
                return _FieldWidth;
            }
            set
            {
                _FieldWidth = value;
            }
        }

        [ConfigXMLField("maxfieldWidth")]
        public string MaxFieldWidth
        {
            get
            {
                return _MaxFieldWidth;
            }
            set
            {
                _MaxFieldWidth = value;
            }
        }


        [ConfigXMLField("textAlignment")]
        public string TextAlignment
        {
            get
            {
                return _TextAlignment;
            }
            set
            {
                _TextAlignment = value;
            }
        }

        [ConfigXMLField("fontSize")]
        public int FontSize
        {
            get
            {
                return _FontSize;
            }
            set
            {
                _FontSize = value;
            }
        }

        [ConfigXMLField("fontColor")]
        public string FontColor
        {
            get
            {
                return _FontColor;
            }
            set
            {
                _FontColor = value;
            }
        }

        [ConfigXMLField("isItalic")]
        public bool IsItalic
        {
            get
            {
                return _IsItalic;
            }
            set
            {
                _IsItalic = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the explicit text Width of the widget should be used.
        /// </summary>
        [ConfigXMLField("setWidth")]
        public bool SetWidth
        {
            get { return _setWidth; }
            set { _setWidth = value; }
        }

    }
}
