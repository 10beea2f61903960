/*
 * Gives models a PropertyChanged event that derived classes raise through OnPropertyChanged, so
 * bound views refresh the named property.
 */
using System.ComponentModel;

namespace ProLink.DeviceUI
{
    public class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Null or empty names return early, so this method never signals that every property
            // changed.
            if (string.IsNullOrEmpty(propertyName))
                return;
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
