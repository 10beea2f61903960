/*
 * Holds a display version number and notifies listeners whenever it is assigned.
 */
using System;
using System.ComponentModel;
using NLog;

namespace ProLink.Core
{
   public class DeviceShellIdentity : INotifyPropertyChanged
    {

       #region Variable Definition

       private readonly Logger log = LogManager.GetCurrentClassLogger();

        #endregion

        private int _DeviceDisplayVersion;

        public int DeviceDisplayVersion{
            get { return _DeviceDisplayVersion; }
            // PropertyChanged is raised on every assignment, even when the number does not change.
            set
            {
                _DeviceDisplayVersion = value;
                OnPropertyChanged("DeviceDisplayVersion");
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // An exception thrown by a handler is logged and swallowed, so the setter still
            // returns normally. Handlers after the failing one in the invocation list do not run.
            try
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            catch (Exception e)
            {
                log.Error("Failed on propertychanged in SearchSettings", e);
            }
            
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
