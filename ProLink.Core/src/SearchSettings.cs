/*
 * Holds two flags for a search widget, whether it is closed and whether it is loaded, and raises
 * PropertyChanged whenever either is assigned.
 */
using System;
using System.ComponentModel;
using NLog;

namespace ProLink.Core
{
   public class SearchSettings:INotifyPropertyChanged
    {

       #region Variable Definition

       private readonly Logger log = LogManager.GetCurrentClassLogger();

        #endregion

        private bool _IsWidgetClosed;

        public bool IsWidgetClosed
        {
            get { return _IsWidgetClosed; }
            set
            {
                // The field always ends equal to value, and the event fires on every assignment,
                // including a repeat of the current value.
                if (_IsWidgetClosed)
                {
                    _IsWidgetClosed = false;
                }

                _IsWidgetClosed = value;
                OnPropertyChanged("IsWidgetClosed");
            }
        }
        private bool _IsWidgetLoaded;

        public bool IsWidgetLoaded
        {
            get { return _IsWidgetLoaded; }
            set
            {
                if (_IsWidgetLoaded)
                {
                    _IsWidgetLoaded = false;
                }

                _IsWidgetLoaded = value;
                OnPropertyChanged("IsWidgetLoaded");
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Exceptions thrown by handlers are caught and logged rather than passed back to the
            // setter.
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
