/*
 * Declares no members beyond WaveControlDefinition.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [System.Serializable]
    public class WaveProgressBarDefinition : WaveControlDefinition
    {

    }
}
