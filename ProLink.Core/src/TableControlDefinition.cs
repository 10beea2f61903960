/*
 * A control definition that turns ShowUnit on in its constructor and adds label margin and
 * watermark strings.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class TableControlDefinition : ControlDefinition
    {
        public TableControlDefinition()
        {
            ShowUnit = true;
        }

        [ConfigXMLField("labelMargin")]
        public string LabelMargin { get; set; }

        [ConfigXMLField("waterMark")]
        public string waterMark { get; set; }
    }
}
