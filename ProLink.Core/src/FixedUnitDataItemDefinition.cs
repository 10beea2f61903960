/*
 * Data item definition whose Source is Screen rather than Device.
 */
using System;

namespace ProLink.Core
{
   [Serializable]
   public class FixedUnitDataItemDefinition : DataItemDefinition
   {
      public FixedUnitDataItemDefinition() {
         this.Source = "Screen";
      }
   }
}
