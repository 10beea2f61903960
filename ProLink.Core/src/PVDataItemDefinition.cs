/*
 * Enum data item definition subtype with no members of its own.
 */
using System;

namespace ProLink.Core
{
   [Serializable]
   public class PVDataItemDefinition : EnumDataItemDefinition
   {
   }
}
