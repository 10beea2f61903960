/*
 * Represents one named choice of an enumeration, with a value and display text. Identity, hashing
 * and sort order all depend on Name alone, while Value and Text are only carried along. Only
 * Visible raises PropertyChanged, so bindings to Name, Value, Text or CurrentItem are not told of
 * changes.
 */
using System;
using System.ComponentModel;

namespace ProLink.Core.Client
{
    public class EnumItem : INotifyPropertyChanged, IComparable, IDisposable
    {
        private string name;
        protected object value;
        private string text;

        public EnumItemDefinition EnumItemDefinition { get; set; }

        private bool _Visible = true;

        #region Constructors

        public EnumItem()
        {
            CurrentItem = false;
        }

        public EnumItem(string name, object value)
        {
            Name = name;
            Value = value;
            CurrentItem = false;
        }

        /// <summary>
        /// Chains to the two-argument constructor, then adds the display text.
        /// </summary>
        public EnumItem(string name, object value, string text)
            : this(name, value)
        {
            Text = text;
            CurrentItem = false;
        }

        #endregion

        #region Properties

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public object Value
        {
            get { return value; }
            set { this.value = value; }
        }

        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        #endregion

        /// <summary>
        /// Two items are equal when their Names are equal, whatever their Value or Text. A null or
        /// non-EnumItem argument gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            EnumItem enumItem = obj as EnumItem;
            if (enumItem == null)
            {
                return false;
            }
            else
            {
                if (enumItem.Name == Name)
                    return true;
                return false;
            }
        }

        #region   Visible
        public bool Visible
        {
            get { return _Visible; }
            set
            {
                // Raises PropertyChanged on every assignment, even when the value is unchanged.
                _Visible = value;
                OnPropertyChanged("Visible");
            }
        }
        #endregion

        public override int GetHashCode()
        {
            // Name must be set before the item is hashed or put in a hashed collection, because a
            // null Name throws here.
            return Name.GetHashCode();
        }

        public override string ToString()
        {
            // Returns Text, which is null for items built without it.
            return Text;
        }

        #region  INotifyPropertyChanged Memebers
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public bool CurrentItem { get; set; }


        #endregion

        #region IComparable Members

        /// <summary>
        /// Null and non-EnumItem arguments give -1. Otherwise Names are compared ordinally, so "B"
        /// sorts before "a".
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
            {
                return -1;
            }
            if (obj is EnumItem)
            {
                EnumItem itemToCompare = obj as EnumItem;
                if (Name == itemToCompare.Name)
                {
                    return 0;
                }
                return string.CompareOrdinal(Name, itemToCompare.Name);
            }
            return -1;
        }

        #endregion

        #region IDisposable implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only drops the reference to the definition; Name, Value and Text are kept.
                EnumItemDefinition = null;
            }
        }
        #endregion
    }
}
