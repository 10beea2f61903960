/*
 * Holds the names tied to one file transfer: the export file, the source file and its path, and
 * the progress-bar and status-message controls to update.
 */
namespace ProLink.Controls
{
    public class ServiceFileTransferCollection
    {
        public string ExportFilename { get; set; }
        public string Filename { get; set; }
        public string Filepath { get; set; }
        public string ProgressbarControlName { get; set; }
        public string StatusmessageControlname { get; set; }

        /// <summary>
        /// Copies each argument into its property as given, with no checks.
        /// </summary>
        public ServiceFileTransferCollection(string Exportfilename, string FileName, string FilePath, string ProgressBarControlName, string StatusMessageControlname)
        {
            ExportFilename = Exportfilename;
            Filename = FileName;
            Filepath = FilePath;
            ProgressbarControlName = ProgressBarControlName;
            StatusmessageControlname = StatusMessageControlname;
        }
    }
}
