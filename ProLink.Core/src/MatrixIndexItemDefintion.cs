using ProLink.Core.Configuration;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// Matrix Index Item Definition
    /// </summary>
    [Serializable]
    public class MatrixIndexItemDefintion : IndexItemDefintion
    {

    }
}
