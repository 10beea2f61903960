/*
 * Holds one long-running-operation flag and notifies bound listeners through
 * INotifyPropertyChanged whenever it is assigned.
 */
using NLog;
using System.ComponentModel;

namespace ProLink.Core
{
    public class PelvatoLongRunningOperationSettings : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        private bool _PelvatoLongRunningOperationStatus;

        public bool PelvatoLongRunningOperationStatus
        {
            get { return _PelvatoLongRunningOperationStatus; }
            set 
            {
                _PelvatoLongRunningOperationStatus = value;
                // Raised on every assignment, even when the value is unchanged, so listeners can
                // see repeated notifications.
                OnPropertyChanged("PelvatoLongRunningOperationStatus");
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            try
            {
                // An exception thrown by a handler is logged and swallowed, so it does not
                // propagate out of the setter.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            catch (System.Exception ex)
            {
                log.Error("Property name could not found in class :: PelvatoLongRunningOperationSettings", ex);
            }
        }
    }
}
