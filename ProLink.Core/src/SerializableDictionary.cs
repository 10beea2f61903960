#region Using
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using ProLink.Core.Util;
#endregion

namespace ProLink.Core
{
    /// <summary>
    /// Represents a dictionary that can be serialized by the XmlSerializer.
    /// </summary>
    /// <typeparam name="TKey">Key type.</typeparam>
    /// <typeparam name="TValue">Value type.</typeparam>
    [XmlRoot( "dictionary" )]
    public class SerializableDictionary<TKey, TValue>
        : Dictionary<TKey, TValue>, IXmlSerializable
    {
        /// <summary>
        /// Initialzies an empty instance of the <see cref="SerializableDictionary{TKey, TValue}"/>.
        /// IMPORTANT! This default constructor is required for the XmlSerialzation to work.
        /// </summary>
        public SerializableDictionary()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SerializableDictionary{TKey, TValue}"/> class.
        /// </summary>
        /// <param name="dictionary">Dictionary to add.</param>
        /// <exception cref="ArgumentNullException">If dictionary is null.</exception>
        public SerializableDictionary( IDictionary<TKey, TValue> dictionary )
            : base( dictionary )
        {
        }

        /// <summary>
        /// Provides the schema that describes how to serialize this type to xml. Not implemented.
        /// </summary>
        /// <returns>null.</returns>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Populates this instance from the current state of the reader.
        /// </summary>
        /// <param name="reader">Reader instance.</param>
        /// <exception cref="ArgumentNullException">If reader is null.</exception>
        /// <exception cref="XmlException">If invalid xml parsing occurred.</exception>
        public void ReadXml( XmlReader reader )
        {
            Guard.ArgumentNotNull(reader, "reader");

            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));

            // This must be read before Read(), which moves past the element. For a self-closing
            // element there is no end tag to consume.
            var wasEmpty = reader.IsEmptyElement;
            reader.Read();

            if (wasEmpty)
                return;

            // Reads each item as <item><key>…</key><value>…</value></item>, the same layout
            // WriteXml produces.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");

                reader.ReadStartElement("key");
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();

                reader.ReadStartElement("value");
                TValue value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();

                // A duplicate key in the XML overwrites the earlier value instead of throwing.
                if (ContainsKey(key))
                    this[key] = value;
                else
                    Add(key, value);

                reader.ReadEndElement();
                // Skips whitespace so the loop check sees the next item or the end tag.
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        /// <summary>
        /// Writes this instance into an xml element using the specified writer.
        /// </summary>
        /// <param name="writer">Writer instance.</param>
        /// <exception cref="ArgumentNullException">If writer is null.</exception>
        public void WriteXml( XmlWriter writer )
        {
            Guard.ArgumentNotNull(writer, "writer");

            var keySerializer = new XmlSerializer(typeof(TKey));
            var valueSerializer = new XmlSerializer(typeof(TValue));
            // Writes only the items. The wrapping element is written by the XmlSerializer.
            foreach (var key in Keys)
            {
                writer.WriteStartElement("item");
                writer.WriteStartElement("key");

                keySerializer.Serialize(writer, key);
                writer.WriteEndElement();

                writer.WriteStartElement("value");
                TValue value = this[key];
                valueSerializer.Serialize(writer, value);

                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
