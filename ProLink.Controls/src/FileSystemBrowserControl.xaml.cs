/*
 * Turns file-system entries into WPF-bindable items with shell-provided icons, and adds a small
 * stack collection. FSItemVM fetches its icon on first read through IconReader. IconReader asks
 * the Windows shell (SHGetFileInfo) for an HICON, clones it into a managed System.Drawing.Icon and
 * destroys the shell's handle. The item then converts the clone into a BitmapSource and caches it.
 * IconUtilities offers a separate Icon-to-ImageSource route through a GDI bitmap that it frees
 * afterwards.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NLog;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Interop;
using DrawingIcon = System.Drawing.Icon;
using ProLink.Controls.Properties;
using WindowsIcon = System.Drawing.Icon;




namespace ProLink.Controls
{
    /// <summary>
    /// Treats the end of the collection as the top of the stack: Push appends and Pop removes the
    /// last element, each raising the usual CollectionChanged event for bound views.
    /// </summary>
    public class ObservableStack<T> : ObservableCollection<T>
    {
        public virtual void Push(T item)
        {
            this.Add(item);
        }

        public virtual T Pop()
        {
            // Last throws InvalidOperationException on an empty stack before anything is removed.
            // Example: after pushing a, b, c, Pop returns c and leaves a, b.
            var len = this.Last<T>();
            this.RemoveAt(this.Count - 1);
            return len;
        }
    }

    /// <summary>
    /// Row model for one file or folder. Only DisplayIcon raises PropertyChanged; the other
    /// properties are plain auto-properties, so changing them after binding does not refresh the
    /// view.
    /// </summary>
    public class FSItemVM : INotifyPropertyChanged
    {
        private ImageSource _DisplayIcon;
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public int OrderIndex { get; set; }
        public string DisplayName { get; set; }
        public string FullPath { get; set; }

        public FSItemType Type { get; set; }
        public string FileSize { get; set; }
        public string FileInfoType { get; set; }
        public DateTime DateModified { get; set; }

        public ImageSource DisplayIcon
        {
            get
            {
                // Loads lazily, querying the shell only on the first read. If loading fails, the
                // error is logged, null is returned and the field stays null, so the next read
                // tries again.
                if (_DisplayIcon == null)
                {
                    try
                    {
                        if (this.Type == FSItemType.Folder)
                        {
                            // Folders get the small closed-folder icon whatever their path.
                            WindowsIcon icon = IconReader.GetFolderIcon(this.FullPath, IconReader.IconSize.Small, IconReader.FolderType.Closed);

                            _DisplayIcon =
                                         Imaging.CreateBitmapSourceFromHIcon(
                                            icon.Handle,
                                            Int32Rect.Empty,
                                            BitmapSizeOptions.FromEmptyOptions());
                        }

                        else
                        {
                            string fileType;
                            // The shell's type description comes back in fileType but is not kept;
                            // FileInfoType is left unchanged.
                            WindowsIcon icon = IconReader.GetFileIcon(this.FullPath, IconReader.IconSize.Small, false, out fileType);
                            _DisplayIcon =
                                         Imaging.CreateBitmapSourceFromHIcon(
                                            icon.Handle,
                                            Int32Rect.Empty,
                                            BitmapSizeOptions.FromEmptyOptions());
                        }
                    }

                    catch (Exception ex)
                    {
                        log.Error("exception captured in FSItemVM: DisplayIcon():: " + ex.Message);
                    }
                }
                return _DisplayIcon;
            }



            // Assigning raises PropertyChanged, unlike the lazy load in the getter, which fills
            // the cache without notifying.
            set
            {
                _DisplayIcon = value;
                OnPropertyChanged("DisplayIcon");
            }
        }

        public bool ShowToolTip { get; set; }

        public int Indentation { get; set; }

        public override string ToString()
        {
            return this.FullPath;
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


    internal static class IconUtilities
    {
        [System.Runtime.InteropServices.DllImport("gdi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject([In] IntPtr hObject);


        /// <summary>
        /// Extension method: a null icon yields null. Otherwise the icon is drawn into a GDI
        /// bitmap, and that bitmap's handle is copied into a WPF BitmapSource and then released
        /// with DeleteObject. A failed release throws Win32Exception carrying the last Win32 error,
        /// which SetLastError makes available.
        /// </summary>
        public static ImageSource ToImageSource(this DrawingIcon icon)
        {
            if (icon == null)
            {
                return null;
            }
            IntPtr src = icon.ToBitmap().GetHbitmap();
            ImageSource img = Imaging.CreateBitmapSourceFromHBitmap(src, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            if (!DeleteObject(src))
            {
                throw new Win32Exception();
            }
            return img;
        }
    }

    public class IconReader
    {
        public enum IconSize { Large, Small };
        public enum FolderType { Open, Closed };

        /// <summary>
        /// Returns an icon for a given file - indicated by the name parameter.
        /// </summary>
        /// <param name="name">Pathname for file.</param>
        /// <param name="size">Large or small</param>
        /// <param name="linkOverlay">Whether to include the link icon</param>
        /// <returns>System.Drawing.Icon</returns>
        public static DrawingIcon GetFileIcon(string name, IconSize size, bool linkOverlay, out string fileTypeDescription)
        {
            Shell32.SHFILEINFO shfi = new Shell32.SHFILEINFO();
            // SHGFI_USEFILEATTRIBUTES makes the shell pick the icon and type name from the name's
            // extension and the attribute passed below rather than from the file itself, so the
            // path need not exist.
            uint flags = Shell32.SHGFI_ICON | Shell32.SHGFI_USEFILEATTRIBUTES | Shell32.SHGFI_TYPENAME;
            if (linkOverlay) flags += Shell32.SHGFI_LINKOVERLAY;

            /* Check the size specified for return. */
            if (IconSize.Small == size)
                flags += Shell32.SHGFI_SMALLICON;
            else
                flags += Shell32.SHGFI_LARGEICON;

            Shell32.SHGetFileInfo(name,
                Shell32.FILE_ATTRIBUTE_NORMAL,
                ref shfi,
                (uint)Marshal.SizeOf(typeof(Shell32.SHFILEINFO)),
                flags);

            // Get the icon
            fileTypeDescription = shfi.szTypeName;
            // Icon.FromHandle does not take ownership of the HICON, so the clone is kept and the
            // shell's handle is destroyed straight after.
            DrawingIcon icon = (System.Drawing.Icon)System.Drawing.Icon.FromHandle(shfi.hIcon).Clone();
            User32.DestroyIcon(shfi.hIcon); // Cleanup
            return icon;
        }

        public static DrawingIcon GetFolderIcon(string path, IconSize size, FolderType folderType)
        {
            uint flags = Shell32.SHGFI_ICON | Shell32.SHGFI_USEFILEATTRIBUTES;

            if (FolderType.Open == folderType)
            {
                flags += Shell32.SHGFI_OPENICON;
            }

            if (IconSize.Small == size)
            {
                flags += Shell32.SHGFI_SMALLICON;
            }
            else
            {
                flags += Shell32.SHGFI_LARGEICON;
            }

            // Get the folder icon
            Shell32.SHFILEINFO shfi = new Shell32.SHFILEINFO();
            // FILE_ATTRIBUTE_DIRECTORY together with SHGFI_USEFILEATTRIBUTES asks for the generic
            // folder icon rather than one read from the path on disk.
            Shell32.SHGetFileInfo(path,
                Shell32.FILE_ATTRIBUTE_DIRECTORY,
                ref shfi,
                (uint)Marshal.SizeOf<Shell32.SHFILEINFO>(shfi),
                flags);

            System.Drawing.Icon.FromHandle(shfi.hIcon); // Load the icon from an HICON handle

            // Now clone the icon, so that it can be successfully stored in an ImageList
            DrawingIcon icon = (DrawingIcon)System.Drawing.Icon.FromHandle(shfi.hIcon).Clone();

            User32.DestroyIcon(shfi.hIcon);     // Cleanup
            return icon;                    // Return the cloned icon
        }



    }

    /// <summary>
    /// Holds the user32 call that frees an HICON once a clone of it has been taken.
    /// </summary>
    public class User32
    {
        [System.Runtime.InteropServices.DllImport("User32.dll")]
        public static extern int DestroyIcon(IntPtr hIcon);
    }

}
