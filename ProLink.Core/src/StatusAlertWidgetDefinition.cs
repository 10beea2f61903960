using ProLink.Core.Configuration;
using System;
using System.Xml.Serialization;

namespace ProLink.Core
{
    /// <summary>
    /// STatus Alert Widget Definition
    /// </summary>
    [Serializable]
    public class StatusAlertWidgetDefinition : WidgetDefinition
    {

    }
}
