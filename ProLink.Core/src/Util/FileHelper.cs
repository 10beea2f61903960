using System;

namespace ProLink.Core.Util
{
    /// <summary>
    /// File name helpers of the save dialogs.
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// Appends the extension to the path unless the path already ends with it (any case).
        /// </summary>
        public static void AppendFileExtension(string extension, ref string path)
        {
            if (string.IsNullOrEmpty(extension) || path == null)
                return;
            if (!extension.StartsWith("."))
                extension = "." + extension;
            if (!path.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
                path = path + extension;
        }
    }
}
