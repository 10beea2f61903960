using System;

namespace ProLink.Core
{
    /// <summary>
    /// A Vertical section in a <see cref="RowDefinition"/>
    /// </summary>
    [Serializable]
    public class TableColumnWidgetDefinition : ColumnDefinition
    {

    }

}
