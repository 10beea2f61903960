/*
 * Base for settings classes that keep string values in an ini-style file, read and written through
 * IniFile by section and key. Initialize opens the file, and GetValue and SetValue rely on that
 * having happened, so derived classes must be initialized before any property access.
 */
using System;
using System.ComponentModel;
using NLog;

namespace ProLink.Core
{
    public class SettingsBase : INotifyPropertyChanged
    {
        #region Variables Initialization

        protected IniFile _IniFile;
        protected string _Path;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        #endregion

        public virtual void Initialize(string path)
        {
            _Path = path;
            _IniFile = new IniFile(_Path);
        }

        public string GetValue(string section, string key, string defaultValue = "")
        {
            string val = _IniFile.ReadValue(section, key);
            // Trimming before the empty check means a value of only spaces reads as the default; "
            // " with default NotStarted returns NotStarted.
            val = val.Trim();

            if (string.IsNullOrEmpty(val))
            {
                val = defaultValue;
            }

            return val;
        }

        public void SetValue(string section, string key, string value)
        {
            _IniFile.WriteValue(section, key, Convert.ToString(value));
        }

        #region INotify Member

        /// <summary>
        /// A handler that throws is logged and not rethrown.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            try
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            catch (Exception e)
            {
                log.Error("Terminal Image Could not found", e);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
