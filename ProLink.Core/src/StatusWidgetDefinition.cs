/*
 * Adds a template type, read from the templateType field, to the widget definition; it stays null
 * until set.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
   [Serializable]
   public class StatusWidgetDefinition : WidgetDefinition
   {

      string _templateType;

      [ConfigXMLField("templateType")]
      public string TemplateType {
         get { return _templateType; }
         set { _templateType = value; }
      }
   }
}
