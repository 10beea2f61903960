/*
 * A serializable DataItemDefinition subclass with no members; the type itself is its only
 * addition.
 */
using System;

namespace ProLink.Core
{
    [Serializable]
    public class OperationDefinition : DataItemDefinition
    {
    }
}
