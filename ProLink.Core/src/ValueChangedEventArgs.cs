namespace ProLink.Core
{
    using System;

    /// <summary>
    /// ValueChangedEventArgs - holds the event arg of the event
    /// </summary>
    public class ValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Hold the value of the data item
        /// </summary>
        public object Value { get; private set; }

        /// <summary>
        /// Hold the old value of the item
        /// </summary>
        public object OldValue { get; private set; }

        /// <summary>
        /// Hold the name of the data item that changed
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Constructor, used to intialize the member variable.
        /// </summary>
        /// <param name="value">New value, value of the data item</param>
        /// <param name="oldValue">Old value</param>
        /// <param name="name">Name of the data item</param>
        public ValueChangedEventArgs(object value, object oldValue, string name)
        {
            OldValue = oldValue;
            Value = value;
            Name = name;
        }
    }
}
