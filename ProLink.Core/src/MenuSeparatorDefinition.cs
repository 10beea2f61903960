using ProLink.Core.Configuration;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// Menu Separator Definition  Element 
    /// </summary>
    [Serializable]
    public class MenuSeparatorDefinition : MenuItemDefinition
    {

    }
}
