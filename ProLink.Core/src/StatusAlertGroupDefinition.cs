using ProLink.Core.Configuration;
using System;
using System.Xml.Serialization;

namespace ProLink.Core
{
    /// <summary>
    /// STatus Alert Group Definition
    /// </summary>
    [Serializable]
    public class StatusAlertGroupDefinition : ElementDefinition
    {
    }
}
