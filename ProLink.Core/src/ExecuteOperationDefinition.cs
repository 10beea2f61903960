/*
 * A serializable OperationalDefinition subclass with no members; only the type itself is distinct.
 */
using System;

namespace ProLink.Core
{
    [Serializable]
    public class ExecuteOperationDefinition : OperationalDefinition
    {
    }
}
