using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// Defines a grid that can be used to layout its children in a matrix arrangement.
    /// </summary>
    [Serializable]
    public class GridLayoutDefinition : ContainerDefinition
    {
    }
}
