/*
 * Base node of the configuration tree: a named element with XML-mapped attribute properties and a
 * name-keyed list of children. Add, insert and remove calls change the child list and mark a
 * cached read-only copy stale. GetChildren rebuilds that copy on next use or, when OrderByIndex is
 * set, builds a fresh copy sorted by ElementIndex then Priority on every call. Adding a child
 * whose name already exists replaces it and carries over the old child's own children. Equality,
 * hashing and lookup all go by Name.
 */
using System;
using System.Linq;
using ProLink.Core.Util;

namespace ProLink.Core.Configuration
{
    [Serializable]
    public class ConfigurationElement : IConfigurationElement
    {
        /// <summary>
        /// Set by every child-list change; the cached read-only collection is a copy, not a live
        /// view, so GetChildren needs this to know the copy no longer matches _children.
        /// </summary>
        [NonSerialized]
        private bool _ReadCollectionDirty;

        /// <summary>
        /// Copy of the children handed out when OrderByIndex is false; rebuilt only when missing or
        /// marked dirty.
        /// </summary>
        [NonSerialized]
        private ReadOnlyObservableConfigurationElementCollection _ReadOnlyCollection;

        /// <summary>
        /// Backing field for Parent; not serialized, so a deserialized element has no parent link.
        /// </summary>
        [NonSerialized]
        public IConfigurationElement _Parent;

        [ConfigXMLField("name")]
        public string Name { get; set; }

        [ConfigXMLField("includeIf")]
        public string IncludeIf { get; set; }

        [ConfigXMLField("uploadIf")]
        public string UploadIf { get; set; }

        [ConfigXMLField("downloadLicensedIf")]
        public string DownloadLicensedIf { get; set; }

        [ConfigXMLField("downloadIf")]
        public string DownloadIf { get; set; }

        bool _InitializeOnLoad = true;

        [ConfigXMLField("initializeOnLoad")]
        public bool InitializeOnLoad
        {
            get { return _InitializeOnLoad; }
            set { _InitializeOnLoad = value; }
        }
        /// <summary>
        /// Name-keyed child list; Dispose sets it to null, after which GetElement returns null and
        /// ContainsElement false.
        /// </summary>
        private ConfigurationElementCollection _children = new ConfigurationElementCollection();

        /// <summary>
        /// -1 means no index given; under OrderByIndex such children sort before any child with a
        /// higher index.
        /// </summary>
        private int _elementIndex = -1;

        /// <summary>
        /// Second sort key under OrderByIndex; it has no XML mapping, so it stays 1 unless code
        /// sets it.
        /// </summary>
        private int _priority = 1;

        #region Constructor

        public ConfigurationElement()
        {
            InsertAfter = string.Empty;
            InsertBefore = string.Empty;
            InsertAtBeginning = false;
            InsertAtEnd = false;
            OrderByIndex = false;
            ElementIndex = -1;
        }

        public ConfigurationElement(string elementName)
            : this()
        {
            Guard.StringNotNullOrEmpty(elementName, "elementName");
            Name = elementName;
            OrderByIndex = false;
            ElementIndex = -1;
        }

        #endregion Constructor

        #region Public Methods

        public ReadOnlyObservableConfigurationElementCollection Children
        {
            get
            {
                return GetChildren();
            }
        }

        public virtual ReadOnlyObservableConfigurationElementCollection GetChildren()
        {
            if (!OrderByIndex)
            {
                // The copy is rebuilt lazily, only on first use or after a child-list change.
                if (_ReadCollectionDirty || _ReadOnlyCollection == null)
                {
                    _ReadOnlyCollection = ReadOnlyObservableConfigurationElementCollection.ToReadOnlyCollection(_children);
                    _ReadCollectionDirty = false;
                }
                return _ReadOnlyCollection;
            }
            else
            {
                return GetOrderedChildrenCollection();
            }
        }

        protected virtual ReadOnlyObservableConfigurationElementCollection GetOrderedChildrenCollection()
        {
            // Example: children with ElementIndex 2, -1 and 0 come back as -1, 0, 2. LINQ ordering
            // is stable, so ties on both keys keep insertion order. This path ignores the cache
            // and allocates a new collection on each call.
            var orderedChildren = from item in _children
                                  orderby item.ElementIndex, item.Priority
                                  select item;
            ConfigurationElementCollection orderedCollection = new ConfigurationElementCollection();
            foreach (IConfigurationElement element in orderedChildren)
            {
                orderedCollection.Add(element);
            }
            return ReadOnlyObservableConfigurationElementCollection.ToReadOnlyCollection(orderedCollection);
        }

        public IConfigurationElement GetElement(string elementName)
        {
            // Null, empty or whitespace names give null before reaching the guard; a name not
            // among the children also gives null.
            if (string.IsNullOrWhiteSpace(elementName))
            {
                return null;
            }
            Guard.StringNotNullOrEmpty(elementName, "elementName");

            IConfigurationElement element = null;
            if (_children != null && _children.Contains(elementName))
            {
                element = _children[elementName];
            }
            return element;
        }

        public bool ContainsElement(string elementName)
        {
            Guard.StringNotNullOrEmpty(elementName, "elementName");
            return _children != null && _children.Contains(elementName);
        }

        /// <summary>
        /// Removes by position; an index outside 0..Count-1 makes KeyedCollection throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void RemoveElement(int position)
        {
            _children.RemoveAt(position);
            _ReadCollectionDirty = true;
        }

        public void RemoveElement(string elementName)
        {
            Guard.StringNotNullOrEmpty(elementName, "elementName");
            // Missing names are ignored; a found child is removed through the element overload,
            // which marks the copy stale.
            if (ContainsElement(elementName))
            {
                IConfigurationElement element = _children[elementName];
                RemoveElement(element);
            }
        }

        /// <summary>
        /// Removes whatever child has the same name, not necessarily this instance; the copy is
        /// marked stale only when something was removed.
        /// </summary>
        public void RemoveElement(IConfigurationElement configElement)
        {
            Guard.ArgumentNotNull(configElement, "configurationElement");
            if (ContainsElement(configElement.Name))
            {
                _children.Remove(configElement.Name);
                _ReadCollectionDirty = true;
            }
        }

        public int GetElementCount()
        {
            return this._children.Count;
        }

        public void AddElement(IConfigurationElement configElement)
        {
            Guard.ArgumentNotNull(configElement, "configurationElement");
            _ReadCollectionDirty = true;
            //if element already contains element do the special handling
            if (_children.Contains(configElement.Name))
            {
                // Replacement by name: the old child is removed and the new one appended, so it
                // moves to the end; [a, b, c] plus a new b gives [a, c, b]. When both are
                // ConfigurationElement, the new one takes over the old one's child collection and
                // its own children are dropped.
                IConfigurationElement oldElement = _children[configElement.Name];
                RemoveElement(configElement);
                if (configElement is ConfigurationElement && oldElement is ConfigurationElement)
                {
                    ConfigurationElement newElement = configElement as ConfigurationElement;
                    ConfigurationElement origElement = oldElement as ConfigurationElement;
                    newElement._children = origElement._children;
                }
                _children.Add(configElement);
            }
            else
            {
                _children.Add(configElement);
            }
        }

        /// <summary>
        /// A name already present makes KeyedCollection throw ArgumentException, and an index
        /// outside 0..Count throws as well.
        /// </summary>
        public void InsertElement(int index, IConfigurationElement configElement)
        {
            _ReadCollectionDirty = true;
            _children.Insert(index, configElement);
        }

        #endregion Public Methods

        #region IConfigurationElement Members

        public IConfigurationElement Parent
        {
            get
            {
                return _Parent;
            }
            set
            {
                _Parent = value;
            }
        }

        public int Depth { get; set; }

        #endregion IConfigurationElement Members

        #region Object override Methods

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// The hash depends only on Name, which must be set before the element goes into a
        /// hash-based collection; a null Name throws here.
        /// </summary>
        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        /// <summary>
        /// Two ConfigurationElement instances of any subclass with the same case-sensitive Name are
        /// equal; a null Name gives false even against itself.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (Name == null) return false;
            if (!(obj is ConfigurationElement)) return false;
            return Name.Equals((obj as ConfigurationElement).Name);
        }

        #endregion Object override Methods

        #region New Properties

        [ConfigXMLField("typeof")]
        public string TypeOf { get; set; }

        [ConfigXMLField("insertBefore")]
        public string InsertBefore { get; set; }

        [ConfigXMLField("insertAfter")]
        public string InsertAfter { get; set; }

        [ConfigXMLField("insertAtBeginning")]
        public bool InsertAtBeginning { get; set; }

        [ConfigXMLField("insertAtEnd")]
        public bool InsertAtEnd { get; set; }

        [ConfigXMLField("orderByIndex")]
        public bool OrderByIndex { get; set; }

        [ConfigXMLField("elementIndex")]
        public int ElementIndex
        {
            get
            {
                return _elementIndex;
            }
            set
            {
                _elementIndex = value;
            }
        }

        public int Priority
        {
            get
            {
                return _priority;
            }
            set
            {
                _priority = value;
            }
        }

        [ConfigXMLField("label")]
        public string Label { get; set; }

        [ConfigXMLField("dynamicLabel")]
        public string DynamicLabel { get; set; }

        private bool _IsDefault;

        [ConfigXMLField("isDefault")]
        public bool IsDefault
        {
            get
            {
                return _IsDefault;
            }
            set
            {
                _IsDefault = value;
            }
        }

        /// <summary>
        /// Hook with no default work, for subclasses to override.
        /// </summary>
        public virtual void Initialize()
        {
        }
        private bool _isImageRadioButton;
        [ConfigXMLField("isImageRadioButton")]
        public bool IsImageRadioButton
        {
            get
            {
                return _isImageRadioButton;
            }
            set
            {
                _isImageRadioButton = value;
            }
        }
        private  bool _isDataItemName = false;
        [ConfigXMLField("isDataItemName")]
        public bool IsDataItemName
        {
            get 
            { 
                return _isDataItemName;
            }
            set
            { 
                _isDataItemName = value;
            }
        }
        #endregion New Properties

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the children and then the cached copy, nulling both, so the element cannot be
        /// used afterwards.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_children != null)
                {
                    _children.Dispose();
                    _children = null;
                }

                if (_ReadOnlyCollection != null)
                {
                    _ReadOnlyCollection.Dispose();
                    _ReadOnlyCollection = null;
                }
            }
        }

        #endregion IDisposable Members
    }
}
