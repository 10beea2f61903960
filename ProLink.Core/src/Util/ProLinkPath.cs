using System;
using System.IO;

namespace ProLink.Core.Util
{
    /// <summary>
    /// Folders the program reads from and writes to, and its command line.
    /// </summary>
    public static class ProLinkPath
    {
        /// <summary>
        /// The command line the program was started with, set by the start.
        /// </summary>
        public static string[] Args { get; set; } = new string[0];

        /// <summary>
        /// The folder of the running program, where ConfigFiles are copied.
        /// </summary>
        public static string ApplicationPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar); }
        }

        /// <summary>
        /// The user's writable folder for logs and files the program keeps.
        /// </summary>
        public static string ApplicationStoragePath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ProLink"); }
        }

        public static string ProcessVizPath
        {
            get { return Path.Combine(ApplicationPath, "ProcessViz", "ProcessViz.exe"); }
        }

        /// <summary>
        /// A path relative to the program's folder made absolute; either separator may be used.
        /// </summary>
        public static string GetAbsoultePath(string relativePath)
        {
            return Path.Combine(ApplicationPath, relativePath.Replace('\\', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar));
        }
    }
}
