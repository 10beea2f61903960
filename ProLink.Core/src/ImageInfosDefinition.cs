using System;

namespace ProLink.Core
{
    /// <summary>
    /// Contains the def/control for a set of image infos
    /// </summary>
    [System.Serializable]
    public class ImageInfosDefinition : ControlDefinition
    {
    }
}
