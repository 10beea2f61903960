namespace ProLink.DeviceUI
{
    using System;

    /// <summary>
    /// Holds the settings for exporting bunker data to CSV.
    /// </summary>
    public class BunkerTordatraInfo
    {
        #region Properties

        /// <summary>
        /// Holds Intance of Tordatra file.
        /// </summary>
        private string tordatraFile = string.Empty;

        /// <summary>
        /// Holds Intance of Tordatra Section.
        /// </summary>
        private string tordatraSection = string.Empty;

        /// <summary>
        /// Holds Intance of Decimal Grouping Symbol.
        /// </summary>
        private string decimalGroupingSymbol = string.Empty;

        /// <summary>
        /// Holds Intance of Decimal Symbol.
        /// </summary>
        private string decimalSymbol = string.Empty;

        /// <summary>
        /// Holds Intance of Enable Tordatra Support.
        /// </summary>
        private string enableTordatraSupport = string.Empty;

        /// <summary>
        /// Holds Intance of output path.
        /// </summary>
        private string outputPath = string.Empty;

        /// <summary>
        /// Holds Intance of nominationnumber.
        /// </summary>
        private string nominationnumber = string.Empty;

        /// <summary>
        /// Holds Intance of csvFileName.
        /// </summary>
        private string csvFileName = string.Empty;

        /// <summary>
        /// Holds Intance of zipFilename.
        /// </summary>
        private string zipFileName = string.Empty;

        #endregion

        #region Constructors and methods

        /// <summary>
        /// Gets or sets Tordatra file.
        /// </summary>
        public string TordatraFile
        {
            get { return this.tordatraFile; }
            set { this.tordatraFile = value; }
        }

 
        /// <summary>
        /// Gets or sets Tordatra Section.
        /// </summary>
        public string TordatraSection
        {
            get { return this.tordatraSection; }
            set { this.tordatraSection = value; }
        }

        /// <summary>
        /// Gets or sets Decimal Grouping Symbol.
        /// </summary>
        public string DecimalGroupingSymbol
        {
            get { return this.decimalGroupingSymbol; }
            set { this.decimalGroupingSymbol = value; }
        }

        /// <summary>
        /// Gets or sets Decimal Symbol.
        /// </summary>
        public string DecimalSymbol
        {
            get { return this.decimalSymbol; }
            set { this.decimalSymbol = value; }
        }

        /// <summary>
        /// Gets or sets Enable Tordatra Support.
        /// </summary>
        public string EnableTordatraSupport
        {
            // This is a string rather than a bool, so callers must agree on the text that means
            // enabled.
            get { return this.enableTordatraSupport; }
            set { this.enableTordatraSupport = value; }
        }

        /// <summary>
        /// Gets or sets output path.
        /// </summary>
        public string OutputPath
        {
            // Nothing here checks that the path exists or is writable.
            get { return this.outputPath; }
            set { this.outputPath = value; }
        }

        /// <summary>
        /// Gets or sets nomination number.
        /// </summary>
        public string Nominationnumber
        {
            get { return this.nominationnumber; }
            set { this.nominationnumber = value; }
        }

        /// <summary>
        /// Gets or sets CSV file name.
        /// </summary>
        public string CsvFileName
        {
            // Kept separate from ZipFileName so that the CSV and its archive can be named
            // independently.
            get { return this.csvFileName; }
            set { this.csvFileName = value; }
        }

        /// <summary>
        /// Gets or sets zip file name.
        /// </summary>
        public string ZipFileName
        {
            get { return this.zipFileName; }
            set { this.zipFileName = value; }
        }

        #endregion
    }
}
