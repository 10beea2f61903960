/*
 * A widget definition with one flag, FullData, which the constructor sets to true before any
 * configured value can replace it.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class FlowRangeViewDefinition : WidgetDefinition
    {
        public FlowRangeViewDefinition()
        {
            FullData = true;
        }

        [ConfigXMLField("fullData")]
        public bool FullData { get; set; }
    }
}
