using System.Windows.Controls;

namespace ProLink.Controls
{
    /// <summary>
    /// One service log file of the service files screen: its export item, its file name and folder
    /// on the device, where it is saved, and the progress bar and status text of its row.
    /// </summary>
    public class ServiceLogFileTransferCollection
    {
        public ServiceLogFileTransferCollection(string exportFilename, string fileName, string filePath, ProLinkProgressBar progressbarControlName, TextBlock statusmessageControlname)
        {
            ExportFilename = exportFilename;
            Filename = fileName;
            Filepath = filePath;
            ProgressbarControlName = progressbarControlName;
            StatusmessageControlname = statusmessageControlname;
        }

        public string ExportFilename { get; set; }
        public string Filename { get; set; }
        public string Filepath { get; set; }
        public string DestinationFilepath { get; set; }
        public ProLinkProgressBar ProgressbarControlName { get; set; }
        public TextBlock StatusmessageControlname { get; set; }
    }
}
