/*
 * Wraps an XmlReader over configuration text that skips comments and ignores DTDs, and exposes the
 * current node's name, depth, line number and attributes. A section handler is given a nested
 * reader over the current element's subtree. The parent keeps it, and its next Read or Dispose
 * closes that subtree first, so a handler must finish with its reader before the parent reads on.
 */
using System;
using System.IO;
using System.Xml;

namespace ProLink.Core.Configuration
{
    /// <summary>
    /// Forward-only reader over a configuration file that keeps the file name and line numbers;
    /// GetXmlConfigReader hands a section handler the subtree of the current element.
    /// </summary>
    public class ConfigXmlReader : IDisposable
    {
        private readonly XmlReader _Reader;
        private ConfigXmlReader _SubtreeReader;

        public ConfigXmlReader(string xml, string filename)
            : this(XmlReader.Create(new StringReader(xml), new XmlReaderSettings { IgnoreComments = true, DtdProcessing = DtdProcessing.Ignore }), filename)
        {
        }

        private ConfigXmlReader(XmlReader reader, string filename)
        {
            _Reader = reader;
            Filename = filename;
        }

        public string Filename { get; private set; }

        public string Name
        {
            get { return _Reader.Name; }
        }

        public int Depth
        {
            get { return _Reader.Depth; }
        }

        public int LineNumber
        {
            get
            {
                IXmlLineInfo lineInfo = _Reader as IXmlLineInfo;
                // Reports 0 when the underlying reader has no line information.
                return lineInfo != null && lineInfo.HasLineInfo() ? lineInfo.LineNumber : 0;
            }
        }

        public bool Read()
        {
            // A subtree handed to a section handler is closed first, which moves this reader past it.
            if (_SubtreeReader != null)
            {
                _SubtreeReader.Dispose();
                _SubtreeReader = null;
            }
            return _Reader.Read();
        }

        public bool IsStartElement()
        {
            return _Reader.NodeType == XmlNodeType.Element;
        }

        public string GetAttribute(string name)
        {
            return _Reader.GetAttribute(name);
        }

        public static ConfigXmlReader GetXmlConfigReader(ConfigXmlReader reader)
        {
            // ReadSubtree needs the reader to be on an element, and the parent must not be used
            // while the returned reader is still active.
            ConfigXmlReader subtree = new ConfigXmlReader(reader._Reader.ReadSubtree(), reader.Filename);
            reader._SubtreeReader = subtree;
            return subtree;
        }

        public void Dispose()
        {
            // The subtree reads from this reader, so it is closed before this reader is.
            if (_SubtreeReader != null)
            {
                _SubtreeReader.Dispose();
                _SubtreeReader = null;
            }
            _Reader.Close();
        }
    }
}
