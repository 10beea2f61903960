/*
 * Loads XML configuration files into a tree of named sections and answers lookups on it. Load
 * resolves a file name against a growing list of include directories and reads the first candidate
 * that exists. It then makes sure a configSections handler is registered and walks the XML,
 * handing each start element whose name matches a registered section to that section's Process.
 * Sections can call back into AddSection and Load, so handlers registered by configSections take
 * effect for later elements of the same file, and include sections pull further files into the
 * same tree.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using NLog;
using ProLink.Core.Util;

namespace ProLink.Core.Configuration
{
    public class Configuration : ConfigurationElement, IConfiguration
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Directories searched for relative file names, front first; it starts with the
        /// application path, and Load puts each newly seen directory of a requested file at the
        /// front.
        /// </summary>
        protected StringCollection _IncludeDirectoryCollection = new StringCollection();
        /// <summary>
        /// File names, as the reader reports them, of every file whose section walk has finished;
        /// Load will not process any of these again.
        /// </summary>
        protected StringCollection _LoadedConfigFilesCollection = new StringCollection();

        #region Constructor

        public Configuration()
        {
            // Seeds the search list so that a bare file name can be found under the application
            // path.
            InitializeIncludePath();
        }

        #endregion Constructor

        #region Public Methods

        public bool HasSection(string sectionName)
        {
            return ContainsElement(sectionName);
        }

        /// <summary>
        /// Null when the name is absent or when the child under that name is not a Section.
        /// </summary>
        public Section GetSection(string sectionName)
        {
            return GetElement(sectionName) as Section;
        }

        public void AddSection(Section section)
        {
            Guard.ArgumentNotNull(section, "section");
            AddElement(section);
        }

        public void RemoveSection(Section section)
        {
            Guard.ArgumentNotNull(section, "section");
            RemoveElement(section);
        }

        public void RemoveSection(string sectionName)
        {
            Guard.StringNotNullOrEmpty(sectionName, "sectionName");
            RemoveElement(sectionName);
        }

        #endregion Public Methods

        #region Virtual Functions

        /// <summary>
        /// Returns true once a file has been found, read and walked. Returns false when no
        /// candidate exists, when reading fails or when the file was loaded before. Read and walk
        /// errors are logged, not rethrown.
        /// </summary>
        public virtual bool Load(string path)
        {
            Guard.StringNotNullOrEmpty(path, "configurationFilePath");
            FileInfo pathInfo = new FileInfo(path);
            StringCollection collection = new StringCollection();

            // The requested file's own directory goes to the front, so files it includes by
            // relative name are looked up beside it first; a directory already listed keeps its
            // place.
            if (!_IncludeDirectoryCollection.Contains(pathInfo.DirectoryName))
            {
                _IncludeDirectoryCollection.Insert(0, pathInfo.DirectoryName);
            }
            // Example: for "cfg/a.xml", the candidates are "cfg/a.xml" itself, then that name
            // combined with each listed directory. A bare "a.xml" has no separator and is only
            // tried under the listed directories. For a rooted path, Path.Combine returns the path
            // itself.
            if (path.Contains("\\") || path.Contains("/"))
            {
                collection.Add(path);
            }
            foreach (string includeDirectory in _IncludeDirectoryCollection)
            {
                collection.Add(Path.Combine(includeDirectory, path));
            }
            ConfigXmlReader reader = null;
            string filePath = string.Empty;
            // Candidates are tried in the order built above; FirstOrDefault yields null when none
            // exists, which the check below treats like empty.
            filePath = collection.Cast<string>().FirstOrDefault(p => File.Exists(p));

            if (string.IsNullOrEmpty(filePath))
            {
                log.Error("Could not find configuration file " + path);
                return false;
            }

            try
            {
                FileInfo configFile = new FileInfo(filePath);

                // Opened for reading only and shared with other readers, so a read-only file opens
                // and two devices loading one file at once both read it.
                StreamReader streamReader = new StreamReader(configFile.Open(FileMode.Open, FileAccess.Read, FileShare.Read));
                reader = new ConfigXmlReader(streamReader.ReadToEnd(), configFile.FullName);
                streamReader.Close();
            }
            catch (FileNotFoundException ex)
            {
                log.Error("Could not find configuration file " + filePath, ex);
            }
            catch (Exception ex)
            {
                log.Error("Error while loading configuration file " + filePath, ex);
            }
            // reader stays null when either catch above ran, so a file that exists but cannot be
            // read also returns false.
            if (reader == null)
            {
                log.Error("Could not find configuration file " + path);
                return false;
            }
            // Registered before the walk so that configSections elements in this file can add
            // section handlers that later elements of the same file are dispatched to.
            if (!HasSection("configSections"))
            {
                ConfigurationSection section = new ConfigurationSection("configSections", this);
                AddSection(section);
            }
            // This check runs after the file has been read and the configSections handler added,
            // so a repeat load still reads the file but adds nothing from it.
            if (_LoadedConfigFilesCollection.Contains(reader.Filename))
            {
                log.Debug("The configuration file " + reader.Filename + " is already loaded ");
                return false;
            }

            try
            {
                // Each start element is matched against the sections registered at the moment it
                // is reached; unmatched elements and non-start nodes are skipped.
                while (reader.Read())
                {
                    if (!reader.IsStartElement())
                    {
                        continue;
                    }
                    if (!HasSection(reader.Name))
                    {
                        continue;
                    }
                    GetSection(reader.Name).Process(ConfigXmlReader.GetXmlConfigReader(reader));
                }
            }
            catch (Exception ex)
            {
                // An error partway through ends the walk and is logged, but the file is still
                // recorded as loaded and true is returned, so sections processed before the error
                // remain.
                log.Error("Failed to load device application configuration file" + reader.Filename, ex);
            }

            _LoadedConfigFilesCollection.Add(reader.Filename);
            return true;
        }

        private void InitializeIncludePath()
        {
            _IncludeDirectoryCollection.Add(ProLinkPath.ApplicationPath);
        }

        /// <summary>
        /// Returns null when typeSection or the named element is missing. Any exception is logged
        /// and also gives null, for example the NullReferenceException raised when the element is
        /// not a TypeDefinition.
        /// </summary>
        public Type GetConfigElementType(string elementName)
        {
            Guard.StringNotNullOrEmpty(elementName, "elementName");
            Type objectType = null;
            Section typeSection = GetSection("typeSection");
            try
            {
                if (typeSection != null && typeSection.ContainsElement(elementName))
                {
                    objectType = (typeSection.GetElement(elementName) as TypeDefinition).ObjectType;
                }
            }
            catch (Exception e)
            {
                log.Error(string.Format("Configuration.cs :: GetConfigElementType() - Exception is {0}", e.Message));
            }
            return objectType;
        }

        #endregion Virtual Functions

        #region IDisposable Members

        /// <summary>
        /// Clears and drops both string lists, then lets the base class dispose the child sections.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_IncludeDirectoryCollection != null)
                {
                    _IncludeDirectoryCollection.Clear();
                    _IncludeDirectoryCollection = null;
                }
                if (_LoadedConfigFilesCollection != null)
                {
                    _LoadedConfigFilesCollection.Clear();
                    _LoadedConfigFilesCollection = null;
                }
            }
            base.Dispose(disposing);
        }

        #endregion IDisposable Members
    }
}
