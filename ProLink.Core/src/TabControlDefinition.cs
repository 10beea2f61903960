using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// A container of tabs
    /// </summary>
    [Serializable]
    public class TabControlDefinition : LayoutDefinition
    {
    }
}
