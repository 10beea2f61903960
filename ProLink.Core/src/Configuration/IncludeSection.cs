/*
 * Handles include sections: each include element's path attribute goes to the owning
 * configuration's Load, which searches the include directories and reads that file's sections into
 * the same configuration.
 */
using ProLink.Core.Util;

namespace ProLink.Core.Configuration
{
    public class IncludeSection : Section
    {
        public IncludeSection(string name, IConfiguration configuration)
            : base(name, configuration)
        {
        }

        public override void Process(ConfigXmlReader reader)
        {
            Guard.ArgumentNotNull(reader, "configXmlReader");
            while (reader.Read())
            {
                if (!reader.IsStartElement() || reader.Name != "include")
                {
                    continue;
                }
                string path = reader.GetAttribute("path");
                _Configuration.Load(path);
            }
        }
    }
}
