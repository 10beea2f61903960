/*
 * A control definition adding a SourceName string read from the sourceName key.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class PollingPressureSlotAssignmentDefinition : ControlDefinition
    {
        [ConfigXMLField("sourceName")]
        public string SourceName { get; set; }
    }
}
