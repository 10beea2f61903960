using System;
using ProLink.Core.Util;
using ProLink.Core.DeviceModel;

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
