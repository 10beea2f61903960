/*
 * A data source definition that adds a TemplatePath string, read from the templatePath key.
 */
using System;
using ProLink.Core.Configuration;

namespace ProLink.Core
{
    [Serializable]
    public class OfflineDataSourceDefinition : DataSourceDefinition
    {
        [ConfigXMLField("templatePath")]
        public string TemplatePath { get; set; }
    }
}
