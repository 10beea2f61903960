/*
 * Persists the choices of a process-variable widget as strings: a first-load flag, a totals-reset
 * setting and nine process variable slots. Each property maps to a fixed section and key through
 * SettingsBase. DeviceSettings initializes this object with its own path, so both share one file.
 * Nothing is parsed here; callers receive and supply plain text.
 */
namespace ProLink.Core
{
    public class ProcessVariableWidgetSettings : SettingsBase
    {

        public string IsLoadingFirstTime
        {
            get
            {
                // Defaults to the text True, not a bool, so callers compare strings; the section
                // and the key share the same name.
                return GetValue("IsLoadingFirstTime", "IsLoadingFirstTime", "True");
            }
            set
            {
                SetValue("IsLoadingFirstTime", "IsLoadingFirstTime", value.ToString());
            }
        }

        public string EnableTotalsReset
        {
            get
            {
                // Defaults to an empty string, so an unset value cannot be told apart from one
                // saved as blank or whitespace.
                return GetValue("EnableTotalsReset", "EnableTotalsReset", "");
            }
            set
            {
                SetValue("EnableTotalsReset", "EnableTotalsReset", value.ToString());
            }
        }


        /// <summary>
        /// The nine slots ProcessVariable11 to ProcessVariable33 all live in the ProcessVariables
        /// section, each under a key equal to the property name; an unset slot reads as an empty
        /// string.
        /// </summary>
        public string ProcessVariable11
        {
            get
            {
                return GetValue("ProcessVariables", "ProcessVariable11", "");
            }
            set
            {
                // A null slot throws at ToString before the file is touched. To clear a slot,
                // assign an empty string, which later reads back the same as never set.
                SetValue("ProcessVariables", "ProcessVariable11", value.ToString());
            }
        }

        public string ProcessVariable12
        {
            get
            {
                return GetValue("ProcessVariables", "ProcessVariable12", "");
            }
            set
            {
                SetValue("ProcessVariables", "ProcessVariable12", value.ToString());
            }
        }

        public string ProcessVariable13
        {
            get
            {
                return GetValue("ProcessVariables", "ProcessVariable13", "");
            }
            set
            {
                SetValue("ProcessVariables", "ProcessVariable13", value.ToString());
            }
        }

        public string ProcessVariable21
        {
            get
            {
                return GetValue("ProcessVariables", "ProcessVariable21", "");
            }
            set
            {
                SetValue("ProcessVariables", "ProcessVariable21", value.ToString());
            }
        }

        public string ProcessVariable22
        {
            get
            {
                return GetValue("ProcessVariables", "ProcessVariable22", "");
            }
            set
            {
                SetValue("ProcessVariables", "ProcessVariable22", value.ToString());
            }
        }

        public string ProcessVariable23
        {
            get
            {
                return GetValue("ProcessVariables", "ProcessVariable23", "");
            }
            set
            {
                SetValue("ProcessVariables", "ProcessVariable23", value.ToString());
            }
        }

        public string ProcessVariable31
        {
            get
            {
                return GetValue("ProcessVariables", "ProcessVariable31", "");
            }
            set
            {
                SetValue("ProcessVariables", "ProcessVariable31", value.ToString());
            }
        }

        public string ProcessVariable32
        {
            get
            {
                return GetValue("ProcessVariables", "ProcessVariable32", "");
            }
            set
            {
                SetValue("ProcessVariables", "ProcessVariable32", value.ToString());
            }
        }

        public string ProcessVariable33
        {
            get
            {
                return GetValue("ProcessVariables", "ProcessVariable33", "");
            }
            set
            {
                SetValue("ProcessVariables", "ProcessVariable33", value.ToString());
            }
        }
    }
}
