/*
 * A control definition whose constructor sets TypeOf to "ProLinkTextBlock" after the base
 * constructor runs.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class ProLinkTextBlockDefinition : ControlDefinition
    {
        public ProLinkTextBlockDefinition()
            : base()
        {
            TypeOf = "ProLinkTextBlock";
        }
    }
}
