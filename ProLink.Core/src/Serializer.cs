/*
 * Generic XML round trip for any type XmlSerializer can handle. SerializeObject writes T to a
 * UTF-8 memory stream and decodes the bytes to a string. DeserializeObject encodes the string
 * again and reads T back. On failure, serializing prints the error to the console and returns
 * null, while deserializing lets the exception reach the caller.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using ProLink.Core.Util;

namespace ProLink.Core
{
    public static class Serializer<T>
    {
        public static string SerializeObject(T objectToSerialize)
        {
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                // If T cannot be serialized, this constructor throws inside the try, so that case
                // also returns null.
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);
                xmlSerializer.Serialize(xmlTextWriter, objectToSerialize);
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                return System.Text.Encoding.UTF8.GetString(memoryStream.ToArray());
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // This returns null, whereas PortStatusList.ToXmlString returns an empty string on
                // failure.
                return null;
            }
        }

        public static T DeserializeObject(string pXmlizedString)
        {
            Guard.ArgumentNotNull(pXmlizedString, "pXmlizedString");
            XmlSerializer xs = new XmlSerializer(typeof(T));
            MemoryStream memoryStream = new MemoryStream(new System.Text.UTF8Encoding().GetBytes(pXmlizedString));
            return (T)xs.Deserialize(memoryStream);
           
        }
    }
}
