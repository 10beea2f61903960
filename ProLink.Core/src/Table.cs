using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// Contains the def/control for a tabled widget
    /// </summary>
    [System.Serializable]
    public class TableDefinition : ControlDefinition
    {
    }

    /// <summary>
    /// Contains the def/control for a group tabled widget
    /// </summary>
    [System.Serializable]
    public class GroupBoxTableDefinition : TableDefinition
    {
    }
}
