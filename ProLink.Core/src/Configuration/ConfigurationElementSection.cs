using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using NLog;
using ProLink.Core.Util;

namespace ProLink.Core.Configuration
{
    /// <summary>
    /// Reads nested add elements (or elements named after a typeSection entry) into typed definitions: typeof names an entry of typeSection, the
    /// element's attributes fill the [ConfigXMLField] properties, and XML nesting gives the children.
    /// typeof="type" makes the TypeDefinition entries of typeSection itself.
    /// </summary>
    public class ConfigurationElementSection : Section
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public ConfigurationElementSection(string name, IConfiguration configuration)
            : base(name, configuration)
        {
        }

        public override void Process(ConfigXmlReader reader)
        {
            Guard.ArgumentNotNull(reader, "configXmlReader");
            if (!_Configuration.HasSection(Name))
            {
                _Configuration.AddSection(this);
            }
            Depth = reader.Depth;
            IConfigurationElement parent = this;
            while (reader.Read())
            {
                if (!reader.IsStartElement())
                {
                    continue;
                }
                // <add typeof="X" .../>, or <X .../> where X is a typeSection entry (the form of saved
                // configuration files: <ItemValue name="..." value="..."/>).
                bool named = reader.Name != "add";
                string typeOf = named ? reader.Name : reader.GetAttribute("typeof");
                Type type = !named && typeOf == "type" ? typeof(TypeDefinition)
                    : string.IsNullOrEmpty(typeOf) ? null : ((Configuration)_Configuration).GetConfigElementType(typeOf);
                if (type == null)
                {
                    // Any other element that names no typeSection entry is not a definition of this section.
                    if (!named)
                    {
                        log.Error("Unknown typeof " + typeOf + " in " + reader.Filename + " on line " + reader.LineNumber);
                    }
                    continue;
                }
                ConfigurationElement element;
                try
                {
                    element = (ConfigurationElement)Activator.CreateInstance(type);
                    Fill(element, reader);
                    if (named)
                    {
                        element.TypeOf = typeOf;
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Error while reading " + typeOf + " in " + reader.Filename + " on line " + reader.LineNumber, ex);
                    continue;
                }
                element.Depth = reader.Depth;
                while (parent.Depth >= element.Depth)
                {
                    parent = parent.Parent;
                }
                element.Parent = parent;
                parent.AddElement(element);
                parent = element;
            }
        }

        private static void Fill(ConfigurationElement element, ConfigXmlReader reader)
        {
            foreach (PropertyInfo propertyInfo in element.GetType().GetProperties())
            {
                ConfigXMLFieldAttribute attribute = (ConfigXMLFieldAttribute)Attribute.GetCustomAttribute(propertyInfo, typeof(ConfigXMLFieldAttribute));
                if (attribute == null || !propertyInfo.CanWrite)
                {
                    continue;
                }
                string value = reader.GetAttribute(attribute.Name);
                if (value == null)
                {
                    continue;
                }
                TypeConverter converter = TypeDescriptor.GetConverter(propertyInfo.PropertyType);
                propertyInfo.SetValue(element, converter.ConvertFromString(null, CultureInfo.InvariantCulture, value), null);
            }
        }
    }
}
