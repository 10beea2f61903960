/*
 * A ContainerDefinition subtype with no members of its own. It is the base of the border,
 * carousel, group-expander and flex layout definitions.
 */
using System;

namespace ProLink.Core.Configuration
{
    [Serializable]
    public class LayoutDefinition : ContainerDefinition
    {
        public LayoutDefinition()
        {

        }
    }
}
