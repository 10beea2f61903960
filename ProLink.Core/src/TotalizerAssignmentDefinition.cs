using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// Definition Class for Totalizer Controls
    /// </summary>
    [Serializable]
    public class TotalizerAssignmentDefinition : ControlDefinition
    {
    }
}
