/*
 * Enum data item definition that sets TypeOf to PVUnitDataItem and turns UpdateOnWrite on.
 */
using System;

namespace ProLink.Core
{
   [Serializable]
   public class PVUnitDataItemDefinition : EnumDataItemDefinition
   {
      public PVUnitDataItemDefinition()
      {
         this.TypeOf = "PVUnitDataItem";
         this.UpdateOnWrite = true;
      }
   }
}
