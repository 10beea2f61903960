/*
 * Unit data item definition that sets TypeOf to SpecialViscosityUnitDataItem and UpdateOnWrite to
 * true.
 */
using System;

namespace ProLink.Core
{
   [Serializable]
   public class SpecialViscosityUnitDataItemDefinition: UnitDataItemDefinition
   {
      public SpecialViscosityUnitDataItemDefinition() {
         this.TypeOf = "SpecialViscosityUnitDataItem";
         this.UpdateOnWrite = true;
      }
   }
}
