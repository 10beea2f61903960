/*
 * Persists the status of six batching wizard tasks as strings in an INI file, using the GetValue
 * and SetValue helpers of SettingsBase. The constructor records the file path and a section name.
 * Each task property then reads or writes its own key under the fixed TaskStatus section, and a
 * read with nothing stored yields NotStarted.
 */
namespace ProLink.Core
{
    public class BatchingWizardSettings : SettingsBase
    {
        /// <summary>
        /// Sets the inherited _Path field. Section is only stored here, because every task property
        /// passes TaskStatus as its section instead of using it.
        /// </summary>
        public BatchingWizardSettings(string filePath, string section)
        {
            _Path = filePath;
            Section = section;
        }

        /// <summary>
        /// Name of the INI section
        /// </summary>
        public string Section { get; set; }

        #region Task Status Settings (ini settings)

        /// <summary>
        /// Each task property follows the same pattern: the key is BWTaskNStatus, a read with
        /// nothing stored returns NotStarted, and the setter stores the given string.
        /// </summary>
        public string BWTask1Status
        {
            get { return GetValue("TaskStatus", "BWTask1Status", "NotStarted"); }
            set { SetValue("TaskStatus", "BWTask1Status", value.ToString()); }
        }

        public string BWTask2Status
        {
            get { return GetValue("TaskStatus", "BWTask2Status", "NotStarted"); }
            set { SetValue("TaskStatus", "BWTask2Status", value.ToString()); }
        }

        public string BWTask3Status
        {
            get { return GetValue("TaskStatus", "BWTask3Status", "NotStarted"); }
            set { SetValue("TaskStatus", "BWTask3Status", value.ToString()); }
        }

        public string BWTask4Status
        {
            get { return GetValue("TaskStatus", "BWTask4Status", "NotStarted"); }
            set { SetValue("TaskStatus", "BWTask4Status", value.ToString()); }
        }

        public string BWTask5Status
        {
            get { return GetValue("TaskStatus", "BWTask5Status", "NotStarted"); }
            set { SetValue("TaskStatus", "BWTask5Status", value.ToString()); }
        }

        public string BWTask6Status
        {
            get { return GetValue("TaskStatus", "BWTask6Status", "NotStarted"); }
            set { SetValue("TaskStatus", "BWTask6Status", value.ToString()); }
        }

        #endregion      
    }
}
