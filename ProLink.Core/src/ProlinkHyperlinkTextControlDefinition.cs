using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    /// <summary>
    /// definition class for the ProlinkHyperlinkTextControl
    /// </summary>
    [Serializable]
    public class ProlinkHyperlinkTextControlDefinition : ControlDefinition
    {
    }
}
