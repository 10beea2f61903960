/*
 * Reads a section of add elements into a tree of ElementTypeDefinition children under this
 * section. Each add with typeof="type" has its ConfigXMLField-mapped properties filled from the
 * matching non-empty XML attributes, and its named type is loaded into TargetType. The definition
 * is then placed under the nearest earlier element with a lower depth, so nested add elements
 * become nested definitions. Process first registers the section if needed and records its
 * starting depth, which anchors that placement.
 */
using System;
using System.Reflection;
using NLog;
using ProLink.Core.Util;

namespace ProLink.Core.Configuration
{
    public class ConfigurationElementTypeSection : Section
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public ConfigurationElementTypeSection(string name, IConfiguration configuration)
            : base(name, configuration)
        {
        }

        /// <summary>
        /// Processes the data items.
        /// </summary>
        /// <param name="parentConfigElement">The parentelement.</param>
        /// <param name="configXmlReader">The xml reader.</param>
        private void ProcessDataItems(IConfigurationElement parentConfigElement, ConfigXmlReader configXmlReader)
        {
            Guard.ArgumentNotNull(parentConfigElement, "parentConfigElement");
            Guard.ArgumentNotNull(configXmlReader, "configXmlReader");

            while (configXmlReader.Read())
            {
                if (!configXmlReader.IsStartElement() || configXmlReader.Name != "add")
                {
                    continue;
                }
                string strType = configXmlReader.GetAttribute("typeof");
                ElementTypeDefinition dataItemDefinition = null;
                if (strType == "type")
                {
                    dataItemDefinition = new ElementTypeDefinition();
                }
                // Only typeof="type" yields a definition; other add elements are skipped.
                if (dataItemDefinition == null)
                {
                    continue;
                }
                //We need to set this so that we can traverse back up the chain
                dataItemDefinition.Parent = parentConfigElement;
                // Each public property with ConfigXMLField gets the XML attribute of that field
                // name, set as the string read; missing or empty attributes leave the default.
                foreach (PropertyInfo propertyInfo in dataItemDefinition.GetType().GetProperties())
                {
                    ConfigXMLFieldAttribute[] attributes = propertyInfo.GetCustomAttributes
                        (typeof(ConfigXMLFieldAttribute), false) as ConfigXMLFieldAttribute[];
                    if (attributes == null || attributes.Length == 0)
                    {
                        continue;
                    }
                    string fieldName = attributes[0].Name;
                    string value = configXmlReader.GetAttribute(fieldName);
                    if (string.IsNullOrEmpty(value))
                    {
                        continue;
                    }
                    propertyInfo.SetValue(dataItemDefinition, value, null);
                }
                try
                {
                    // A type that fails to load is logged and TargetType stays null; the
                    // definition is still added.
                    dataItemDefinition.TargetType = TypeLoader.LoadType(dataItemDefinition.Type);    //Load the type
                }
                catch (Exception e)
                {
                    log.Error("Error while loading the type " + dataItemDefinition.Type, e);
                }
                dataItemDefinition.Depth = configXmlReader.Depth;

                if (parentConfigElement != null)
                {
                    // Climbs Parent links from the last element handled until one is shallower
                    // than the new item. Example: with the section at depth 1, A at 2 and B at 3,
                    // B nests under A; a following C at depth 2 climbs past B and A to the
                    // section.
                    while (parentConfigElement.Depth >= dataItemDefinition.Depth)
                    {
                        parentConfigElement = parentConfigElement.Parent;
                    }
                    // Removing first means the new definition replaces the old outright and does
                    // not inherit its children, as AddElement alone would.
                    if (parentConfigElement.ContainsElement(dataItemDefinition.Name))
                    {
                        parentConfigElement.RemoveElement(dataItemDefinition.Name);
                    }
                    parentConfigElement.AddElement(dataItemDefinition);
                    // The new definition becomes the starting point for placing the next one.
                    parentConfigElement = dataItemDefinition;
                }
            }
        }

        #region ISection Members

        public override void Process(ConfigXmlReader reader)
        {
            Guard.ArgumentNotNull(reader, "configXmlReader");
            // Registers itself when the configuration has no section of this name yet.
            if (!_Configuration.HasSection(Name))
            {
                _Configuration.AddSection(this);
            }
            Depth = reader.Depth;
            ProcessDataItems(this, reader);
        }

        #endregion ISection Members
    }
}
