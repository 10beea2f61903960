using InversionOfControl;
using System;
using System.Linq;
using NLog;
using ProLink.Core.Util;

using ProLink.Core.Util;

namespace ProLink.Core.Configuration
{
    /// <summary>
    /// Handles configSections: each section element registers a handler under its name, created
    /// from its type attribute.
    /// </summary>
    public class ConfigurationSection : Section
    {

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public ConfigurationSection(string name, IConfiguration configuration)
            : base(name, configuration)
        {
        }

        #region ISection Members

        public override void Process(ConfigXmlReader reader)
        {
            Guard.ArgumentNotNull(reader, "configXmlReader");
            while (reader.Read())
            {
                if (!reader.IsStartElement() || reader.Name != "section")
                {
                    continue;
                }
                string name = reader.GetAttribute("name");
                string type = reader.GetAttribute("type");
                try
                {
                    //While loading the configuration file For NAMUR phase4, most of the currentconfigurationsections are
                    //being added again in __default from custom. To avoid that This check is made
                    if (!_Configuration.HasSection(Name))
                    {
                        _Configuration.AddSection(this);
                    }
                    // its possibly the case that the handler will already
                    // exist that we don't need to store the type in the sectionhandler
                    if (!_Configuration.HasSection(name))
                    {
                        // The first registration of a name wins; a later section element with the
                        // same name is ignored.
                        CompactContainer container = new CompactContainer();
                        container.AddComponent("sectionHandler", typeof(Section), TypeLoader.LoadType(type));
                        // The configuration and name are supplied as components for the handler's
                        // constructor; the shown handlers take (string name, IConfiguration
                        // configuration).
                        container.AddComponentInstance("configuration", typeof(IConfiguration), _Configuration);
                        container.AddComponentInstance("name", name);
                        Section section = container.Resolve<Section>();
                        _Configuration.AddSection(section);
                    }
                }
                catch (Exception ex)
                {
                    // A bad type is logged with file and line, and the remaining section elements
                    // are still read.
                    log.Error(
                        "Error while loading configuration section " + name + " on file " + reader.Filename + " on line " + reader.LineNumber, ex);
                }
            }
        }

        #endregion ISection Members
    }
}
