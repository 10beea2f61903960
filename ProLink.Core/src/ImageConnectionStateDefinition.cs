/*
 * A control definition with a single DefaultState string, read from the defaultState key.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class ImageConnectionStateDefinition : ControlDefinition
    {
       [ConfigXMLField("defaultState")]
        public string DefaultState { get; set; }
    }
}
