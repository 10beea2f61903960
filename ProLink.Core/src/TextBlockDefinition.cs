using System;

namespace ProLink.Core
{
    /// <summary>
    /// Embedded data items. You must enter either an itemCode or a fullParamID that is associated with dataItemDefinition. see DataItemGUIDs
    /// </summary>
    [Serializable]
    public class TextBlockDefinition : WaveControlDefinition 
    {

    }
}
