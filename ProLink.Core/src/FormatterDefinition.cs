using ProLink.Core.Configuration;
using System;


namespace ProLink.Core
{
    /// <summary>
    /// Formatter Definition Element 
    /// </summary>
    [Serializable]
    public class FormatterDefinition : ElementDefinition
    {
    }
}
