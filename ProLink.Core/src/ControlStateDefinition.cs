using ProLink.Core.Configuration;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// Control State Definition
    /// </summary>
    [Serializable]
    public class ControlStateDefinition : StateDefinition
    {
        

    }
}
