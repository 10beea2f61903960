/*
 * A ControlDefinition that adds only a HeaderLabel string under the headerLabel key.
 */
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    public class DataGridColumnDefinition : ControlDefinition
    {
        [ConfigXMLField("headerLabel")]
        public string HeaderLabel { get; set; }
    }
}
