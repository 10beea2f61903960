/*
 * Holds one window-size flag that notifies listeners through INotifyPropertyChanged on every
 * assignment.
 */
using NLog;
using System.ComponentModel;

namespace ProLink.Core
{
    public class WindowSizeChangedSettings : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        private bool _IsWindowSizeChanged;

        public bool IsWindowSizeChanged
        {
            get { return _IsWindowSizeChanged; }
            set 
            {
                // Every assignment inverts the stored flag whatever value is given: stored false
                // becomes true whether false or true is assigned, and stored true becomes false.
                if (_IsWindowSizeChanged == value)
                {
                    _IsWindowSizeChanged = !value;
                }
                else
                {
                    _IsWindowSizeChanged = value;
                }
                // Raised after each assignment; handler exceptions are logged and swallowed in
                // OnPropertyChanged.
                OnPropertyChanged("IsWindowSizeChanged");
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            try
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            catch (System.Exception ex)
            {

                log.Error("Terminal Image Could not found", ex);
            }
        }
    }
}
