/*
 * A control definition holding a NavigateUrl string and an IsLocal flag that is false unless
 * configured.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class ProLinkHyperLinkDefinition : ControlDefinition
    {
        [ConfigXMLField("navigateUrl")]
        public string NavigateUrl { get; set; }

        [ConfigXMLField("isLocal")]
        public bool IsLocal { get; set; }

    }
}
