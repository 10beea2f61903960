/*
 * Extends SelectDefinition with label and combo margins, a regular-expression pattern, font
 * weight, text colour and an IsEditable flag. All of them are stored as given, with no parsing or
 * validation here.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class EditableLineSelectDefinition : SelectDefinition
    {
        public EditableLineSelectDefinition()
        {
            
        }

        [ConfigXMLField("labelMargin")]
        public string LabelMargin { get; set; }

        [ConfigXMLField("comboMargin")]
        public string ComboMargin { get; set; }

        /// <summary>
        /// Kept as a raw string; nothing in this class compiles or checks the pattern.
        /// </summary>
        [ConfigXMLField("regExPattern")]
        public string RegExPattern { get; set; }
        [ConfigXMLField("fontWeight")]
        public string FontWeight { get; set; }
        [ConfigXMLField("isEditable")]
        public bool IsEditable { get; set; }
        [ConfigXMLField("textColor")]
        public string TextColor { get; set; }

    }
}
