namespace ProLink.Core
{
    using System;

    public class ValueContainerGroup : IDisposable
    {
        /// <summary>
        /// Key of the Group
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// This initializer is replaced by the constructor, so the first collection is thrown away.
        /// </summary>
        protected ValueContainerCollection _ValueContainerCollection = new ValueContainerCollection();

        /// <summary>
        /// Constructor, Intialize the member variable.
        /// </summary>
        /// <param name="name"></param>
        public ValueContainerGroup(string name)
        {
            Name = name;
            _ValueContainerCollection = new ValueContainerCollection();
        }

        #region Public API Functions

        /// <summary>
        ///Adds the data item to the collection for the given Key, if the key already exists then returns an error 
        /// </summary>
        /// <param name="valueContainer">Valuecontainer, value of the data item</param>
        public void Add(IValueContainer valueContainer)
        {
            // A duplicate name is silently ignored, and the first container is kept.
            if (!_ValueContainerCollection.Contains(valueContainer.Name))
            {
                _ValueContainerCollection.Add(valueContainer);
            }
        }

        /// <summary>
        /// Removes the item from the collecion if the same is found for the key
        /// </summary>
        /// <param name="itemName">Data item name</param>
        public void Remove(string itemName)
        {
            if (_ValueContainerCollection.Contains(itemName))
            {
                // Removing a container does not dispose it; only Dispose of the whole group does
                // that.
                _ValueContainerCollection.Remove(itemName);
            }
        }
        #endregion
        #region Dispose

        public void Dispose()
        {
            Dispose(true);            
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (_ValueContainerCollection != null)
                {
                    _ValueContainerCollection.Dispose();
                    // Nulling the collection makes a second Dispose do nothing; using Add or
                    // Remove afterwards throws.
                    _ValueContainerCollection = null;
                }
            }
        }
        #endregion
    }
}
