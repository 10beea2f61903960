/*
 * Declares a contract for showing, viewing and picking files and closing the app, so that callers
 * depend only on the interface and not on an implementation.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IxleRia.FileExplorer.Models;

namespace IxleRia.FileExplorer
{
    public interface IShare
    {
        Task Show(String title, String message, List<FileDetails> files);
        void ViewFileAsync(String filePath);
        Task<FileDetails> PickFile(String MimeType);
        Boolean CloseApp();
    }
}
