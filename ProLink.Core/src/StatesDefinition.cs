using ProLink.Core.Configuration;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// States Definition
    /// </summary>
    [Serializable]
    public class StatesDefinition : ElementDefinition
    {
    }

}
