/*
 * A serializable ElementDefinition subclass with no members of its own.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class VersionDefinition : ElementDefinition
    { 
    }
}
