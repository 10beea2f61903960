/*
 * Declares two empty definition types that inherit every data item definition setting unchanged.
 */
using System;
using ProLink.Core.Util;

namespace ProLink.Core
{
   [Serializable]
   public class WidgetMediatorsDefinition : DataItemDefinition
   {
          
   }

   [Serializable]
   public class WidgetMediatorDefinition : DataItemDefinition
   {
   }
}
