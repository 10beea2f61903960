/*
 * Declares the SHGetFileInfo entry point together with its result structure and flag constants;
 * callers combine flags with a bitwise OR and pass the marshalled size of the structure as
 * cbFileInfo.
 */
namespace ProLink.Controls
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Windows shell's SHGetFileInfo (icon and type name of a file or folder), as IconReader calls it.
    /// </summary>
    public static class Shell32
    {
        public const int MAX_PATH = 260;
        public const int NAMESIZE = 80;

        /// <summary>
        /// The Auto charset matches the function's declaration, so on current Windows the
        /// fixed-length string buffers are marshalled as wide characters, and the size of the
        /// structure follows from that.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = NAMESIZE)]
            public string szTypeName;
        }

        public const uint SHGFI_ICON = 0x000000100;
        public const uint SHGFI_TYPENAME = 0x000000400;
        public const uint SHGFI_LINKOVERLAY = 0x000008000;
        /// <summary>
        /// The large-icon flag is zero, so it applies whenever the small-icon flag is not set.
        /// </summary>
        public const uint SHGFI_LARGEICON = 0x000000000;
        public const uint SHGFI_SMALLICON = 0x000000001;
        public const uint SHGFI_OPENICON = 0x000000002;
        public const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;

        public const uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;
        public const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;

        [DllImport("Shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);
    }
}
