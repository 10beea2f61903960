/*
 * Defines the data shapes for the SD card browser. SDCardTreeViewItem holds one entry's metadata
 * on a tree item, and FileTypeWithImage pairs a type description with its icon. SDDataItem is a
 * root node that owns a list of those items and notifies bindings when its name changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace ProLink.Controls
{
    /// <summary>
    /// SD_Card item with child
    /// </summary>
    public class SDCardTreeViewItem : TreeViewItem
    {
        public string FileName { get; set; }

        public string Type { get; set; }

        public FileAttributes Attribute { get; set; }

        public string FileSize { get; set; }

        public string FileSizeLabel { get; set; }

        /// <summary>
        /// Nullable, so an entry can have no modification time.
        /// </summary>
        public DateTime? DateTimeModified { get; set; }

        public ImageSource SystemIcons { get; set; }

        /// <summary>
        /// Held as a uint, so it can represent at most 4,294,967,295 bytes; FileSize and
        /// FileSizeLabel are separate strings not derived from it here.
        /// </summary>
        public uint FileSizeInBytes { get; set; }

        public string Path { get; set; }

        public string BindableType { get; set; }

    }

    /// <summary>
    /// File type description with its icon
    /// </summary>
    public class FileTypeWithImage
    {

        public ImageSource FileImageSource { get; set; }

        public string FileDescribtion { get; set; }

        public FileTypeWithImage(ImageSource imageSource, string filedescribtion)
        {
            this.FileImageSource = imageSource;
            this.FileDescribtion = filedescribtion;
        }
    }

    /// <summary>
    /// SD_Card Root node
    /// </summary>
    public class SDDataItem : INotifyPropertyChanged
    {
        string _Name = string.Empty;

        /// <summary>
        /// Children starts as an empty ObservableCollection, so it is not null unless the setter
        /// later assigns null.
        /// </summary>
        public SDDataItem()
        {
            this.Children = new ObservableCollection<SDCardTreeViewItem>();
        }

        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                this._Name = value;
                this.OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Assigning a new collection raises no PropertyChanged, so a bound view keeps showing the
        /// old one; only Name notifies.
        /// </summary>
        public ICollection<SDCardTreeViewItem> Children
        {
            get;
            set;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
