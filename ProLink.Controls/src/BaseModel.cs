/*
 * Supplies property-change notification for view models: OnPropertyChanged raises PropertyChanged
 * with the given name, and a null or empty name raises nothing.
 */
using System;
using System.ComponentModel;

namespace ProLink.Controls
{
    /// <summary>
    /// Base ViewModel that implements INotifyPropertyChanged
    /// </summary>
    public class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            if (String.IsNullOrEmpty(propertyName))
            {
                return;
            }

            // With no subscribers the call does nothing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
