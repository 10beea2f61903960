/*
 * A button definition that sets TypeOf to "LinkButton" and adds a ShortCutKey string; it keeps
 * ButtonDefinition's other defaults.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class LinkButtonDefinition : ButtonDefinition
    {

        public LinkButtonDefinition()
        {
            TypeOf = "LinkButton";
        }
        [ConfigXMLField("shortCutKey")]
        public string ShortCutKey { get; set; }
    }
}
