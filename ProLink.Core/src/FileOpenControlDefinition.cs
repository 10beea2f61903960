/*
 * A button definition whose own Action auto-property hides the inherited one and lacks its Name
 * fallback.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{

    [Serializable]
    public class FileOpenControlDefinition : ButtonDefinition
    {
        [ConfigXMLField("action")]
        public string Action { get; set; }
    }
}
