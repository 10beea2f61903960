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
            if (!System.OperatingSystem.IsWindows())
            {
                WriteValueToFile(Section, Key, Value);
                return;
            }
            WritePrivateProfileString(Section, Key, Value, path);
        }

        /// <summary>
        /// Where the Win32 profile API is missing, as it writes: Key=Value in [Section] (names compared without
        /// regard to case), replacing the key's line, added at the end of the section, or in a new section at the
        /// end of the file; a null Value removes the key.
        /// </summary>
        private void WriteValueToFile(string Section, string Key, string Value)
        {
            var lines = new System.Collections.Generic.List<string>(System.IO.File.Exists(path) ? System.IO.File.ReadAllLines(path) : new string[0]);
            int sectionLine = -1;
            int insertAt = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    if (sectionLine >= 0)
                    {
                        break;
                    }
                    if (string.Equals(line.Substring(1, line.Length - 2).Trim(), Section, System.StringComparison.OrdinalIgnoreCase))
                    {
                        sectionLine = i;
                        insertAt = i + 1;
                    }
                }
                else if (sectionLine >= 0 && equals > 0
                         && string.Equals(line.Substring(0, equals).Trim(), Key, System.StringComparison.OrdinalIgnoreCase))
                {
                    if (Value == null)
                    {
                        lines.RemoveAt(i);
                    }
                    else
                    {
                        lines[i] = Key + "=" + Value;
                    }
                    System.IO.File.WriteAllLines(path, lines);
                    return;
                }
                else if (sectionLine >= 0 && line.Length > 0)
                {
                    insertAt = i + 1;
                }
            }
            if (Value == null)
            {
                return;
            }
            if (sectionLine < 0)
            {
                lines.Add("[" + Section + "]");
                insertAt = lines.Count;
            }
            lines.Insert(insertAt, Key + "=" + Value);
            System.IO.File.WriteAllLines(path, lines);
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
