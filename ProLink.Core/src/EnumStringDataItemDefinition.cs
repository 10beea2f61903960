/*
 * Enum data item definition whose constructor sets TypeOf to EnumStringDataItem.
 */
using System;

namespace ProLink.Core
{
   [Serializable]
   public class EnumStringDataItemDefinition : EnumDataItemDefinition
   {
      public EnumStringDataItemDefinition()
      {
         TypeOf = "EnumStringDataItem";
      }
   }
}
