/*
 * Describes serial and USB ports and their availability, and converts a list of them to and from
 * UTF-8 XML. PortType and PortStatus hold integer codes. PortAvailability reuses the PortStatus
 * codes under other names, so Available, Occupied and Locked equal 0, 1 and 2. PortStatusList
 * makes the round trip with XmlSerializer: ToXmlString writes the list into a memory stream and
 * decodes the bytes, and ToPortStatusList encodes the string back and deserializes it.
 */
namespace ProLink.Core
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    using ProLink.Core.Util;

    public static class PortType
    {
        public static readonly int SerialPort = 0;
        public static readonly int USB = 1;
        /// <summary>
        /// Alias of SerialPort, so both are 0 and compare equal.
        /// </summary>
        public static readonly int Serial = SerialPort;
    }

    /// <summary>
    /// The states PortStatusFinder gives a port: free, opened by this program's channel, or held
    /// by another program.
    /// </summary>
    public static class PortAvailability
    {
        public static readonly int Available = PortStatus.Available;
        public static readonly int Occupied = PortStatus.InUseByServer;
        public static readonly int Locked = PortStatus.InUse;
    }

    public class PortStatus
    {
        public static readonly int Available = 0;

        public static readonly int InUseByServer = 1;

        public static readonly int InUse = 2;

        private string _Name;
        /// <summary>
        /// Expected to hold a PortType code, but the setter does not check it.
        /// </summary>
        private int _PortType;
        /// <summary>
        /// Expected to hold a PortStatus code from 0 to 2; any int is stored.
        /// </summary>
        private int _Status;
        private string _FriendlyName;
        private string _Description;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances while
        /// deserializing.
        /// </summary>
        public PortStatus()
        {
        }

        public int VendorID { get; set; }

        public int ProductID { get; set; }

        public string Name
        {
            get
            {
                return this._Name;
            }

            set
            {
                this._Name = value;
            }
        }

        public int PortType
        {
            get
            {
                return this._PortType;
            }

            set
            {
                this._PortType = value;
            }
        }

        public int Status
        {
            get
            {
                return this._Status;
            }

            set
            {
                this._Status = value;
            }
        }

        public string FriendlyName
        {
            get
            {
                return this._FriendlyName;
            }

            set
            {
                this._FriendlyName = value;
            }
        }

        public string Description
        {
            get
            {
                return this._Description;
            }

            set
            {
                this._Description = value;
            }
        }
    }

    public class PortStatusList : List<PortStatus>
    {
        /// <summary>
        /// A default UTF8Encoding replaces invalid byte sequences instead of throwing.
        /// </summary>
        private static string UTF8ByteArrayToString(byte[] characters)
        {
            Guard.ArgumentNotNull(characters, "characters");

            UTF8Encoding encoding = new UTF8Encoding();
            return encoding.GetString(characters);
        }

        public static string ToXmlString(PortStatusList portStatusList)
        {
            Guard.CollectionNotNullOrEmpty(portStatusList, "portStatusList");

            string xmlizedString = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                XmlSerializer xs = new XmlSerializer(typeof(PortStatusList));
                // The writer encodes as UTF-8, which is the encoding used to decode the bytes
                // below.
                XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
                xs.Serialize(xmlTextWriter, portStatusList);
                // ToArray returns every byte written, whatever the stream's current position.
                memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
                xmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());

            }
            catch (Exception e)
            {
                // Any failure ends in an empty string and is not thrown, so callers must treat an
                // empty result as failure.
                Console.WriteLine(e);
                xmlizedString = string.Empty;
            }

            return xmlizedString;
        }

        private static byte[] StringToUTF8ByteArray(string pXmlString)
        {
            Guard.StringNotNullOrEmpty(pXmlString, "pXmlString");
            UTF8Encoding encoding = new UTF8Encoding();
            return encoding.GetBytes(pXmlString);
        }

        public static PortStatusList ToPortStatusList(string xmlizedString)
        {
            XmlSerializer xs = new XmlSerializer(typeof(PortStatusList));
            // Malformed XML makes Deserialize throw InvalidOperationException, which is not caught
            // here.
            MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(xmlizedString));
            return (PortStatusList)xs.Deserialize(memoryStream);
        }
    }
}
