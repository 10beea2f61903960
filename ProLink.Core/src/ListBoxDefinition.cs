/*
 * A serializable ContainerDefinition subclass with no members of its own; only its type differs.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class ListBoxDefinition : ContainerDefinition
    { 
    }
}
