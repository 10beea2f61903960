namespace ProLink.Core
{
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// INI file will allow to read/write any data from/to the file by section
    /// </summary>
    public class IniFile
    {
        /// <summary>
        /// Path of the file passed to the Win32 profile API; a relative path is looked up in the
        /// Windows directory.
        /// </summary>
        public string path;

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// This is the constructor to read the ini/cfg file by Path
        /// </summary>
        /// <param name="INIPath"></param>
        public IniFile(string INIPath)
        {
            path = INIPath;
        }

        /// <summary>
        /// Writes the Given value to the Config file for the given section and key
        /// </summary>
        /// <param name="Section"></param>
        /// <param name="Key"></param>
        /// <param name="Value"></param>
        public void WriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, path);
        }

        /// <summary>
        /// Reads the value from the Config file for the given section and key
        /// </summary>
        /// <param name="Section"></param>
        /// <param name="Key"></param>
        /// <returns></returns>
        public string ReadValue(string Section, string Key)
        {
            // Values longer than 1023 characters are cut off; a missing key reads as an empty
            // string.
            if (!System.OperatingSystem.IsWindows())
            {
                return ReadValueFromFile(Section, Key);
            }
            StringBuilder temp = new StringBuilder(1024);
            GetPrivateProfileString(Section, Key, "", temp, 1024, path);
            return temp.ToString();
        }

        /// <summary>
        /// Where the Win32 profile API is missing: the value of Key in [Section] (names compared
        /// without regard to case), or "" when the file, section or key is missing.
        /// </summary>
        private string ReadValueFromFile(string Section, string Key)
        {
            if (!System.IO.File.Exists(path))
            {
                return "";
            }
            string current = null;
            foreach (string raw in System.IO.File.ReadAllLines(path))
            {
                string line = raw.Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                }
                else if (equals > 0 && string.Equals(current, Section, System.StringComparison.OrdinalIgnoreCase)
                         && string.Equals(line.Substring(0, equals).Trim(), Key, System.StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(equals + 1).Trim();
                }
            }
            return "";
        }
    }
}
