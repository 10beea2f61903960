/*
 * A ControlDefinition subtype that adds nothing; LayoutDefinition derives from it.
 */
using System;

namespace ProLink.Core.Configuration
{
    [Serializable]
    public class ContainerDefinition : ControlDefinition
    {
        public ContainerDefinition()
        {
        }


    }
}
