/*
 * Element definition whose constructor sets TypeOf to statusItems and nothing else.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
   [Serializable]
   public class statusItemsDefinition : ElementDefinition
   {
      public statusItemsDefinition() {
         TypeOf = "statusItems";
      }
   }
}
