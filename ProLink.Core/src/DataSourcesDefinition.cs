/*
 * A serializable ElementDefinition subclass with no members of its own; it adds only a distinct
 * type.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class DataSourcesDefinition : ElementDefinition
    {
       
    }
}
