/*
 * Plots up to four device data items as live time-based line graphs across two stacked charts, and
 * can export the view as an image or print it. AddItem takes a free series from a pool of four
 * fixed series, attaches a fresh data series and a legend entry, and shows the second chart once a
 * second variable exists. RemoveItem returns the series to the pool and hides whichever chart no
 * longer has one. Update is fed batches of device values, moves itself onto the UI thread,
 * resolves each item's unit text for the Y-axis title and appends one point per plotted item. It
 * also scrolls the time axes, unless the user has paused a chart with a click.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Util;
using ProLink.MessageBox;
using Rectangle = System.Drawing.Rectangle;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Data.Model;
using SciChart.Charting.Model.DataSeries;
using Size = System.Drawing.Size;
using System.Windows.Forms;
using System.Windows.Media;
using System.IO;
using System.Drawing.Printing;
using System.Windows.Threading;
using SciChart.Charting.Model.ChartData;
using ProLink.Core.Configuration;

namespace ProLink.Controls.Trend
{
    public partial class NewTrendGraphControl : System.Windows.Controls.UserControl, IDisposable
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Source of data item definitions, labels, identity checks and the extra unit reads done
        /// during Update.
        /// </summary>
        private ClientNDDADevice Device;

        /// <summary>
        /// Only RemoveItem takes this lock; AddItem and Update do not.
        /// </summary>
        private object _lock = new object();

        /// <summary>
        /// Matches Update's signature so that Update can re-invoke itself through the Dispatcher.
        /// </summary>
        public delegate void GraphUpdateDelegate(ItemValueResultCollection nddaDataItemCollection);

        /// <summary>
        /// Multiplies ten seconds to give the right edge of a fresh time window: 1 gives now+10 s,
        /// 3 gives now+30 s.
        /// </summary>
        public int PublishingIntervel = 1;
        /// <summary>
        /// Set by a double-click or by UpdatePublishRate, so the next mouse press leaves the follow
        /// flag alone; every press clears it again.
        /// </summary>
        private bool ThatWasADoubleClick;
        /// <summary>
        /// Built once, from the first special viscosity unit definition met in Update, and reused
        /// for every later item and batch.
        /// </summary>
        private BindableViscosityUnitDataItem UnitdataItem;
        /// <summary>
        /// Point count above which the time window scrolls to show only the newest points. It stays
        /// 0 until UpdatePublishRate sets it.
        /// </summary>
        public int pointstoplot;
        private IResourceProvider _StringProvider;
        /// <summary>
        /// True while the chart's time axis follows the newest data. A single press clears it and a
        /// double-click or UpdatePublishRate sets it again.
        /// </summary>
        private bool Chart1ShowLatestWindow = true;
        private bool Chart2ShowLatestWindow = true;

        public IResourceProvider StringProvider
        {
            get => _StringProvider;
            set => _StringProvider = value;
        }

        /// <summary>
        /// Raised with true when AddItem succeeds, and with false from RemoveItem and for each item
        /// still plotted during Dispose.
        /// </summary>
        public event TrendVariableModified VariablesModified;

        /// <summary>
        /// This method invokes event when variables has been added or removed.
        /// </summary>
        /// <param name="itemName"></param>
        private void VariableCollectionChanged(string itemName, bool isAdded)
        {
            VariablesModified?.Invoke(itemName, isAdded);
        }

        /// <summary>
        /// Maps each plotted item name to the series it owns; Count is the number of variables
        /// shown, capped at four by AddItem.
        /// </summary>
        private Dictionary<string, FastLineRenderableSeries> ItemList = new Dictionary<string, FastLineRenderableSeries>();

        /// <summary>
        /// Pool of series not yet assigned. Series named renderableSeries0 and renderableSeries2
        /// draw on the first chart, and renderableSeries1 and renderableSeries3 on the second, as
        /// Update and RemoveItem decide by name.
        /// </summary>
        private List<FastLineRenderableSeries> ChartSeriesList = new List<FastLineRenderableSeries>();

        public NewTrendGraphControl(ClientNDDADevice device, IResourceProvider stringProvider)
        {
            InitializeComponent();
            Device = device;

            StringProvider = stringProvider;
            sciChart1.DataContext = this;
            ChartSeriesList.Add(renderableSeries0);
            ChartSeriesList.Add(renderableSeries1);
            ChartSeriesList.Add(renderableSeries2);
            ChartSeriesList.Add(renderableSeries3);

            xAxis.AxisTitle = StringProvider.GetString("Time");
            // TimeSpan counts 100 ns ticks: 10*1000*1000 is 1 s and 10*10*1000*1000 is 10 s, so
            // the empty window runs from now-1 s to now+10 s.
            xAxis.VisibleRange = new DateRange(DateTime.Now.Subtract(new TimeSpan(10 * 1000 * 1000)), DateTime.Now.Add(new TimeSpan(10 * 10 * 1000 * 1000)));

            xAxis2.AxisTitle = StringProvider.GetString("Time");
            xAxis2.VisibleRange = new DateRange(DateTime.Now.Subtract(new TimeSpan(10 * 1000 * 1000)), DateTime.Now.Add(new TimeSpan(10 * 10 * 1000 * 1000)));

            // A single press on a chart stops its axis from following new data, so the user can
            // pan or zoom without the view jumping back.
            sciChart1.PreviewMouseDown += delegate
            {
                if (!ThatWasADoubleClick)
                {
                    Chart1ShowLatestWindow = false;
                }
                ThatWasADoubleClick = false;
            };

            sciChart2.PreviewMouseDown += delegate
            {
                if (!ThatWasADoubleClick)
                {
                    Chart2ShowLatestWindow = false;
                }
                ThatWasADoubleClick = false;
            };

            // A double-click only acts on a paused chart: it resumes following and snaps the
            // window to the newest data.
            sciChart1.PreviewMouseDoubleClick += delegate
            {
                if (!Chart1ShowLatestWindow)
                {
                    Chart1ShowLatestWindow = true;
                    ThatWasADoubleClick = true;
                    UpdatexAxisVisibleRange();
                }
            };

            sciChart2.PreviewMouseDoubleClick += delegate
            {
                if (!Chart2ShowLatestWindow)
                {
                    Chart2ShowLatestWindow = true;
                    ThatWasADoubleClick = true;
                    UpdatexAxisVisibleRange();
                }
            };

            sciChart1.InvalidateElement();
            sciChart2.InvalidateElement();
            // The second chart starts collapsed and its grid row gets zero height, so the first
            // chart fills the control until a second variable is added.
            sciChart2.Visibility = Visibility.Collapsed;

            TrendControl.RowDefinitions[2].MaxHeight = 0;
        }

        /// <summary>
        /// This method should be called by TrendAddVariable class to add new data item to the graph.
        /// </summary>
        /// <param name="itemName"></param>
        public bool AddItem(string itemName)
        {
            // Refuses a fifth variable with a message box, because the pool holds only four
            // series.
            if (ItemList.Count >= 4) //if 4 variables are already added, Error message box will shown on screen.
            {
                string message = StringProvider.GetString("Graph_MaximumVarSelection");
                string title = StringProvider.GetString("Graph_MessageboxTitle");
                ProlinkMessageBox.Show(message, title, ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Asterisk);
                return false;
            }

            var count = ItemList.Count;
            // The second variable opens the second chart at half the first row's height. The else
            // branch re-shows a first chart that RemoveItem hid, giving it half the second row's
            // height.
            if (count >= 1 && sciChart2.Visibility == Visibility.Collapsed)
            {
                TrendControl.RowDefinitions[2].MaxHeight = TrendControl.RowDefinitions[1].MaxHeight / 2;
                sciChart2.Visibility = Visibility.Visible;
            }
            else if (sciChart1.Visibility != Visibility.Visible)
            {
                TrendControl.RowDefinitions[1].MaxHeight = TrendControl.RowDefinitions[2].MaxHeight / 2;
                sciChart1.Visibility = Visibility.Visible;
            }

            // Sorting by name makes the lowest-named free series the one taken. Starting empty,
            // adds go to renderableSeries0, 1, 2 and 3 in turn, alternating charts; a series freed
            // by RemoveItem is reused before any higher name.
            ChartSeriesList = ChartSeriesList.OrderBy(item => item.Name).ToList();

            var renderableSeries = ChartSeriesList[0];

            ChartSeriesList.RemoveAt(0);

            // The data series is named with the raw item name; Update appends the points.
            renderableSeries.DataSeries = new XyDataSeries<DateTime, double> { SeriesName = itemName };

            // Legend data is created on the first add and reused afterwards; RemoveItem finds
            // entries again by the same localized name.
            var chart = (legendControl.LegendData as ChartDataObject);
            if (chart == null)
            {
                chart = new ChartDataObject { SeriesInfo = new ObservableCollection<SeriesInfo> { } };
            }
            SeriesInfo info = new SeriesInfo(renderableSeries);
            info.SeriesName = GetLocalizedTextForDataItem(itemName);
            info.Stroke = renderableSeries.Stroke;
            chart.SeriesInfo.Add(info);
            legendControl.LegendData = chart;
            if (renderableSeries.YAxis != null)
            {
                renderableSeries.YAxis.Visibility = Visibility.Visible;
            }
            var now = DateTime.Now;
            // Truncates to the whole second: 12:00:05.730 becomes 12:00:05.000.
            var roundedToSec = new DateTime(now.Ticks - (now.Ticks % TimeSpan.TicksPerSecond), now.Kind);
            // Only the first variable resets xAxis; every later one resets xAxis2, whichever chart
            // its series sits on. With PublishingIntervel 2 and a rounded time of 12:00:05, the
            // range is 12:00:04 to 12:00:25.
            if (count == 0)
            {
                xAxis.VisibleRange = new DateRange(roundedToSec.Subtract(new TimeSpan(10 * 1000 * 1000)), roundedToSec.Add(new TimeSpan(PublishingIntervel * 10L * 10 * 1000 * 1000)));
            }
            else
            {
                xAxis2.VisibleRange = new DateRange(roundedToSec.Subtract(new TimeSpan(10 * 1000 * 1000)), roundedToSec.Add(new TimeSpan(PublishingIntervel * 10L * 10 * 1000 * 1000)));
            }

            // Dictionary.Add throws on a name already present, so each name may be added only
            // once.
            ItemList.Add(itemName, renderableSeries);
            VariableCollectionChanged(itemName, true);
            return true;
        }
        
        /// <summary>
        /// This method should be called by TrendAddVariable class to remove already added data item from the graph.
        /// </summary>
        /// <param name="itemName"></param>
        public void RemoveItem(string itemName)
        {
            lock (_lock)
            {
                if (!ItemList.ContainsKey(itemName))
                    return;
                FastLineRenderableSeries currentRenderableSeries;
                ItemList.TryGetValue(itemName, out currentRenderableSeries);
                // The series goes back to the pool before its entry leaves ItemList; ResetGraph
                // also nulls its DataSeries.
                ResetGraph(currentRenderableSeries);

                //Remove series from legend control chart data
                var chart = (legendControl.LegendData as ChartDataObject);
                // The legend entry is matched by the localized label computed now, and the first
                // match is removed.
                var removeSeries = chart.SeriesInfo.Where(item => item.SeriesName == GetLocalizedTextForDataItem(itemName)).FirstOrDefault();
                chart.SeriesInfo.Remove(removeSeries);

                ItemList.Remove(itemName);

                // Scans the remaining items to learn which chart still holds a series, judged by
                // series name.
                bool seriesInFirstChart = false;
                bool seriesInSecondChart = false;
                foreach (var item in ItemList)
                {
                    if (item.Value.Name.Equals("renderableSeries0") || item.Value.Name.Equals("renderableSeries2"))
                    {
                        seriesInFirstChart = true;
                    }
                    else if (item.Value.Name.Equals("renderableSeries1") || item.Value.Name.Equals("renderableSeries3"))
                    {
                        seriesInSecondChart = true;
                    }
                }
                // With nothing left on the second chart, it collapses to a zero-height row. A
                // hidden first chart is shown again and takes over the row height the second had,
                // before that height is zeroed.
                if (!seriesInSecondChart)
                {
                    if (sciChart1.Visibility != System.Windows.Visibility.Visible)
                    {
                        sciChart1.Visibility = System.Windows.Visibility.Visible;
                        TrendControl.RowDefinitions[1].MaxHeight = TrendControl.RowDefinitions[2].MaxHeight;
                    }
                    sciChart2.Visibility = System.Windows.Visibility.Collapsed;
                    TrendControl.RowDefinitions[2].MaxHeight = 0;
                }
                else if (!seriesInFirstChart)
                {
                    sciChart1.Visibility = Visibility.Hidden;
                    TrendControl.RowDefinitions[1].MaxHeight = 0;
                }
                VariableCollectionChanged(itemName, false);
            }
        }

        /// <summary>
        /// Blanks the Y axis, hides the series, drops its data and puts it at the front of the
        /// pool; AddItem's sort restores name order.
        /// </summary>
        private void ResetGraph(FastLineRenderableSeries currentChart)
        {
            currentChart.YAxis.AxisTitle = string.Empty;
            currentChart.YAxis.VisibleRange = new DoubleRange(-1, 1);
            currentChart.YAxis.Visibility = Visibility.Collapsed;
            currentChart.Visibility = Visibility.Collapsed;
            currentChart.DataSeries.Clear();
            currentChart.DataSeries = null;
            ChartSeriesList.Insert(0, currentChart);
        }

        /// <summary>
        /// Appends one point per plotted item from a device batch, after scrolling the time axes,
        /// and sets each Y-axis title to the item label plus its unit.
        /// </summary>
        public void Update(ItemValueResultCollection nddaDataItemCollection)
        {
            try
            {
                // Returns before the Dispatcher check, so an empty graph never queues UI work.
                if (ItemList.Count == 0)
                {
                    return;
                }

                if (!Dispatcher.CheckAccess())
                {
                    // Dispatcher.Invoke is synchronous: a background caller blocks until the
                    // UI-thread pass has finished.
                    Dispatcher.Invoke(DispatcherPriority.Normal, new GraphUpdateDelegate(Update), nddaDataItemCollection);
                    return;
                }
                // then add points to the model

                var now = DateTime.Now;
                // Every point in one batch gets the same whole-second time stamp, so two batches
                // within one second give two points at the same X.
                var roundedToSec = new DateTime(now.Ticks - (now.Ticks % TimeSpan.TicksPerSecond), now.Kind);

                // The window is moved before this batch's points are appended.
                UpdatexAxisVisibleRange();

                foreach (ItemValueResult item in nddaDataItemCollection)
                {
                    // Batch entries that are not plotted are skipped here, though unit items among
                    // them may still be read below.
                    if (ItemList.ContainsKey(item.Name))
                    {
                        float yvalue;
                        var value = item as ItemValue;
                        var timenow = DateTime.Now;
                        timenow.ToLongTimeString();
                        // -9999 marks a missing value: a null value, text that does not parse as a
                        // float, or NaN. "12.5" plots as 12.5 and "abc" as -9999.
                        yvalue = -9999;
                        if (value == null || value.Value == null)
                        {
                            yvalue = -9999;
                        }
                        else if (float.TryParse(value.Value.ToString(), out yvalue))
                        {
                            if (float.IsNaN(yvalue))
                            {
                                yvalue = -9999;
                            }
                        }
                        else
                        {
                            yvalue = -9999;
                        }
                        // The unit comes from the item's definition: its element keyed by the
                        // localized "Unit" string names a unit data item, and that item's TypeOf
                        // picks how the text is made.
                        DataItemDefinition dataitemDefinition = Device.GetDataItemDefinition(item.Name);
                        string dataItemUnit = string.Empty;
                        if (dataitemDefinition != null && dataitemDefinition.ContainsElement(StringProvider.GetString("Unit")))
                        {
                            ElementDefinition UnitElementDefinition = dataitemDefinition.GetElement(StringProvider.GetString("Unit")) as ElementDefinition;
                            if (UnitElementDefinition != null)
                            {
                                //Adding unit value next to item name
                                DataItemDefinition unitDefinition = Device.GetDataItemDefinition(UnitElementDefinition.Value);
                                if (unitDefinition != null && unitDefinition.TypeOf == "UnitDataItem")
                                {
                                    // A plain unit item is read from the same batch, so its text
                                    // appears only when the batch carries it. Embedded NUL
                                    // characters and surrounding whitespace are trimmed.
                                    if (nddaDataItemCollection.Contains(unitDefinition.Name) && ((ItemValue)nddaDataItemCollection[unitDefinition.Name]).Value != null)
                                    {
                                        dataItemUnit = ((ItemValue)nddaDataItemCollection[unitDefinition.Name]).Value.ToString();

                                        dataItemUnit = dataItemUnit.Trim(new char[] { '\0' });
                                        dataItemUnit = dataItemUnit.Trim();
                                    }
                                }
                                else if (unitDefinition != null && unitDefinition.TypeOf == "SpecialViscosityUnitDataItem")
                                {
                                    // The cached viscosity unit object formats the text; it is
                                    // created only on first use.
                                    if (UnitdataItem == null)
                                    {
                                        UnitdataItem = new BindableViscosityUnitDataItem(unitDefinition, Device, StringProvider);
                                    }
                                    dataItemUnit = UnitdataItem.GetFormatedText();

                                    dataItemUnit = dataItemUnit.Trim(new char[] { '\0' });
                                    dataItemUnit = dataItemUnit.Trim();
                                }
                                else if (unitDefinition != null && unitDefinition.TypeOf == "TotalizerUnitDataItem")
                                {
                                    if (UnitdataItem == null)
                                    {
                                        var unitTotalizerItem = new TotalizerUnitDataItem(unitDefinition, Device, StringProvider);
                                        dataItemUnit = unitTotalizerItem.GetFormatedText();

                                        dataItemUnit = dataItemUnit.Trim(new char[] { '\0' });
                                        dataItemUnit = dataItemUnit.Trim();
                                    }
                                }
                                else if (unitDefinition != null && unitDefinition.Name == "fillTargetUnit" && dataitemDefinition.Name == "DiscreteBatchCurrentTotal")
                                {
                                    dataItemUnit = Device.GetDiscreteBatchCurrentUnit();
                                }
                                else if (unitDefinition != null && unitDefinition.TypeOf != "FixedUnitDataItem")
                                {
                                    // Other variable unit types hold an enumeration code. Codes
                                    // 252, 253 and 255 lead to a device read of the definition's
                                    // SpecialUnit item, and any other code is turned into its
                                    // enumeration text.
                                    if (nddaDataItemCollection.Contains(unitDefinition.Name))
                                    {
                                        if (((ItemValue)(nddaDataItemCollection[unitDefinition.Name])).Value != null)
                                        {
                                            int lResult = Convert.ToInt32(((ItemValue)(nddaDataItemCollection[unitDefinition.Name])).Value);

                                            if (lResult == 252 ||
                                                lResult == 253 ||
                                                lResult == 255)
                                            {
                                                object lospecialunit = null;
                                                //NDD - Read the value from device     
                                                if (StatusCode.IsGood(Device.Read(unitDefinition.SpecialUnit, out lospecialunit)) && lospecialunit != null)
                                                {
                                                    dataItemUnit = lospecialunit.ToString();

                                                    dataItemUnit = dataItemUnit.Trim(new char[] { '\0' });
                                                    dataItemUnit = dataItemUnit.Trim();
                                                }
                                            }
                                            else
                                            {
                                                EnumDataItem enumDataItem = new EnumDataItem(unitDefinition, Device, StringProvider);
                                                enumDataItem.Value = ((ItemValue)(nddaDataItemCollection[unitDefinition.Name])).Value;
                                                dataItemUnit = enumDataItem.Text;
                                            }

                                        }

                                    }
                                    else if (nddaDataItemCollection.Contains(unitDefinition.SpecialUnit))
                                    {
                                        if (((ItemValue)(nddaDataItemCollection[unitDefinition.SpecialUnit])).Value != null)
                                            dataItemUnit = ((ItemValue)(nddaDataItemCollection[unitDefinition.SpecialUnit])).Value.ToString();
                                    }
                                }
                                //[NDD-QUALIFICATION-UNIT_CFG] The unit of the mass rate variable is erroneous on the trend graph
                                else if (unitDefinition != null && unitDefinition.TypeOf == "FixedUnitDataItem")
                                {
                                    // A fixed unit shows its localized label, except the raw tube
                                    // unit, which always shows the localized "Hz" text.
                                    dataItemUnit = (unitDefinition.Name == StringProvider.GetString("RawTubeUnit"))
                                                   ? StringProvider.GetString("Hz")
                                                   : StringProvider.GetString(unitDefinition.Label);
                                }
                                //[NDD - CONFIGURATION - Concentration Unit] CurveTempConc Unit is not shown/grayed/updated in the trend graph.
                                else if (unitDefinition != null && unitDefinition.TypeOf == "CurveTempConcUnitDataItem")
                                {
                                    dataItemUnit = new CurveTempConcUnitDataItem(unitDefinition, Device, StringProvider).GetFormatedText();
                                }
                            }
                        }

                        FastLineRenderableSeries currentRenderableSeries;
                        ItemList.TryGetValue(item.Name, out currentRenderableSeries);

                        // The title starts empty, so the branch below always runs. A label
                        // "Density" with unit "g/cm3" gives "Density ( g/cm3 ) ".
                        string yAxisDataItemTitle = string.Empty;
                        if (string.IsNullOrEmpty(yAxisDataItemTitle))
                        {
                            if (!string.IsNullOrEmpty(dataItemUnit))
                            {
                                dataItemUnit = " ( " + dataItemUnit + " ) ";
                            }
                            yAxisDataItemTitle = GetLocalizedTextForDataItem(item.Name) + dataItemUnit;
                            // Same device-specific relabelling as in GetLocalizedTextForDataItem:
                            // for this identity, feature and revision, EDConcentration is titled
                            // as gas purity concentration.
                            if (Device.Identity.VendorCode == 31
                                        && Device.Identity.DeviceTypeCode == 61
                                        && Device.IsFeatureEnabled("IsOrionRelativeDensity"))
                            {
                                if (item.Name == "EDConcentration")
                                {
                                    if (Device.Identity.SoftwareRevision >= 17)
                                    {
                                        yAxisDataItemTitle = Device.ResourceProvider.GetString("GasPurityConcentration") + dataItemUnit;
                                    }
                                }
                            }
                        }

                        {
                            // call DataSeries.Append on rendersableseries.datasery 

                            if (currentRenderableSeries.Name == "renderableSeries0" || currentRenderableSeries.Name == "renderableSeries2")
                            {
                                using (sciChart1.SuspendUpdates())
                                {
                                    ((currentRenderableSeries.DataSeries) as XyDataSeries<DateTime, double>).Append(roundedToSec, yvalue);
                                    if (currentRenderableSeries.YAxis != null)
                                        currentRenderableSeries.YAxis.AxisTitle = yAxisDataItemTitle;
                                }
                            }
                            else
                            {
                                using (sciChart2.SuspendUpdates())
                                {
                                    ((currentRenderableSeries.DataSeries) as XyDataSeries<DateTime, double>).Append(roundedToSec, yvalue);
                                    // On the second chart the Y axis is also made visible again on
                                    // each point.
                                    if (currentRenderableSeries.YAxis != null)
                                    {
                                        currentRenderableSeries.YAxis.Visibility = Visibility.Visible;
                                        currentRenderableSeries.YAxis.AxisTitle = yAxisDataItemTitle;
                                    }
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged, and the rest of the batch is dropped.
                log.Error(string.Format("NewTrendGraphControl::Update Exception Captured: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Scrolls both time axes to the newest data when needed; with forClearGraph set, resets
        /// them to a fresh window instead.
        /// </summary>
        private void UpdatexAxisVisibleRange(bool forClearGraph = false)
        {
            var now = DateTime.Now;
            var roundedToSec = new DateTime(now.Ticks - (now.Ticks % TimeSpan.TicksPerSecond), now.Kind);
            if (!forClearGraph)
            {
                // DateTime.CompareTo gives -1 when xAxis ends before now+1 s, meaning data has
                // reached its right edge. Only xAxis's end is tested, yet both axes take the new
                // range.
                var visibleRange = xAxis.VisibleRange.Max.CompareTo((roundedToSec.AddSeconds(1)));
                int count = 0;
                if (ItemList.Any())
                {
                    // Only the first ItemList entry's point count is used.
                    count = ItemList.FirstOrDefault().Value.DataSeries.XValues.Count;
                }

                // Example: with xAxis ending at 12:00:15, the update at 12:00:15 compares it with
                // 12:00:16, gets -1 and scrolls. Exceeding pointstoplot also scrolls, even before
                // the edge is reached.
                if (visibleRange == -1 || count > pointstoplot)
                {
                    // Right edge is one second past now (1*10*1000*1000 ticks), and the left edge
                    // comes from GetValidXAxisMinValue.
                    var newRange = new DateRange(GetValidXAxisMinValue(), roundedToSec.Add(new TimeSpan(1 * 10 * 1000 * 1000)));
                    // A paused chart keeps its range; only followed charts animate.
                    if (Chart1ShowLatestWindow)
                    {
                        xAxis.AnimateVisibleRangeTo(newRange, TimeSpan.FromMilliseconds(10));
                    }
                    if (Chart2ShowLatestWindow)
                    {
                        xAxis2.AnimateVisibleRangeTo(newRange, TimeSpan.FromMilliseconds(10));
                    }
                }
            }
            else
            {
                // Same one-second-back, PublishingIntervel*10-second-ahead window that AddItem
                // sets, applied to both axes.
                xAxis.VisibleRange = new DateRange(roundedToSec.Subtract(new TimeSpan(10 * 1000 * 1000)), roundedToSec.Add(new TimeSpan(PublishingIntervel * 10L * 10 * 1000 * 1000)));
                xAxis2.VisibleRange = new DateRange(roundedToSec.Subtract(new TimeSpan(10 * 1000 * 1000)), roundedToSec.Add(new TimeSpan(PublishingIntervel * 10L * 10 * 1000 * 1000)));
            }
        }

        /// <summary>
        /// Picks the left edge of the scrolling window from the first ItemList entry only, because
        /// every path through the loop breaks or returns after it.
        /// </summary>
        private DateTime GetValidXAxisMinValue()
        {
            var now = DateTime.Now;
            DateTime? xAxisMinvalue = now;
            foreach (var i in ItemList)
            {
                var renderableSeries = i.Value;
                now = Convert.ToDateTime(renderableSeries.XAxis.VisibleRange.Min);
                int count = renderableSeries.DataSeries.XValues.Count;

                // With no points yet, the result is DateTime.Now.
                if (count == 0)
                {
                    break;
                }

                if (count > pointstoplot)
                {
                    // Keeps the newest points in view: with 15 points and pointstoplot 10, the
                    // index is 15-9=6, so points 6 to 14 stay visible.
                    xAxisMinvalue = renderableSeries.DataSeries.XValues[count - (pointstoplot - 1)] as DateTime?;
                    break;
                }

                // Below the limit, the window starts at the first point.
                xAxisMinvalue = renderableSeries.DataSeries.XValues[0] as DateTime?;

                break;
            }
            return Convert.ToDateTime(xAxisMinvalue);
        }

        /// <summary>
        /// Chooses display text for an item: the device's dynamic label first, then the tag's label
        /// looked up as a resource key, and the raw name when there is no device, no tag or an
        /// exception.
        /// </summary>
        private string GetLocalizedTextForDataItem(string name)
        {
            if (Device == null)
            {
                log.Error("NewTrendGraphControl::GetLocalizedTextFOrDataItem Device instance is null");
                return name;
            }

            try
            {
                var result = Device.NDDADeviceConfiguration.GetDataItemTag(name);
                if (result == null)
                {
                    return name;
                }

                var label = Device.GetDynamicLabel(result.Name);
                if (string.IsNullOrWhiteSpace(label))
                {
                    if (Device.Identity.VendorCode == 31
                        && Device.Identity.DeviceTypeCode == 61
                        && Device.IsFeatureEnabled("IsOrionRelativeDensity"))
                    {
                        if (result.Name == "EDConcentration")
                        {
                            if (Device.Identity.SoftwareRevision >= 17)
                            {
                                // The localized text is also written back into the tag's Label.
                                result.Label = Device.ResourceProvider.GetString("GasPurityConcentration");
                                return result.Label;
                            }
                        }
                    }
                    // The tag's Label is used as a resource key here, not shown as is.
                    return StringProvider.GetString(result.Label);
                }
                return label;
            }
            catch (Exception ex)
            {
                log.Error(string.Format("NewTrendGraphControl::GetLocalizedTextFOrDataItem Exception Captured: {0}", ex.Message));
            }
            return name;
        }

        /// <summary>
        /// To save graph in a file.
        /// </summary>
        internal void ExportGraph()
        {
            // Lets the user pick a file, then saves a double-resolution snapshot of the whole
            // control, PNG-encoded.
            var dialog = new SaveFileDialog();

            dialog.Filter = "Jpeg Image(*.jpg)\"|*.jpg";
            dialog.Title = "Save as";
            dialog.FileName = "Trend";
            dialog.AddExtension = true;

            dialog = (SaveFileDialog)ProLinkSettings.CreateOrSaveDialogPath(dialog, "NewTrendGraph");
            DialogResult dialogresult = dialog.ShowDialog();
            string filePath = dialog.FileName;

            // Puts the working directory back to the application path, whatever folder the dialog
            // left it in.
            Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);

            // On cancel nothing is written, and the remembered folder is updated only on OK.
            if (dialogresult == System.Windows.Forms.DialogResult.OK)
            {
                ProLinkSettings.DialogPathUpdate("NewTrendGraph", dialog.FileName.ToString());
                // Twice the pixels at twice 96 DPI keeps the layout size but doubles detail: an
                // 800x600 control gives a 1600x1200 image.
                RenderTargetBitmap rtb = new RenderTargetBitmap((int)(TrendControl.ActualWidth) * 2, (int)(TrendControl.ActualHeight) * 2, 96 * 2, 96 * 2, PixelFormats.Pbgra32);
                rtb.Render(TrendControl);

                PngBitmapEncoder pngImage = new PngBitmapEncoder();
                pngImage.Frames.Add(BitmapFrame.Create(rtb));

                using (Stream fileStream = System.IO.File.Create(filePath))
                {
                    pngImage.Save(fileStream);
                }
            }
        }

        /// <summary>
        /// This method prints graph.
        /// </summary>
        internal void PrintGraph()
        {

            // Prints a snapshot of the control after the user confirms the print dialog; the page
            // content is drawn in PrintTextFileHandler.
            PrintDocument printDocument = new PrintDocument();
            printDocument.PrintPage += new PrintPageEventHandler(PrintTextFileHandler);
            System.Windows.Forms.PrintDialog printDlg = new System.Windows.Forms.PrintDialog();


            printDocument.DocumentName = "Print Document";
            printDlg.Document = printDocument;
            printDlg.AllowSelection = true;
            printDlg.AllowSomePages = true;

            if (printDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                printDocument.Print();
            }
        }

        /// <summary>
        /// Renders the same double-resolution snapshot as ExportGraph, round-trips it through PNG
        /// into a System.Drawing image and draws it at offset (10, 50). HasMorePages is never set,
        /// so one page prints.
        /// </summary>
        private void PrintTextFileHandler(object sender, PrintPageEventArgs ev)
        {
            RenderTargetBitmap rtb = new RenderTargetBitmap((int)(TrendControl.ActualWidth) * 2, (int)(TrendControl.ActualHeight) * 2, 96 * 2, 96 * 2, PixelFormats.Pbgra32);
            rtb.Render(TrendControl);

            PngBitmapEncoder pngImage = new PngBitmapEncoder();
            pngImage.Frames.Add(BitmapFrame.Create(rtb));
            using (MemoryStream memoryStream = new MemoryStream())
            {
                pngImage.Save(memoryStream);
                System.Drawing.Image image = System.Drawing.Image.FromStream(memoryStream);
                ev.Graphics.DrawImage(image, 10, 50);
            }
        }

        /// <summary>
        /// This method to clear graph.
        /// </summary>
        public void ClearGraph()
        {
            // Empties every series and axis but keeps the variables assigned, then resets both
            // time windows. The follow flags are left unchanged.
            try
            {
                using (sciChart1.SuspendUpdates())
                {
                    // Loops over all items, second-chart series included, while only the first
                    // chart's updates are suspended.
                    foreach (var i in ItemList)
                    {
                        var renderableSeries = i.Value;
                        renderableSeries.YAxis.Clear();
                        renderableSeries.DataSeries.Clear();
                    }
                    xAxis.Clear();
                }
                if (sciChart2.Visibility == System.Windows.Visibility.Visible)
                {
                    using (sciChart2.SuspendUpdates())
                        xAxis2.Clear();
                }
                UpdatexAxisVisibleRange(true);
            }
            catch (Exception ex)
            {
                log.Error(string.Format("NewTrendGraphControl::ClearGraph Exception Captured: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Dispose clears and drops every list and axis reference, so the control cannot be used
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                if (ItemList != null)
                {
                    foreach (var item in ItemList)
                    {
                        // Listeners hear that each variable is removed before its series is torn
                        // down.
                        VariableCollectionChanged(item.Key, false);
                        var currentRenderableSeries = item.Value;
                        currentRenderableSeries.XAxis.Clear();
                        currentRenderableSeries.YAxis.AxisTitle = null;
                        currentRenderableSeries.YAxis.Clear();
                        currentRenderableSeries.YAxis = null;
                        currentRenderableSeries.DataSeries.Clear();
                        currentRenderableSeries.DataSeries = null;
                    }

                    xAxis.AxisTitle = null;
                    xAxis2.AxisTitle = null;
                    xAxis.Clear();
                    xAxis2.Clear();

                    // With the axes, ItemList and pool set to null, later calls such as Update,
                    // AddItem or ClearGraph would dereference them.
                    xAxis = null;
                    xAxis2 = null;

                    ItemList.Clear();
                    ItemList = null;

                    sciChart1.Dispose();
                    sciChart2.Dispose();
                }

                if (ChartSeriesList != null)
                {
                    ChartSeriesList.Clear();
                    ChartSeriesList = null;
                }
            }
        }

        /// <summary>
        /// This method to update publishing rate.
        /// </summary>
        /// <param name="updateRate"></param>
        /// <param name="points"></param>
        internal void UpdatePublishRate(int updateRate, string points)
        {
            // Sets the window length multiplier and the point limit. Convert.ToInt32 throws
            // FormatException on non-numeric text and returns 0 for null.
            PublishingIntervel = updateRate;
            pointstoplot = Convert.ToInt32(points);
            // Changing the rate makes any paused chart follow the newest data again, as a
            // double-click would.
            if (!Chart1ShowLatestWindow)
            {
                Chart1ShowLatestWindow = true;
                ThatWasADoubleClick = true;
                UpdatexAxisVisibleRange();
            }
            if (!Chart2ShowLatestWindow)
            {
                Chart2ShowLatestWindow = true;
                ThatWasADoubleClick = true;
                UpdatexAxisVisibleRange();
            }
        }
    }
}
