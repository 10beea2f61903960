namespace ProLink.DeviceUI
{
    /// <summary>
    /// ServiceFileTransferCollection
    /// </summary>
    internal class ServiceFileTransferCollection
    {
        /// <summary>
        /// Gets or sets the name of the export file.
        /// </summary>
        /// <value>
        /// The name of the export file.
        /// </value>
        public string ExportFilename { get; set; }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
        public string Filename { get; set; }

        /// <summary>
        /// Gets or sets the filepath.
        /// </summary>
        /// <value>
        /// The filepath.
        /// </value>
        public string Filepath { get; set; }

        /// <summary>
        /// Gets or sets the name of the progressbar control.
        /// </summary>
        /// <value>
        /// The name of the progressbar control.
        /// </value>
        public string ProgressbarControlName { get; set; }

        /// <summary>
        /// Gets or sets the statusmessage controlname.
        /// </summary>
        /// <value>
        /// The statusmessage controlname.
        /// </value>
        public string StatusmessageControlname { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceFileTransferCollection"/> class.
        /// </summary>
        /// <param name="Exportfilename">The exportfilename.</param>
        /// <param name="FileName">Name of the file.</param>
        /// <param name="FilePath">The file path.</param>
        /// <param name="ProgressBarControlName">Name of the progress bar control.</param>
        /// <param name="StatusMessageControlname">The status message.</param>
        public ServiceFileTransferCollection(string Exportfilename, string FileName, string FilePath, string ProgressBarControlName, string StatusMessageControlname)
        {
            // initializing the file assignment.
            this.ExportFilename = Exportfilename;
            // Every value is stored exactly as passed, with no null or empty check, so callers
            // must supply usable names and paths.
            this.Filename = FileName;
            this.Filepath = FilePath;
            // These hold control names rather than control references, so the controls are looked
            // up by name wherever the values are used.
            this.ProgressbarControlName = ProgressBarControlName;
            this.StatusmessageControlname = StatusMessageControlname;
        }
    }
}
