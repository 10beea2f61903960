/*
 * A serializable ElementDefinition subclass with no members; the ExecuteOperation and PublishState
 * definitions derive from it.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class OperationalDefinition : ElementDefinition
    {
    }
}
