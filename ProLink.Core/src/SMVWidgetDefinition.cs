/*
 * A WidgetDefinition subtype with only an empty constructor, adding no settings.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class SMVWidgetDefinition : WidgetDefinition
    {
        public SMVWidgetDefinition()
        {

        }
    }
}
