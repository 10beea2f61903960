using System;
using ProLink.Core.DataItem;
using ProLink.Core.Util;
using ProLink.Core.DeviceModel;

namespace ProLink.Core
{
   [Serializable]
   public class EventDefinition: DataItemDefinition
   {
   }
}
