/*
 * Declares no members beyond WaveControlDefinition.
 */
using System;

namespace ProLink.Core
{
    [System.Serializable]
    public class WaveListBoxDefinition : WaveControlDefinition
    {
    }
}
