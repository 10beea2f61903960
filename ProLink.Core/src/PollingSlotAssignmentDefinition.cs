/*
 * A control definition with one SourceName string, null unless the sourceName key is configured.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class PollingSlotAssignmentDefinition : ControlDefinition
    {
        [ConfigXMLField("sourceName")]
        public string SourceName { get; set; }
    }
}
