/*
 * Element definition stamping TypeOf as statusItem; not the capitalised StatusItemDefinition.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
   [Serializable]
   public class statusItemDefinition : ElementDefinition
   {
      public statusItemDefinition() {
         TypeOf = "statusItem";
      }

   }
}
