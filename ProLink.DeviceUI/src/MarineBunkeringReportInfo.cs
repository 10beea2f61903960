namespace ProLink.DeviceUI
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using ProLink.Core;
    using System.Windows;


    /// <summary>
    /// This class will hold the data to be populated in marinebunkering report
    /// </summary>
    public class MarineBunkeringReportInfo
    {
        #region Properties
        /// <summary>
        /// Holds the item values shown on the marine bunkering report
        /// </summary>
        private ObservableCollection<ProLink.Core.ItemValue> _HistoricalInfos = new ObservableCollection<ProLink.Core.ItemValue>();

        /// <summary>
        /// Holds the Dictionary of marine bunkering report parameters
        /// </summary>
        private Dictionary<string, string> _ReportParameters = new Dictionary<string, string>();

        /// <summary>
        /// Gets or sets the list of ItemValues that need to be displayed on the marine bunkering report
        /// </summary>
        public ObservableCollection<ProLink.Core.ItemValue> HistoricalInfos
        {
            // Returns whatever collection was last assigned. It starts out empty, never null,
            // unless a caller sets null.
            get { return this._HistoricalInfos; }
            set { this._HistoricalInfos = value; }
        }

        /// <summary>
        /// Gets or sets the Dictionary of marine bunkering report parameters
        /// </summary>
        public Dictionary<string, string> ReportParameters
        {
            // MarineBunkeringReport iterates this, so a null value set here throws there.
            get { return this._ReportParameters; }
            set { this._ReportParameters = value; }
        }

        /// <summary>
        /// This is not read by the report window; footer text reaches the report through
        /// ReportParameters["FooterNote"] instead.
        /// </summary>
        private string fooderNote = string.Empty;

        public string FooderNote
        {
            get { return fooderNote; }
            set { fooderNote = value; }
        }
        
        private string fooderValue = string.Empty;
        
        public string FooderValue
        {
            get { return fooderValue; }
            set { fooderValue = value; }
        }

        /// <summary>
        /// graphVisibility Holds intance of graph visibility value.
        /// </summary>
        private Visibility graphVisibility;

        /// <summary>
        /// Gets or sets intance of Grap Visibility.
        /// </summary>
        public Visibility GraphVisibility
        {
            get { return graphVisibility; }
            set { graphVisibility = value; }
        } 
        #endregion
    }
}
