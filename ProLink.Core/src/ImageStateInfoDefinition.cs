/*
 * A control definition holding an image source and a foreground, plus margin and font-weight
 * settings that have built-in defaults.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class ImageStateInfoDefinition : ControlDefinition
    {
        [ConfigXMLField("imageSource")]
        public string ImageSource { get; set; }

        private string _Margin = string.Empty;
        [ConfigXMLField("margin")]
        public string Margin 
        { 
            get
            {
               // Null, empty and whitespace-only margins all read as "5,0,3,0"; any other stored
               // value is returned as is.
               if(string.IsNullOrWhiteSpace(_Margin))
                    return "5,0,3,0";
               return _Margin;
            }
            set
            {
                _Margin = value;
            }
        }



        /// <summary>
        /// This field defaults to "Bold", and the property that exposes it is named dFontWeight.
        /// </summary>
        private string _FontWeight = "Bold";
        [ConfigXMLField("fontWeight")]
        public string dFontWeight 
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

        [ConfigXMLField("foreground")]
        public string Foreground { get; set; }

    }
}
