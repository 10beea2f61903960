/*
 * Base for models that announce property changes to binding listeners by name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Prolink.Shell.Connection.Model
{
    public class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Does nothing when no handler is subscribed; it is virtual so subclasses can extend it.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
