/*
 * Lists a PC folder for the file transfer screen. The path in DesBCBar is read, its visible
 * subfolders and files become FSItemVM rows, and lstFiles is bound to the new list. The path
 * starts at My Documents. The view is rebuilt on load, on Enter in the path box, on the refresh
 * button, on Up and when a folder is opened. Double clicking a folder navigates into it; double
 * clicking a file raises OnFileOpen with its full path.
 */
namespace ProLink.Controls
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using NLog;
    using ProLink.Core;

    /// <summary>
    /// The PC side of the file transfer screen: the folder path (DesBCBar) and the folders and files in
    /// it (lstFiles, FSItemVM items); a double click opens a folder, or raises OnFileOpen for a file.
    /// </summary>
    public partial class BreadcrumbBar : UserControl
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public class FileOpenEventArgs : EventArgs
        {
            public FileOpenEventArgs(string fileName)
            {
                FileName = fileName;
            }

            public string FileName { get; private set; }
        }

        public event EventHandler<FileOpenEventArgs> OnFileOpen;

        public IResourceProvider ResourseProvider { get; set; }

        public BreadcrumbBar()
        {
            InitializeComponent();
            DesBCBar.Text = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            Loaded += (sender, e) => RefreshView();
        }

        /// <summary>Lists the folders, then the files, of the folder in DesBCBar.</summary>
        public void RefreshView()
        {
            // A missing folder or a listing error binds an empty list, not the previous folder's
            // items. Errors are only logged.
            List<FSItemVM> items = new List<FSItemVM>();
            try
            {
                DirectoryInfo folder = new DirectoryInfo(DesBCBar.Text);
                if (folder.Exists)
                {
                    foreach (DirectoryInfo directory in folder.GetDirectories())
                    {
                        if ((directory.Attributes & FileAttributes.Hidden) != 0) continue;
                        items.Add(new FSItemVM { DisplayName = directory.Name, FullPath = directory.FullName, Type = FSItemType.Folder, FileInfoType = "File folder", DateModified = directory.LastWriteTime, FileSize = "" });
                    }
                    foreach (FileInfo file in folder.GetFiles())
                    {
                        if ((file.Attributes & FileAttributes.Hidden) != 0) continue;
                        // Sizes round up to whole KB. A 1-byte or 1024-byte file shows 1 KB, 1025
                        // bytes shows 2 KB, and an empty file shows 0 KB.
                        items.Add(new FSItemVM { DisplayName = file.Name, FullPath = file.FullName, Type = FSItemType.File, FileInfoType = FileTypeDescription(file), DateModified = file.LastWriteTime, FileSize = string.Format("{0:N0} KB", (file.Length + 1023) / 1024) });
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("BreadcrumbBar: could not list " + DesBCBar.Text, ex);
            }
            lstFiles.ItemsSource = items;
        }

        /// <summary>
        /// Uses the description returned by IconReader.GetFileIcon and disposes the icon at once.
        /// If no description comes back or the call throws, it falls back to the extension, so
        /// report.csv gives "CSV File".
        /// </summary>
        private static string FileTypeDescription(FileInfo file)
        {
            try
            {
                string description;
                using (IconReader.GetFileIcon(file.FullName, IconReader.IconSize.Small, false, out description)) { }
                if (!string.IsNullOrEmpty(description)) return description;
            }
            catch (Exception) { }
            return file.Extension.TrimStart('.').ToUpperInvariant() + " File";
        }

        private void Open(string path)
        {
            DesBCBar.Text = path;
            RefreshView();
        }

        private void BtnUp_Click(object sender, RoutedEventArgs e)
        {
            // The trailing separator is trimmed so that C:\Data\ goes up to C:\ rather than
            // staying in C:\Data. At a drive root there is no parent, and nothing happens.
            DirectoryInfo parent = Directory.GetParent(DesBCBar.Text.TrimEnd(Path.DirectorySeparatorChar));
            if (parent != null) Open(parent.FullName);
        }

        private void DesBCBar_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter) RefreshView();
        }

        private void RefreshPCItem_Click(object sender, RoutedEventArgs e)
        {
            RefreshView();
        }

        private void lstFiles_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            FSItemVM item = lstFiles.SelectedItem as FSItemVM;
            if (item == null) return;
            if (item.Type == FSItemType.Folder)
                Open(item.FullPath);
            else if (OnFileOpen != null)
                OnFileOpen(this, new FileOpenEventArgs(item.FullPath));
        }
    }
}
