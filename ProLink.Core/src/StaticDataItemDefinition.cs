/*
 * Memberless subtype of NDDADataItemDefinition, told apart only by its type.
 */
using System;

namespace ProLink.Core
{
   [Serializable]
   public class StaticDataItemDefinition : NDDADataItemDefinition
   {
   }
}
