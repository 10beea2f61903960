using ProLink.Core.Configuration;
using System;
using System.Xml.Serialization;

namespace ProLink.Core
{
    /// <summary>
    /// Status Alert Groups Definition
    /// </summary>
    [Serializable]
    public class StatusAlertGroupsDefinition : ElementDefinition
    {

    }
}
