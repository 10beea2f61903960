/*
 * Empty subtype of ControlDefinition; GroupBoxDefinition builds on it.
 */
using System;

namespace ProLink.Core
{
   [Serializable]
   public class ControlContainerDefinition : ControlDefinition
   {
   }
}
