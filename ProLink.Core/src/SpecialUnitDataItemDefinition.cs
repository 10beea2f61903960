/*
 * Unit data item definition setting UpdateOnWrite true and leaving TypeOf untouched.
 */
using System;

namespace ProLink.Core
{
   [Serializable]
   public class SpecialUnitDataItemDefinition : UnitDataItemDefinition
   {
      public SpecialUnitDataItemDefinition()
      {
         this.UpdateOnWrite = true;
      }
   }
}
