using ProLink.Core.Configuration;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// Index Item Definition
    /// </summary>
    [Serializable]
    public class IndexItemDefintion : ItemValueDefinition
    {

    }
}
