/*
 * Control container definition whose constructor does no work.
 */
using System;

namespace ProLink.Core
{
   [Serializable]
   public class GroupBoxDefinition : ControlContainerDefinition
   {
      public GroupBoxDefinition() {
         
      }
      
   }
}
