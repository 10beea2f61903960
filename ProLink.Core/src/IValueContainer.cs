using System;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.Core
{
    /// <summary>
    /// Delegate for handling value changed event.
    /// </summary>
    /// <param name="source"></param>
    /// <param name="eventArgs"></param>
    public delegate void ValueChangedDelegate(object sender, ValueChangedEventArgs args);

    /// <summary>
    /// ValueContainer implements a non-formatted value (value) and is a reference
    /// to actual value. It provides notification when the property "Value" has been
    /// changed. There are two types of Value containers, System Value Containers and Device
    /// Value containers. 
    /// 
    /// A system value containers represents a constant/configuration value. For example the number of shifts.
    /// A device value container represents a value from a device.
    /// 
    /// The ValueContainer implements auto-update and manual updates depending on the nature of use.
    /// </summary>    
    public interface IValueContainer : IDisposable
    {
        /// <summary>
        /// A reference to a value with change notification; Value is read only, so it changes only
        /// through UpdateValue.
        /// </summary>
        string Name
        {
            get;
        }

        object Value
        {
            get;
        }

        DateTime Updated
        {
            get;
        }

        event ValueChangedDelegate ValueChanged;


        IDeviceContext Context
        {
            get;
        }

        void Initialize();
        /// <summary>
        /// Takes a plain value, while the other overload takes a device result.
        /// </summary>
        void UpdateValue(object value);

        void UpdateValue(ItemValueResult valueResult);

        /// <summary>
        /// Raises ValueChanged even when the value has not changed.
        /// </summary>
        void FireValueChanged();
        
        void Close();
    }
}
