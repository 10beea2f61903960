using ProLink.Core.Configuration;
using System;

namespace ProLink.Core
{
    /// <summary>
    /// Linear Index Item definition
    /// </summary>
    [Serializable]
    public class LinearIndexItemDefintion : IndexItemDefintion
    {

    }
}
