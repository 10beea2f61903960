/*
 * Widget definition with a brick size from the brickSize field, set to 20 at construction.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
   [Serializable]
   public class GridWidgetDefinition :  WidgetDefinition
   {
      public GridWidgetDefinition() {
         this.BrickSize = 20;
      }

      [ConfigXMLField("brickSize")]
      public int BrickSize
      {
         get; set;
      }
   }
}
