namespace ProLink.Core.Util
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Reads another program's INI settings file (ProcessViz's Settings.ini, a firmware package's
    /// manifest): the keys of a section, or the value of one key.
    /// </summary>
    public static class ApplicationSettings
    {
        /// <summary>The keys of [section] in file order; none when the file or the section is missing.</summary>
        public static string[] ReadValue(string section, string filePath)
        {
            List<string> keys = new List<string>();
            if (!File.Exists(filePath))
                return keys.ToArray();
            string current = null;
            foreach (string raw in File.ReadAllLines(filePath))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                    current = line.Substring(1, line.Length - 2).Trim();
                else if (line.Length > 0 && !line.StartsWith(";") && line.Contains("=")
                         && string.Equals(current, section, StringComparison.OrdinalIgnoreCase))
                    keys.Add(line.Substring(0, line.IndexOf('=')).Trim());
            }
            return keys.ToArray();
        }

        /// <summary>The value of key in [section]; "" when the file, section or key is missing.</summary>
        public static string ReadValue(string section, string key, string filePath)
        {
            return new IniFile(filePath).ReadValue(section, key);
        }
    }
}
