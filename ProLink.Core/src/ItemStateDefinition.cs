using ProLink.Core.Configuration;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// Item State Definition
    /// </summary>
    [Serializable]
    public class ItemStateDefinition : StateDefinition
    {
       
    }
}
