/*
 * Hosts a ProEssentials line chart inside a WPF control and plots up to four named variables over
 * time. Two variables go on the left Y axis (subsets 0 and 2) and two on the right (subsets 1 and
 * 3). The constructor configures the chart before it assigns the resource provider, because the
 * provider's setter writes into the chart's menu. AddItem records each variable in a name-keyed
 * list guarded by a lock. Update and UpdateFromDB then write one value per variable into the
 * column _Counter, label that column with a timestamp, and advance the counter. Both update
 * methods marshal to the dispatcher thread when called from another thread, and ClearGraph does
 * the same.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Threading;
using log4net;
using Microsoft.Practices.Composite.Events;
using ProLink.Controls;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using Gigasoft.ProEssentials;
using ProLink.Core;
using ProLink.Infrastructure.Events;
using ProLink.MessageBox;
using Gigasoft.ProEssentials.EventArg;
using Gigasoft.ProEssentials.Enums;
using AxisLocation = ProLink.Controls.AxisLocation;
using Microsoft.Practices.CompositeUI.Commands;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Interaction logic for MarineBunkerGraphControl.xaml
    /// </summary>
    public partial class MarineBunkerGraphControl : UserControl
    {
        #region Supporting Types

        /// <summary>
        /// Matches Update and UpdateFromDB, so either method can re-invoke itself through
        /// Dispatcher.Invoke.
        /// </summary>
        public delegate void GraphUpdateDelegate(ItemValueResultCollection nddaDataItemCollection);
        private delegate void ClearGraphDelegate();

        #region Events
        /// <summary>
        /// Raised by VariableCollectionChanged after AddItem has placed a variable, with the item
        /// name and true.
        /// </summary>
        public event TrendVariableModified VariablesModified;
        #endregion
        #endregion

        private static readonly ILog log = LogManager.GetLogger(typeof(MarineBunkerGraphControl));

        /// <summary>
        /// Index of the chart column that the next Update or UpdateFromDB call writes. It only
        /// grows, until ClearGraph resets it to 0.
        /// </summary>
        private int _Counter = 0;

        private IDeviceContext Context;

        public Pego proTrendControl;
        public ContextMenu cmnuRemoveVariable;
        private IEventAggregator _EventAggregator;

        /// <summary>
        /// Applies to each axis, so the whole graph holds at most 2 * 2 = 4 variables. This matches
        /// PeData.Subsets = 4.
        /// </summary>
        private readonly int MAX_VARIABLE_PER_AXIS = 2;

        private readonly string MAXIMIZED = "Maximized";
        /// <summary>
        /// This constant and the label constants after it are resource keys that StringProvider
        /// resolves to display text.
        /// </summary>
        private readonly string MAXIMUM_VARIABLE_SELECTION_LABEL = "Graph_MaximumVarSelection";
        private readonly string MESSAGEBOX_TITLE_LABEL = "Graph_MessageboxTitle";
        private readonly string AXIS_SELECTION_LABEL = "Graph_AxisSelection";
        /// <summary>
        /// Looked up by variable name through Contains(name) and the name indexer. Every access
        /// except Update's goes through _lock.
        /// </summary>
        private TrendItemList _ItemList = new TrendItemList();
        private object _lock = new object();

        /// <summary>
        /// Shared across the loop in Update and UpdateFromDB, so the timestamp of the last
        /// processed item becomes the column's point label.
        /// </summary>
        private string _TimeStamp = String.Empty;
        public string _SubsetName = String.Empty;

        private readonly string MAXIMIZE_LABEL = "Graph_Maximize";

        #region Constructors

        public MarineBunkerGraphControl(IDeviceContext context)
        {
            // The chart is created and configured first. The StringProvider assignment below calls
            // CustomizeContextMenu, which writes into proTrendControl.
            proTrendControl = new Pego();
            SetGraphProperties();
            var trendGraphHost = new WindowsFormsHost();
            trendGraphHost.Child = proTrendControl;
            this.AddChild(trendGraphHost);

            Context = context;
            this.StringProvider = context.ResourceProvider;
            SetTrendGraphControlProperties();
        }

        #endregion

        #region Public members

        /// <summary>
        /// Starts all four subsets hidden (SubsetsToShow = 0) with empty labels. AddItem shows a
        /// subset once it is assigned, and subset hot spots are enabled for click handling.
        /// </summary>
        private void SetTrendGraphControlProperties()
        {
            for (int i = 0; i < 4; i++)
            {
                proTrendControl.PeLegend.SubsetsToLegend[i] = i;
                proTrendControl.PeString.SubsetLabels[i] = "";
                proTrendControl.PeData.SubsetsToShow[i] = 0;
            }

            proTrendControl.PeUserInterface.HotSpot.Subset = true;
        }

        #region Commands
        [CommandHandler("ExportGraph")]
        public void ExportGraph(object sender, EventArgs e)
        {
            this.ShowExportDialog();
        }
        #endregion

        /// <summary>
        /// Rejects the add with a localized message box once 4 variables exist. Otherwise it falls
        /// through to the axis-picking overload.
        /// </summary>
        public void AddItem(String itemName, bool isManualSelection)
        {
            if (GetVariableCount() == (this.MAX_VARIABLE_PER_AXIS * 2))
            {
                string message = this.StringProvider.GetString(this.MAXIMUM_VARIABLE_SELECTION_LABEL);
                string title = this.StringProvider.GetString(this.MESSAGEBOX_TITLE_LABEL);
                ProlinkMessageBox.Show(message, title);
                return;
            }
            this.AddItem(itemName);
        }


        /// <summary>
        /// Fills the left axis first, then the right. When both hold 2 variables, the call returns
        /// without notice or event.
        /// </summary>
        public void AddItem(String itemName)
        {
            if (GetVariableCount(AxisLocation.Left) < MAX_VARIABLE_PER_AXIS)
                this.AddItem(itemName, AxisLocation.Left);
            else if (GetVariableCount(AxisLocation.Right) < MAX_VARIABLE_PER_AXIS)
                this.AddItem(itemName, AxisLocation.Right);
            else
                return;


        }

        /// <summary>
        /// Assigns the first free subset slot on the requested axis, configures that subset's axis,
        /// color and legend, and fills its data row with nulls. Duplicate names are ignored. A full
        /// right axis falls back to the left. A full left axis falls back to the right only when
        /// the right has room, so the two fallbacks cannot recurse endlessly. Example: left holds
        /// subset 0, so Indexes {0,2} minus 0 leaves 2, and index = 2.
        /// </summary>
        public void AddItem(String itemName, AxisLocation axis)
        {
            lock (_lock)
            {
                foreach (TrendItem var in _ItemList)
                {
                    if (var.Name.Equals(itemName))
                        return;
                }
                int index = 0;
                if (axis == AxisLocation.Left)
                {
                    var Indexes = new List<int> { 0, 2 };
                    foreach (TrendItem var in _ItemList)
                    {
                        if (var.Axis == AxisLocation.Left)
                            Indexes.Remove(var.SubsetIndex);
                    }
                    if (Indexes.Count > 0)
                        index = Indexes[0];
                    else
                    {
                        // The left axis is full, so the item moves to the right axis when that
                        // axis has room. The
                        // recursive call re-takes the same lock, which is fine because Monitor
                        // locks are reentrant.
                        if (GetVariableCount(AxisLocation.Right) < MAX_VARIABLE_PER_AXIS)
                            AddItem(itemName, AxisLocation.Right);
                        return;
                    }


                }
                else
                {
                    // Right-axis items use the odd subsets 1 and 3. The free slot is found the
                    // same way as on the left.
                    var Indexes = new List<int> { 1, 3 };
                    foreach (TrendItem var in _ItemList)
                    {
                        if (var.Axis == AxisLocation.Right)
                            Indexes.Remove(var.SubsetIndex);
                    }
                    if (Indexes.Count > 0)
                        index = Indexes[0];
                    else
                    {
                        // If the left axis is also full, the left branch sees the right count at 2
                        // and returns, so this recursion ends after one hop.
                        AddItem(itemName, AxisLocation.Left);
                        return;
                    }
                }
                TrendItem newItem = new TrendItem(itemName, index, axis);
                _ItemList.Add(newItem);
                this.proTrendControl.PeLegend.Show = true;

                if (axis == AxisLocation.Left)
                {
                    if (index == 0)
                    {
                        this.proTrendControl.PeGrid.WorkingAxis = 0;
                    }
                    else
                    {
                        // Sets the first two axis groups to two subsets each, so the second subset
                        // on an axis shares it with the first instead of taking its own axis.
                        // WorkingAxis 1 then directs the following settings to the second group.
                        this.proTrendControl.PeGrid.MultiAxesSubsets[0] = 2;
                        this.proTrendControl.PeGrid.MultiAxesSubsets[1] = 2;
                        this.proTrendControl.PeGrid.WorkingAxis = 1;
                    }

                    this.proTrendControl.PeString.YAxisLabel = string.Empty;

                    // Colors the axis with the subset's own color, so the axis and its line can be
                    // matched by eye.
                    this.proTrendControl.PeColor.YAxis = this.proTrendControl.PeColor.SubsetColors[index];

                    this.proTrendControl.PeLegend.SubsetsToLegend[index] = index;
                    this.proTrendControl.PeString.SubsetLabels[index] = GetLocalizedTextForDataItem(itemName);
                    this.proTrendControl.PeData.SubsetsToShow[index] = 1;
                }
                else
                {
                    if (index == 1)
                    {
                        this.proTrendControl.PeGrid.WorkingAxis = 0;
                    }
                    else
                    {
                        this.proTrendControl.PeGrid.MultiAxesSubsets[0] = 2;
                        this.proTrendControl.PeGrid.MultiAxesSubsets[1] = 2;
                        this.proTrendControl.PeGrid.WorkingAxis = 1;
                    }


                    this.proTrendControl.PeString.RYAxisLabel = string.Empty;
                    // Set to 1 here, where SetGraphProperties starts it at 0.
                    this.proTrendControl.PePlot.RYAxisComparisonSubsets = 1;
                    this.proTrendControl.PeColor.RYAxis = this.proTrendControl.PeColor.SubsetColors[index];

                    this.proTrendControl.PeLegend.SubsetsToLegend[index] = index;
                    this.proTrendControl.PeString.SubsetLabels[index] = GetLocalizedTextForDataItem(itemName);
                    this.proTrendControl.PeData.SubsetsToShow[index] = 1;
                }

                this.proTrendControl.PeFunction.ReinitializeResetImage();
                this.proTrendControl.PePlot.SubsetLineTypes[index] = LineType.ThinSolid;
                // Restored to 0 after the per-axis setup, so later writes that depend on
                // WorkingAxis do not land on axis 1 by default.
                this.proTrendControl.PeGrid.WorkingAxis = 0;
                this.proTrendControl.PeGrid.Option.MultiAxisStyle = MultiAxisStyle.GroupAllAxes;

                // Pre-fills the new subset's row with the null marker -9999 (see NullDataValue)
                // for every column already in use, and at least 20. Example: _Counter 35 clears
                // columns 0..34, and _Counter 5 clears columns 0..19. This prevents stale values
                // from showing as plotted points.
                int endPoint = _Counter > 20 ? _Counter : 20;
                for (var i = 0; i < endPoint; i++)
                {
                    this.proTrendControl.PeData.Y[index, i] = -9999;
                }
                this.proTrendControl.PeFunction.ReinitializeResetImage();
            }

            // Raised outside the lock, and reached on each path that did not return early,
            // including after a fallback recursion has already raised it once.
            VariableCollectionChanged(itemName, true);
        }

        public bool ContainsItem(String name)
        {
            lock (_lock)
            {
                if (_ItemList.Contains(name))
                    return true;
            }

            return false;
        }
        /// <summary>
        /// Returns the variable count of the Left or the Right axis
        /// </summary>
        /// <param name="location">AxisLocation.Left or AxisLocation.Right axis</param>
        public int GetVariableCount(AxisLocation location)
        {
            int varibleCount = 0;
            lock (_lock)
            {
                foreach (TrendItem var in _ItemList)
                {
                    if (var.Axis == location)
                        varibleCount++;
                }
            }


            return varibleCount;
        }
        /// <summary>
        /// Returns the total variable count over both axes
        /// </summary>
        public int GetVariableCount()
        {
            int varibleCount = 0;
            lock (_lock)
            {
                varibleCount = _ItemList.Count;
            }


            return varibleCount;
        }

        /// <summary>
        /// Returns AxisLocation.Unknown for a name not in the list.
        /// </summary>
        public AxisLocation GetAxisLocation(String dataItem)
        {
            lock (_lock)
            {
                if (_ItemList.Contains(dataItem))
                    return _ItemList[dataItem].Axis;
            }

            return AxisLocation.Unknown;
        }


        /// <summary>
        /// Resolves the item's configured label through the device configuration. It falls back to
        /// the raw name when no tag is found or when the lookup throws, and logs the exception in
        /// that case.
        /// </summary>
        private string GetLocalizedTextForDataItem(string name)
        {
            try
            {
                var dataItemDefinition = ((Device)Context.Device).NDDADeviceConfiguration.GetDataItemTag(name);

                if (dataItemDefinition == null)
                    return name;

                return this.StringProvider.GetString(dataItemDefinition.Label);
            }
            catch (Exception ex)
            {
                log.Error("Unable to get localized sting", ex);
            }
            return name;
        }

        /// <summary>
        /// Clears the cached label on every item and blanks both axis titles, so the next update
        /// rebuilds them.
        /// </summary>
        private void ClearAxisLabel()
        {
            lock (_lock)
            {
                foreach (TrendItem var in _ItemList)
                {
                    var.AxisLabel = null;
                }
            }
            this.proTrendControl.PeString.YAxisLabel = string.Empty;
            this.proTrendControl.PeString.RYAxisLabel = string.Empty;
        }

        /// <summary>
        /// Writes one live sample per variable into column _Counter, rebuilds each axis title with
        /// its unit, then advances the counter and scrolls. If any tracked variable is missing from
        /// the collection, the method returns before the counter moves. Values already written for
        /// earlier items then stay in that column until the next call overwrites them. Exceptions
        /// are caught and discarded.
        /// </summary>
        public void Update(ItemValueResultCollection nddaDataItemCollection)
        {
            try
            {

                if (_ItemList.Count == 0)
                    return;

                if (this.Dispatcher.CheckAccess())
                {
                    foreach (TrendItem trendValue in _ItemList)
                    {
                        if (nddaDataItemCollection.Contains(trendValue.Name) == false)
                            return;

                        var itemValue = nddaDataItemCollection[trendValue.Name];

                        _TimeStamp = itemValue.Timestamp.ToString(this.StringProvider.GetString("TimeFormat"));

                        // Null and NaN both become the -9999 null marker, which makes a gap in the
                        // line. A value that fails float.TryParse leaves val at 0, the value
                        // TryParse assigns on failure. For example, "abc" is plotted as 0.
                        float val = -9999;
                        if (itemValue.Value == null)
                            val = -9999;
                        else if (float.TryParse(itemValue.Value.ToString(), out val) && float.IsNaN(val))
                            val = -9999;

                        this.proTrendControl.PeData.Y[trendValue.SubsetIndex, _Counter] = val;
                        DataItemDefinition tag = Context.Device.GetDataItemDefinition(itemValue.Name);
                        string unit = string.Empty;
                        // The item's own unit is the default. It is replaced when the tag has a
                        // Unit element that points to another data item: for a non-fixed unit
                        // item, by that item's current enum text, or by the value of its
                        // SpecialUnit item; for a FixedUnit item, by the localized text of its
                        // configured value.
                        unit = itemValue.Unit;
                        if (tag != null && tag.ContainsElement(StringProvider.GetString("Unit")))
                        {
                            ElementDefinition unitElement = tag.GetElement(StringProvider.GetString("Unit")) as ElementDefinition;
                            if (unitElement != null)
                            {
                                DataItemDefinition unitVariable = Context.Device.GetDataItemDefinition(unitElement.Value);

                                if (unitVariable != null && unitVariable.TypeOf != StringProvider.GetString("FixedUnit"))
                                {
                                    if (nddaDataItemCollection.Contains(unitVariable.Name))
                                    {
                                        if (nddaDataItemCollection[unitVariable.Name].Value != null)
                                        {
                                            EnumDataItem unitValue = new EnumDataItem(unitVariable, Context.Device, this.StringProvider);
                                            unitValue.Value = nddaDataItemCollection[unitVariable.Name].Value;
                                            unit = unitValue.Text;
                                        }
                                    }
                                    else if (unitVariable.SpecialUnit != null && nddaDataItemCollection.Contains(unitVariable.SpecialUnit) && nddaDataItemCollection[unitVariable.SpecialUnit].Value != null)
                                    {
                                        unit = (nddaDataItemCollection[unitVariable.SpecialUnit].Value).ToString();
                                    }
                                }
                                else if (unitVariable != null && unitVariable.TypeOf == StringProvider.GetString("FixedUnit"))
                                {
                                    unit = StringProvider.GetString(unitVariable.Value);
                                }
                            }
                        }

                        if (!string.IsNullOrEmpty(unit))
                            unit = " ( " + unit + " ) ";

                        var itemName = trendValue.Name;
                        // CorrectedDensity is labeled with the BunkerMonitorCorrectedDensity text
                        // instead of its own.
                        if (trendValue.Name == StringProvider.GetString("CorrectedDensity"))
                        {
                            itemName = StringProvider.GetString("BunkerMonitorCorrectedDensity");
                        }
                        trendValue.AxisLabel = GetLocalizedTextForDataItem(itemName) + unit;

                        // With both axis titles shared per side, the item processed last on a side
                        // sets that side's title.
                        if (trendValue.Axis == AxisLocation.Left)
                        {
                            if (trendValue.SubsetIndex == 0)
                            {
                                this.proTrendControl.PeGrid.WorkingAxis = 0;
                            }
                            else
                            {
                                this.proTrendControl.PeGrid.WorkingAxis = 1;
                            }

                            this.proTrendControl.PeString.YAxisLabel = trendValue.AxisLabel;
                        }
                        else
                        {
                            if (trendValue.SubsetIndex == 1)
                            {
                                this.proTrendControl.PeGrid.WorkingAxis = 0;
                            }
                            else
                            {
                                this.proTrendControl.PeGrid.WorkingAxis = 1;
                            }

                            this.proTrendControl.PeString.RYAxisLabel = trendValue.AxisLabel;
                        }
                    }

                    // Labels the column just filled, then advances. Example: _Counter 7 labels
                    // column 7 and becomes 8.
                    this.proTrendControl.PeString.PointLabels[_Counter++] = this._TimeStamp;

                    // After 20 columns, the view scrolls so the newest points stay visible. 20
                    // matches PointsToGraph.
                    if (_Counter >= 20)
                    {

                        this.proTrendControl.PeUserInterface.Scrollbar.HorzScrollPos = _Counter;
                        this.proTrendControl.PeUserInterface.Scrollbar.PointsToGraphInit = PointsToGraphInit.Last;
                    }

                    // Grows the chart one column at a time as the counter reaches its end.
                    // Example: Points 20 and _Counter 20 give Points 21, and column 20 is
                    // pre-nulled with an empty label.
                    if (_Counter >= this.proTrendControl.PeData.Points)
                    {
                        this.proTrendControl.PeData.Points = this.proTrendControl.PeData.Points + 1;
                        for (var i = 0; i <= 4; i++)
                        {
                            this.proTrendControl.PeData.Y[i, _Counter] = -9999;
                        }
                        this.proTrendControl.PeString.PointLabels[_Counter] = "";

                    }

                    this.proTrendControl.PeFunction.ReinitializeResetImage();
                    this.proTrendControl.Invalidate();
                    this.proTrendControl.Update();
                }
                else
                {
                    // Blocks the caller until the UI thread has run Update with the same
                    // collection.
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new GraphUpdateDelegate(this.Update), nddaDataItemCollection);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Replays stored samples in the same way as Update, with three differences. It holds _lock
        /// for the whole pass, skips variables missing from a record instead of aborting, and
        /// rebuilds an axis title only when the title is unset or lacks the record's unit text. A
        /// null or empty collection is ignored.
        /// </summary>
        public void UpdateFromDB(ItemValueResultCollection nddaDataItemCollection)
        {
            try
            {
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new GraphUpdateDelegate(this.UpdateFromDB), nddaDataItemCollection);
                    return;
                }

                lock (_lock)
                {
                    if (nddaDataItemCollection == null || nddaDataItemCollection.Count == 0)
                        return;

                    if (_ItemList.Count == 0)
                        return;

                    if (this.Dispatcher.CheckAccess())
                    {
                        foreach (TrendItem trendValue in _ItemList)
                        {
                            if (nddaDataItemCollection.Contains(trendValue.Name))
                            {
                                var itemValue = nddaDataItemCollection[trendValue.Name];
                                _TimeStamp = itemValue.Timestamp.ToString(StringProvider.GetString("TimeFormat"));

                                float val = -9999;
                                if (itemValue.Value == null)
                                    val = -9999;
                                else if (float.TryParse(itemValue.Value.ToString(), out val) && float.IsNaN(val))
                                    val = -9999;

                                this.proTrendControl.PeData.Y[trendValue.SubsetIndex, _Counter] = val;
                                if (itemValue.Unit != null && itemValue.Unit != null)
                                {
                                    // Skips relocalizing when the current title already contains
                                    // the unit, which avoids repeated string lookups for every
                                    // replayed row.
                                    if (trendValue.AxisLabel == null || !trendValue.AxisLabel.Contains(itemValue.Unit.ToString()))
                                    {
                                        var unit = GetLocalizedString(itemValue.Unit);

                                        var itemName = trendValue.Name;
                                        // Here APIAvgCorrectedDensity is the item relabeled, using
                                        // the BunkermonitorCorrectedDensity key.
                                        if (trendValue.Name == StringProvider.GetString("APIAvgCorrectedDensity"))
                                        {
                                            itemName = StringProvider.GetString("BunkermonitorCorrectedDensity");
                                        }

                                        trendValue.AxisLabel = GetLocalizedTextForDataItem(itemName);
                                        if (!string.IsNullOrEmpty(unit))
                                            trendValue.AxisLabel = trendValue.AxisLabel + " (" + unit + ")    ";

                                        if (trendValue.Axis == AxisLocation.Left)
                                        {
                                            if (trendValue.SubsetIndex == 0)
                                            {
                                                this.proTrendControl.PeGrid.WorkingAxis = 0;
                                            }
                                            else
                                            {
                                                this.proTrendControl.PeGrid.WorkingAxis = 1;
                                            }

                                            this.proTrendControl.PeString.YAxisLabel = trendValue.AxisLabel;
                                        }
                                        else
                                        {
                                            if (trendValue.SubsetIndex == 1)
                                            {
                                                this.proTrendControl.PeGrid.WorkingAxis = 0;
                                            }
                                            else
                                            {
                                                this.proTrendControl.PeGrid.WorkingAxis = 1;
                                            }

                                            this.proTrendControl.PeString.RYAxisLabel = trendValue.AxisLabel;
                                        }
                                    }

                                }
                            }
                        }

                       

                        this.proTrendControl.PeString.PointLabels[_Counter++] = this._TimeStamp;

                        if (_Counter >= 20)
                        {

                            this.proTrendControl.PeUserInterface.Scrollbar.HorzScrollPos = _Counter;
                            this.proTrendControl.PeUserInterface.Scrollbar.PointsToGraphInit = PointsToGraphInit.Last;
                        }

                        if (_Counter >= this.proTrendControl.PeData.Points)
                        {
                            this.proTrendControl.PeData.Points = this.proTrendControl.PeData.Points + 1;
                            for (var i = 0; i <= 4; i++)
                            {
                                this.proTrendControl.PeData.Y[i, _Counter] = -9999;
                            }
                            this.proTrendControl.PeString.PointLabels[_Counter] = "";

                        }

                        this.proTrendControl.PeFunction.ReinitializeResetImage();
                        this.proTrendControl.Invalidate();
                        this.proTrendControl.Update();
                    }
                    else
                    {
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new GraphUpdateDelegate(this.Update), nddaDataItemCollection);
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Nulls the first four rows for columns 0.._Counter-1, blanks point labels 0.._Counter,
        /// and restarts at column 0. Tracked variables, their subsets and PeData.Points are kept,
        /// so plotting resumes on the same variables.
        /// </summary>
        public void ClearGraph()
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.proTrendControl.PeFunction.Reinitialize();

                this.proTrendControl.PeFunction.ResetImage(0, 0);

                for (int i = 0; i < 4; i++)
                {
                    for (int j = 0; j < _Counter; j++)
                    {
                        this.proTrendControl.PeData.Y[i, j] = -9999;
                    }
                }

                for (int i = 0; i <= _Counter; i++)
                {
                    this.proTrendControl.PeString.PointLabels[i] = string.Empty;
                }

                _Counter = 0;

                this.proTrendControl.PeFunction.ReinitializeResetImage();
                this.proTrendControl.Refresh();
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ClearGraphDelegate(ClearGraph));
            }
        }

        public void PrintGraph()
        {
            // Opens the chart library's print dialog.
            this.proTrendControl.PeFunction.Dialog.Print(true, 100, 100);
        }

        /// <summary>
        /// Any existing file at that path is deleted first. The chart is then written there as a
        /// 670 by 567 JPEG.
        /// </summary>
        public void SaveGraphImage(String imageName)
        {
            if (System.IO.File.Exists(imageName))
            {
                System.IO.File.Delete(imageName);
            }
            this.proTrendControl.PeFunction.Image.JpegToFile(670, 567, imageName);
        }

        #endregion

        #region Private members

        /// <summary>
        /// Copies nothing and checks only that subscribers exist. The handler runs on the thread
        /// that called AddItem.
        /// </summary>
        private void VariableCollectionChanged(String itemName, bool isAdded)
        {
            if (this.VariablesModified != null)
                VariablesModified(itemName, isAdded);
        }

        #endregion

        #region Properties
        public string MainTitle
        {
            get { return this.proTrendControl.PeString.MainTitle; }
            set
            {
                // Each chart text change needs ReinitializeResetImage to rebuild the cached image;
                // otherwise the old title remains drawn.
                this.proTrendControl.PeString.MainTitle = value;
                this.proTrendControl.PeFunction.ReinitializeResetImage();
            }
        }

        public string SubTitle
        {
            get { return this.proTrendControl.PeString.SubTitle; }
            set
            {
                this.proTrendControl.PeString.SubTitle = value;
                this.proTrendControl.PeFunction.ReinitializeResetImage();
            }
        }

        private IResourceProvider _stringProvider;
        /// <summary>
        /// Assigning a provider immediately relocalizes the custom Maximize menu item, so it
        /// requires proTrendControl to exist already.
        /// </summary>
        public IResourceProvider StringProvider
        {
            set
            {
                _stringProvider = value;
                this.CustomizeContextMenu();
            }
            get
            {
                return _stringProvider;
            }
        }



        #endregion

        /// <summary>
        /// Sets the chart's initial state: 4 subsets, 20 visible and allocated points, line
        /// plotting, horizontal zoom, and -9999 as the null value. NullDataGaps makes the line
        /// break at nulls. The loop pre-fills columns 0..20 of every subset with that null value.
        /// </summary>
        protected void SetGraphProperties()
        {

            //// Configure Section 
            proTrendControl.PeConfigure.PrepareImages = true;
            proTrendControl.PeConfigure.CacheBmp = true;
            proTrendControl.PeColor.QuickStyle = QuickStyle.MediumShadow;
            proTrendControl.PeConfigure.ImageAdjustBottom = 20;
            proTrendControl.PeConfigure.ImageAdjustLeft = 20;
            proTrendControl.PeConfigure.ImageAdjustRight = 20;
            proTrendControl.PeConfigure.ImageAdjustTop = 5;
            proTrendControl.PeFont.Label.Bold = true;

            //// Data Section        
            proTrendControl.PeData.Points = 20;
            proTrendControl.PeData.Precision = DataPrecision.TwoDecimals;

            proTrendControl.PeGrid.Configure.AltFreqThreshold = 25;

            //// User Interface
            proTrendControl.PeUserInterface.Scrollbar.HorzScrollPos = 1;
            this.proTrendControl.PeData.SubsetByPoint = false;
            // Every -9999 written elsewhere in this class relies on this setting to be drawn as
            // missing data.
            this.proTrendControl.PeData.NullDataValue = -9999;
            this.proTrendControl.PeGrid.Style = GridStyle.Thin;
            this.proTrendControl.PeGrid.LineControl = GridLineControl.Both;
            this.proTrendControl.PeUserInterface.Allow.Zooming = AllowZooming.Horizontal;
            this.proTrendControl.PeUserInterface.Scrollbar.CursorPageAmount = 20;
            this.proTrendControl.PeUserInterface.Scrollbar.ScrollingSubsets = 10;
            this.proTrendControl.PeUserInterface.Scrollbar.ScrollingVertZoom = true;
            proTrendControl.PeGrid.ForceVerticalPoints = ForceVerticalPoints.Slanted;
            proTrendControl.PeGrid.Configure.ManualScaleControlY = ManualScaleControl.None;
            proTrendControl.PeGrid.Configure.AutoMinMaxPadding = 20;

            proTrendControl.PeGrid.Configure.ManualMaxDataString = "000.00";
            proTrendControl.PeGrid.Configure.ManualMaxPointLabel = "0000.0";

            proTrendControl.PeGrid.PointsToGraph = 20;

            //// Plotting
            proTrendControl.PePlot.Method = GraphPlottingMethod.Line;
            proTrendControl.PePlot.MethodII = GraphPlottingMethodII.Default;
            
            proTrendControl.PePlot.MarkDataPoints = true;
            proTrendControl.PePlot.Option.NullDataGaps = true;
            proTrendControl.PePlot.RYAxisComparisonSubsets = 0;

            proTrendControl.PePlot.Option.NegativeFromXAxis = true;

            //// String
            proTrendControl.PeString.MainTitle = string.Empty;     
            proTrendControl.PeString.SubTitle = string.Empty;
            proTrendControl.PeString.RYAxisLabel = string.Empty;
            proTrendControl.PeString.YAxisLabel = string.Empty;
            proTrendControl.PeString.XAxisLabel = "Time";
            proTrendControl.PeString.PointLabels[19] = string.Empty;

            proTrendControl.PeLegend.SubsetsToLegend[0] = -1;
            proTrendControl.PeLegend.SimpleLine = true;
            proTrendControl.PeLegend.SimplePoint = true;

            proTrendControl.PeLegend.Style = LegendStyle.OneLine;

            proTrendControl.PeUserInterface.Scrollbar.PointsToGraph = 20;

            proTrendControl.PeUserInterface.Allow.Maximization = false;

            proTrendControl.PeConfigure.RenderEngine = RenderEngine.GdiPlus;
            proTrendControl.PeConfigure.AntiAliasGraphics = true;
            proTrendControl.PeConfigure.AntiAliasText = true;
            proTrendControl.PeData.Subsets = 4;
            this.FontSize = 15;

            this.proTrendControl.PeUserInterface.Dialog.Subsets = false;

            for (int j = 0; j < proTrendControl.PeData.Subsets; j++)
            {
                for (int i = 0; i <= 20; i++)
                {
                    proTrendControl.PeData.Y[j, i] = -9999;
                }
                proTrendControl.PeData.X[0, j] = -9999;
            }

            this.proTrendControl.PeFunction.ReinitializeResetImage();
        }

        /// <summary>
        /// Adds the localized Maximize entry as custom menu item 0, which
        /// proTrendControl_PeCustomMenu handles by index.
        /// </summary>
        private void CustomizeContextMenu()
        {
            this.proTrendControl.PeUserInterface.Menu.CustomMenuText[0] = GetLocalizedString(MAXIMIZE_LABEL);
            this.proTrendControl.PeUserInterface.Menu.CustomMenuLocation[0] = CustomMenuLocation.BelowSeparator;
            this.proTrendControl.PeFunction.ReinitializeResetImage();
        }

        public void ShowCustomizeDialog()
        {
            this.proTrendControl.PeFunction.Dialog.Customize(PageIDs.First);
        }

        public void ShowExportDialog()
        {
            this.proTrendControl.PeFunction.Dialog.Export();
        }

        /// <summary>
        /// Returns the key itself when no provider is set, so callers always get a non-null label
        /// for a non-null key.
        /// </summary>
        public string GetLocalizedString(string label)
        {
            string returnString = label;
            if (_stringProvider != null)
            {
                returnString = _stringProvider.GetString(label);
            }

            return returnString;
        }

        /// <summary>
        /// Menu index 0 is the Maximize entry added by CustomizeContextMenu. It keeps the entry
        /// checked and publishes ShowMaximizedTrendViewEvent with an empty payload, but only when
        /// an event aggregator is set.
        /// </summary>
        private void proTrendControl_PeCustomMenu(object sender, CustomMenuEventArgs e)
        {
            int menuIndex = e.MenuIndex;
            // Check to see if the 'Maximize' menu option is selected and publish the ShowMaximizedTrendViewEvent event.
            switch (menuIndex)
            {
                case 0:
                    // Check this menu option always 
                    this.proTrendControl.PeUserInterface.Menu.CustomMenu[0, 0] = CustomMenu.Checked;
                    this.proTrendControl.PeUserInterface.Menu.CustomMenu[1, 0] = CustomMenu.Checked;
                    this.proTrendControl.PeFunction.ReinitializeResetImage();

                    if (_EventAggregator != null)
                    {
                        ShowMaximizedTrendViewEvent showMaximizedTrendControlEvent;
                        showMaximizedTrendControlEvent = _EventAggregator.GetEvent<ShowMaximizedTrendViewEvent>();

                        if (showMaximizedTrendControlEvent != null)
                        {
                            showMaximizedTrendControlEvent.Publish(String.Empty);
                        }
                    }
                    break;

            }


        }
    }
}
