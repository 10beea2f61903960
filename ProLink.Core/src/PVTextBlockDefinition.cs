/*
 * A serializable WaveControlDefinition subclass with no members; only its type distinguishes it.
 */
using System;

namespace ProLink.Core
{
    [Serializable]
    public class PVTextBlockDefinition : WaveControlDefinition
    { }
}
