using ProLink.Core.Configuration;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// Menu Definition  Element 
    /// </summary>
    [Serializable]
    public class MenuDefinition : MenuItemDefinition
    {
    }
}
