/*
 * Defines a TreeViewItem subclass for the PC-side tree that carries each node's file metadata,
 * shell icon and DirectoryInfo alongside the standard tree-item behaviour.
 */
using System;
using System.IO;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Media;
using NLog;
using System.Windows.Controls;
using System.Windows.Interop;
using DrawingIcon = System.Drawing.Icon;
using ProLink.Controls.Properties;
using WindowsIcon = System.Drawing.Icon;



namespace ProLink.Controls
{
    /// <summary>
    /// PC tree view with child
    /// </summary>
    public class MyTreeViewItem : TreeViewItem
    {
        public string SysFileName
        {
            get;
            set;
        }


        public string Path
        {
            get;
            set;

        }

        public FileCategory Type
        {
            get;
            set;
        }

        public string FileSize
        {
            get;
            set;
        }

        public string FileType
        {
            get;
            set;
        }

        public DateTime DateModified
        {
            get;
            set;
        }


        public ImageSource SystemIcons
        {
            get;
            set;
        }

        /// <summary>
        /// Set independently of Path; nothing here keeps the two in step.
        /// </summary>
        public DirectoryInfo Info
        {
            get;
            set;

        }

        private bool _IsTreeSelected;

        /// <summary>
        /// Plain backing-field property, separate from TreeViewItem.IsSelected: setting it neither
        /// changes the visual selection nor raises any change notification.
        /// </summary>
        public bool IsTreeSelected
        {
            get
            {
                return _IsTreeSelected;
            }
            set
            {
                _IsTreeSelected = value;
            }
        }
    }
}
