/*
 * A control definition adding only a Margin string, read from the margin key and null when absent.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class ProLinkDataGridControlDefinition : ControlDefinition
    {
        [ConfigXMLField("margin")]
        public string Margin { get; set; }
    }
}
