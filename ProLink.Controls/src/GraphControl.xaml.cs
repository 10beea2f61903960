using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Controls;
using Gigasoft.ProEssentials;
using Gigasoft.ProEssentials.Enums;
using ProLink.Core;
using System;
using NLog;



namespace ProLink.Controls
{
    /// <summary>
    /// Wrapper UserControl for either TrendControl/LogGraphControl
    /// Gigasoft's ProEssentials control wrapped in UI Thread
    /// </summary>
    public partial class GraphControl : System.Windows.Controls.UserControl
    {
        #region Private Data Members

        /// <summary>
        /// Sets the visible point count, the scroll page size and the graphed points; the
        /// hard-coded label index in SetGraphProperties is the last of these points.
        /// </summary>
        private const int SPARKLINE_POINT_COUNT = 20;

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        private readonly string MAXIMIZE_LABEL = "Graph_Maximize";
        private IResourceProvider _stringProvider;

        private WindowsFormsHost _TrendWindowHost;

        #endregion

        #region Public Data Members
        public Pego proTrendControl;
        public System.Windows.Controls.ContextMenu cmnuRemoveVariable;
        /// <summary>
        /// Set the main title 
        /// </summary>
        public string MainTitle
        {
            get { return proTrendControl.PeString.MainTitle; }
            set
            {
                proTrendControl.PeString.MainTitle = value;
                // The chart only shows a changed property after it is reinitialized, so the new
                // title needs this call.
                proTrendControl.PeFunction.ReinitializeResetImage();
            }
        }

        /// <summary>
        /// Set the sub title
        /// </summary>
        public string SubTitle
        {
            get { return proTrendControl.PeString.SubTitle; }
            set
            {
                proTrendControl.PeString.SubTitle = value;
                proTrendControl.PeFunction.ReinitializeResetImage();
            }
        }

        /// <summary>
        /// Get set resource provider
        /// </summary>
        public IResourceProvider StringProvider
        {
            get { return _stringProvider; }
            set
            {
                if (_stringProvider != null)
                    _stringProvider.LanguageChanged -= _stringProvider_LanguageChanged;
                _stringProvider = value;
                // The menu and label are refreshed right away so they show the current language
                // without waiting for a change event.
                _stringProvider.LanguageChanged += _stringProvider_LanguageChanged;
                CustomizeContextMenu();
                ApplyLabels();
            }
        }

        /// <summary>
        /// Runs the same refresh as the StringProvider setter; the text comes from the provider,
        /// not from the culture argument.
        /// </summary>
        void _stringProvider_LanguageChanged(string culture)
        {
            CustomizeContextMenu();
            ApplyLabels();
        }
        #endregion

        #region Constructor

        /// <summary>
        /// GraphControl parameterless constructor
        /// </summary>
        public GraphControl()
        {
            InitializeComponent();
        
            //Creates a windowshost for embedding Gigasoft's Trend control
            proTrendControl = new Pego();

            /// To change resource language
            string lang;
            int pageSize;
            // If no ProEssentials settings are found for the language, the control keeps its
            // built-in resources.
            if (InternalizationXmlHandler.Singleton.GetProEssentialsProperties(ProLinkSettings.Language, out lang, out pageSize))
            {
                proTrendControl.PeFunction.ChangeResoureces(lang, pageSize, true, true);
            }

            //Set some of the common properties of tsndcontrol and reinit the trend control
            SetGraphProperties(false);
          
            //Adds proTrendControl into WindowsFormsHost
            _TrendWindowHost = new WindowsFormsHost();
            // The control is hosted before the host is added, so the chart is in place when the
            // host is shown.
            _TrendWindowHost.Child = proTrendControl;
            // Add the interop host control as content
            this.AddChild(_TrendWindowHost);

        }
        #endregion

        #region protected methods
        /// <summary>
        /// Set some of the common properties of tsndcontrol and reinit the trend control
        /// </summary>
        /// <param name="IsClearButtonClicked"> Boolean to check if Clear Button clicked</param>
        protected void SetGraphProperties(bool IsClearButtonClicked)
        {

            // Colors.
            proTrendControl.ForeColor = System.Drawing.Color.FromArgb(255, 0, 0);
            proTrendControl.PeColor.QuickStyle = QuickStyle.MediumShadow;
            proTrendControl.GraphForeground = System.Drawing.Color.FromArgb(211, 211, 211);
            proTrendControl.GraphBackground = System.Drawing.Color.FromArgb(255, 255, 255);
            proTrendControl.PeColor.Desk = System.Drawing.Color.FromArgb(233, 230, 206);

            // Add some surrounding white space at the edges of our gaphic.
            proTrendControl.PeConfigure.ImageAdjustBottom = 20;
            proTrendControl.PeConfigure.ImageAdjustLeft = 20;
            proTrendControl.PeConfigure.ImageAdjustRight = 20;
            proTrendControl.PeConfigure.ImageAdjustTop = 5;

            proTrendControl.PeData.Points = SPARKLINE_POINT_COUNT;
            proTrendControl.PeData.Precision = DataPrecision.TwoDecimals;

            proTrendControl.PeGrid.Configure.AltFreqThreshold = 25;
            proTrendControl.PeUserInterface.Scrollbar.HorzScrollPos = 1;

            //  Hi/Low points will be segregated by SUBSET when data is viewed with zero zoom.
            proTrendControl.PeData.SubsetByPoint = false;

            // Data that is = -9999 will not be plotted.
            proTrendControl.PeData.NullDataValue = -9999;

            //Grid style and padding

            proTrendControl.PeGrid.Style = GridStyle.Thin;
            proTrendControl.PeGrid.LineControl = GridLineControl.None;
            proTrendControl.PeUserInterface.Allow.Zooming = AllowZooming.Horizontal;
            // One page of scrolling moves by a full view of points.
            proTrendControl.PeUserInterface.Scrollbar.CursorPageAmount = SPARKLINE_POINT_COUNT;
            proTrendControl.PeUserInterface.Scrollbar.ScrollingSubsets = 10;
            proTrendControl.PeUserInterface.Scrollbar.ScrollingVertZoom = true;

            proTrendControl.PeGrid.ForceVerticalPoints = ForceVerticalPoints.On;

            proTrendControl.PeGrid.Configure.ManualScaleControlY = ManualScaleControl.None;

            proTrendControl.PeGrid.Configure.AutoMinMaxPadding = 20;

            // Sample of the widest value text, in line with the two-decimal precision set above.
            proTrendControl.PeGrid.Configure.ManualMaxDataString = "000.00";
            proTrendControl.PeGrid.Configure.ManualMaxPointLabel = "0000.0";

            proTrendControl.PeGrid.PointsToGraph = SPARKLINE_POINT_COUNT;
            proTrendControl.PePlot.Method = GraphPlottingMethod.Line;
            proTrendControl.PePlot.MethodII = GraphPlottingMethodII.BasicSolidLines;
            proTrendControl.PePlot.MarkDataPoints = true;

            // Points holding the null value -9999 leave gaps instead of being joined to their
            // neighbours.
            proTrendControl.PePlot.Option.NullDataGaps = true;
            proTrendControl.PePlot.Option.NegativeFromXAxis = true;

            //  Our graph will not have titles.
            proTrendControl.PeString.SubTitle = String.Empty;
            // On a clear, the Y and right Y axis titles are kept; they are blanked only on first
            // setup.
            if (!IsClearButtonClicked)
            {
                proTrendControl.PeString.RYAxisLabel = String.Empty;
                proTrendControl.PeString.YAxisLabel = String.Empty;
            }

             proTrendControl.PeTable.FontBold = true;

             // At construction no provider is set yet, so this shows the raw key "Time" until
             // StringProvider is assigned.
             proTrendControl.PeString.XAxisLabel = GetLocalizedString("Time");

           
             proTrendControl.PeGrid.Option.AxisNumberSpacingX = 2;

             // Index 19 is the last point when SPARKLINE_POINT_COUNT is 20.
             proTrendControl.PeString.PointLabels[19] = String.Empty;
             
             proTrendControl.PeLegend.SimpleLine = true;
             proTrendControl.PeLegend.SimplePoint = true;
             proTrendControl.PeLegend.Style = LegendStyle.OneLine;

             proTrendControl.PeUserInterface.Scrollbar.PointsToGraph = SPARKLINE_POINT_COUNT;

            //Disable the default maximum menu available in Truview. we need to add our own menu options in MAIN UI
            proTrendControl.PeUserInterface.Allow.Maximization = false;

            //Use the GDI+ render engine
            proTrendControl.PeConfigure.RenderEngine = RenderEngine.GdiPlus;

            //Enable the Anti-Aliasing
            proTrendControl.PeConfigure.AntiAliasGraphics = true;
            proTrendControl.PeConfigure.AntiAliasText = true;

            // Four subsets, one per plotted variable; this must be set before the fill loop below,
            // which reads it as its bound.
            proTrendControl.PeData.Subsets = 4;

            //To set the truview's default Font size to 14
            FontSize = 14;

            // initialize data with null values
            proTrendControl.PeUserInterface.Dialog.Subsets = false;
            // Every point of every subset starts as the null value, so an empty chart draws no
            // lines.
            for (int i = 0; i < proTrendControl.PeData.Subsets; i++)
            {
                for (int xy = 0; xy <= SPARKLINE_POINT_COUNT; xy++)
                {
                    // Must match NullDataValue, or these placeholders would be plotted as real
                    // values.
                    proTrendControl.PeData.Y[i, xy] = -9999;
                }
                //zero index  x array is used for multi x values.  We need to set the first x value to a Null
                //value to keep when the available TruView data is null .  
                proTrendControl.PeData.X[0, i] = -9999;
            }

            //Truview's function to repaints the trendcontrol 
            proTrendControl.PeFunction.ReinitializeResetImage();

        }

        /// <summary>
        /// Update UI with proper languages on resource provider Language change handler
        /// </summary>
        public void ApplyLabels()
        {
            // The X axis title is the only chart string re-read here.
            proTrendControl.PeString.XAxisLabel =GetLocalizedString("Time");

        }

        #endregion

        #region private or helper methods

        /// <summary>
        /// Customize the context menu
        /// </summary>
        private void CustomizeContextMenu()
        {
            // Define menu items and asisgn menu location
            proTrendControl.PeUserInterface.Menu.CustomMenuText[0] = GetLocalizedString(MAXIMIZE_LABEL);
            // Menu slot 0 is placed at the top of the context menu and takes the place of the
            // built-in maximize option, which is turned off in SetGraphProperties.
            proTrendControl.PeUserInterface.Menu.CustomMenuLocation[0] = CustomMenuLocation.Top;

            // Reinitialized so the new menu text is used.
            proTrendControl.PeFunction.ReinitializeResetImage();

        }
        /// <summary>
        /// Customize Dialog
        /// </summary>
        public void ShowCustomizeDialog()
        {
            proTrendControl.PeFunction.Dialog.Customize(PageIDs.ALL);

        }
        /// <summary>
        /// Export Dialog
        /// </summary>
        public void ShowExportDialog()
        {
            //Set the default export destination
            proTrendControl.PeUserInterface.Dialog.ExportDestDef = Gigasoft.ProEssentials.Enums.ExportDestDef.File;
            //ShowExportDialog
            proTrendControl.PeFunction.Dialog.Export();
        }
        /// <summary>
        /// Print Dialog
        /// </summary>
        public void ShowPrintDialog()
        {
            // launch print dialog.  But force destination to display
            proTrendControl.PeFunction.Dialog.Print(true, 100, 200);
        }
        /// <summary>
        /// Helper method to get resources for the given resource key
        /// </summary>
        /// <param name="label"></param>
        /// <returns></returns>
        public string GetLocalizedString(string label)
        {
            // With no provider, the key itself is returned as the text.
            string resource = label;
            if (_stringProvider != null)
            {
                resource = _stringProvider.GetString(label);
            }
            return resource;
        }

        /// <summary>
        /// Dispose the unmanaged gigasoft control
        /// </summary>
        public void Close()
        {
            // Errors are logged and not rethrown, so Close does not throw.
            try
            {
                if (_stringProvider != null)
                    _stringProvider.LanguageChanged -= _stringProvider_LanguageChanged;
                //Detach forms host and finally disposs the control
                RemoveLogicalChild(_TrendWindowHost);
                // The host lets go of the control before the control is disposed.
                _TrendWindowHost.Child = null;
                proTrendControl.Dispose();
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }
        #endregion
    }
}
