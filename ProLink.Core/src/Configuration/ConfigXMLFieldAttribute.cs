using System;

namespace ProLink.Core.Configuration
{
    /// <summary>
    /// Names the XML attribute a definition property is read from.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ConfigXMLFieldAttribute : Attribute
    {
        public ConfigXMLFieldAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
