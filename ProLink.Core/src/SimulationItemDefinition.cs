/*
 * An element definition with one Simulator string, read from the simulator key.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class SimulationItemDefinition : ElementDefinition
    {
        [ConfigXMLField("simulator")]
        public string Simulator { get; set; }
    }
}
