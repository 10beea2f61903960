/*
 * Stores file-transfer connection settings in an INI file as static, string-valued properties.
 * Initialize must run first: it opens the file and claims the first section named DeviceN that has
 * no Name value, by writing that section's own name into it. Every property then reads or writes
 * keys in that shared Section. Reads fall back to a per-key default when the stored value is
 * blank, and writes are skipped while the file is not open or the value is null.
 */
using System;
using System.IO;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Windows;
using System.Windows.Controls;

using ProLink.Core.UI;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Util;
using ProLink.Core.Configuration;
using ProLink.MessageBox;

using NLog;

using MessageBox = ProLink.MessageBox.ProlinkMessageBox;

using Unity;
using Microsoft.Practices.Composite.Regions;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Practices.Composite.Events;


namespace ProLink.Controls
{
    class FileTransferSettings
    {
        #region Members

        /// <summary>
        /// Null until Initialize runs. GetValue dereferences it, so reading any property before
        /// then throws.
        /// </summary>
        public static IniFile INIFile = null;
        /// <summary>
        /// Resolved once, when the class is first used.
        /// </summary>
        private static string INIFilePath = ProLinkPath.GetAbsoultePath("5700FileTransferSettings.ini");
        public static string Section = string.Empty;
        #endregion

        #region Methods
        public static void Initialize()
        {
            INIFile = new IniFile(INIFilePath);

            string sectionName = string.Empty;
            int index = 0;
            // If Device0 and Device1 already have names, the loop checks Device0, Device1, then
            // Device2, which is empty and becomes Section. Each call to Initialize claims one more
            // section.
            do
            {
                sectionName = string.Format("Device{0}", index++);
            }
            while (!string.IsNullOrEmpty(GetValue(sectionName, "Name", "")));

            Section = sectionName;

            // Writing the name marks the section as taken for later scans.
            FileTransferSettings.SetValue(Section, "Name", Section);
        }
        public static void DeleteFile()
        {
            // Only deletes the file; INIFile and Section keep their current values.
            if(File.Exists(INIFilePath))
                File.Delete(INIFilePath);
        }
        public static string GetValue(string section, string key, string defaultValue = "")
        {
            string value = INIFile.ReadValue(section, key);
            // Values are trimmed, so whitespace-only entries also yield the default.
            value = value.Trim();
            if (string.IsNullOrEmpty(value))
            {
                value = defaultValue;
            }
            return value;
        }
        public static void SetValue(string section, string key, string value)
        {
            // Since null is never written, setting a property to null keeps the value stored
            // earlier.
            if (INIFile != null && value != null)
            {
                INIFile.WriteValue(section, key, Convert.ToString(value));
            }
        }
        #endregion

        #region Properties
        public static string Name
        {
            get { return GetValue(Section, "Name", ""); }
            set { SetValue(Section, "Name", value); }
        }
        public static string Port
        {
            // Defaults apply only to reads and are not written back to the file, so an unset port
            // reads as "COM1" every time.
            get { return GetValue(Section, "Port", "COM1"); }
            set { SetValue(Section, "Port", value); }
        }
        public static string BaudRate
        {
            get { return GetValue(Section, "BaudRate", "38400"); }
            set { SetValue(Section, "BaudRate", value); }
        }
        public static string Parity
        {
            get { return GetValue(Section, "Parity", "0"); }
            set { SetValue(Section, "Parity", value); }
        }
        public static string StopBits
        {
            get { return GetValue(Section, "StopBits", "1"); }
            set { SetValue(Section, "StopBits", value); }
        }
        public static string Address
        {
            get { return GetValue(Section, "Address", "111"); }
            set { SetValue(Section, "Address", value); }
        }
        public static string Mode
        {
            get { return GetValue(Section, "Mode", ""); }
            set { SetValue(Section, "Mode", value); }
        }
        public static string DeleteAfterTransfer
        {
            get { return GetValue(Section, "DeleteAfterTransfer", "0"); }
            set { SetValue(Section, "DeleteAfterTransfer", value); }
        }
        public static string DeleteFiles
        {
            get { return GetValue(Section, "DeleteFiles", "0"); }
            set { SetValue(Section, "DeleteFiles", value); }
        }
        public static string TotalSize
        {
            get { return GetValue(Section, "TotalSize", "0"); }
            set { SetValue(Section, "TotalSize", value); }
        }
        public static string IPaddress
        {
            get { return GetValue(Section, "IPaddress", ""); }
            set { SetValue(Section, "IPaddress", value); }
        }
        public static string Protocol
        {
            get { return GetValue(Section, "Protocol", "0"); }
            set { SetValue(Section, "Protocol", value); }
        }
        public static string ModemType
        {
            get { return GetValue(Section, "ModemType", ""); }
            set { SetValue(Section, "ModemType", value); }
        }
       #endregion
    }
}
