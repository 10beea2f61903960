/*
 * An empty serializable WidgetDefinition subclass; its type is its only contribution.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class FieldBaselineWidgetDefinition : WidgetDefinition
    {
    }
}
