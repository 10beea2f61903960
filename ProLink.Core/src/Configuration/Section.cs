/*
 * Base for configuration sections: a named element holding the owning configuration, into which
 * each subclass's Process reads its XML.
 */
namespace ProLink.Core.Configuration
{
    public abstract class Section : ConfigurationElement, ISection
    {
        [System.NonSerialized]
        protected IConfiguration _Configuration;

        #region ISection Members

        public abstract void Process(ConfigXmlReader reader);

        #endregion ISection Members

        protected Section(string name, IConfiguration configuration)
            : base(name)
        {
            _Configuration = configuration;
        }
    }
}
