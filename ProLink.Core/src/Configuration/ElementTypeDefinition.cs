/*
 * Element definition plus TargetType, which is loaded from Type when the section is read.
 */
using System;

namespace ProLink.Core.Configuration
{
    [Serializable]
    public class ElementTypeDefinition : ElementDefinition
    {
        public Type TargetType { get; set; }
    }
}
