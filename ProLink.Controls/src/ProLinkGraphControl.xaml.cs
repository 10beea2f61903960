using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using Gigasoft.ProEssentials;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Microsoft.Practices.Composite.Events;
using Unity;
using System.Windows.Media;
using WinForms = System.Windows.Forms;
using ProLink.UI;


namespace ProLink.Controls
{
	/// <summary>
	/// Interaction logic for ProLinkGraphControl.xaml
	/// </summary>
	public partial class ProLinkGraphControl : System.Windows.Controls.UserControl, IProLinkControlEx
	{
		protected Pego proTrendControl;
		public ProLinkGraphControl()
		{
			InitializeComponent();
		}

		#region IProLinkControl Members
		public ControlDefinition Definition { get; set; }
		public IDeviceWidget DeviceWidget { get; set; }
		public IDeviceContext Context { get; set; }
		public bool Enabled { get; set; }
		public bool Visible { get; set; }
		public bool HideorShowVisibility { get; set; }

		/// <summary>
		/// Initializes the instance of the graph control.
		/// </summary>
		public void Initialize()
		{
			proTrendControl = new Pego();
			string resourcePath;
			int languageID;
			// The chart's own resource strings are switched only when a matching language entry is
			// found; otherwise its defaults stay.
			if (InternalizationXmlHandler.Singleton.GetProEssentialsProperties(ProLinkSettings.Language, out resourcePath, out languageID))
				proTrendControl.PeFunction.ChangeResoureces(resourcePath, languageID, true, true);
			// Properties are set before the control is hosted, so the first paint already uses
			// them.
			SetGraphProperties();
			WindowsFormsHost trendHost = new WindowsFormsHost();
			trendHost.Child = proTrendControl;
			this.grdTrendGraph.Children.Add(trendHost);
		}

		#region Properties

		/// <summary>
		/// An item list that maintains the items to be shown on the graph..
		/// </summary>
		protected TrendItemList ItemList = new TrendItemList();
		/// <summary>
		/// This is the index where the next sample is written and labelled. Starting at 20 puts the
		/// first live sample just past the 20 pre-filled gap points. For example, the first Update
		/// writes index 20, the count becomes 21, and Points grows from 20 to 21.
		/// </summary>
		private int _DataPointCount = 20;

		#endregion

		public void Close()
		{ }

		public Unity.IUnityContainer Container { get; set; }

		public IEventAggregator EventAggregator { get; set; }

		/// <summary>
		/// This is where any kind of graph properties to be set.
		/// </summary>
		protected void SetGraphProperties()
		{
			// PrepareImages and CacheBmp make the chart draw from a cached image. For that reason,
			// every change in this class ends with ReinitializeResetImage.
			proTrendControl.PeConfigure.PrepareImages = true;
			proTrendControl.PeConfigure.CacheBmp = true;
			proTrendControl.PeColor.QuickStyle = Gigasoft.ProEssentials.Enums.QuickStyle.MediumShadow;

			proTrendControl.PeConfigure.ImageAdjustBottom = 20;
			proTrendControl.PeConfigure.ImageAdjustLeft = 20;
			proTrendControl.PeConfigure.ImageAdjustRight = 20;
			proTrendControl.PeConfigure.ImageAdjustTop = 5;
			proTrendControl.PeFont.Label.Bold = true;

			proTrendControl.PeData.Points = 20;
			proTrendControl.PeData.Precision = Gigasoft.ProEssentials.Enums.DataPrecision.TwoDecimals;
			proTrendControl.PeGrid.Configure.AltFreqThreshold = 25; // set alt grid lines etc is there are >= 25 data points 
			proTrendControl.PeUserInterface.Scrollbar.HorzScrollPos = 1;
			proTrendControl.PeData.SubsetByPoint = false;
			// our graph supports NaN values (gaps) 
			proTrendControl.PeData.NullDataValue = -9999;
			proTrendControl.PeGrid.Style = Gigasoft.ProEssentials.Enums.GridStyle.Thin;
			proTrendControl.PeGrid.LineControl = Gigasoft.ProEssentials.Enums.GridLineControl.Both;
			// allow zooming 
			proTrendControl.PeUserInterface.Allow.Zooming = Gigasoft.ProEssentials.Enums.AllowZooming.Horizontal;
			// initial amount for PageUp/PageDown and CursorMode=PageScroll 
			proTrendControl.PeUserInterface.Scrollbar.CursorPageAmount = 20;
			// How much to scroll right/left when scrolling is needed 
			proTrendControl.PeUserInterface.Scrollbar.ScrollingSubsets = 10;
			// By default, we will vertical zoom the scale when scrolling
			// when the value on a subset has gone out of range. We will set the marker (red dash to the right)
			// when this happens 
			proTrendControl.PeUserInterface.Scrollbar.ScrollingVertZoom = true;
			proTrendControl.PeGrid.ForceVerticalPoints = Gigasoft.ProEssentials.Enums.ForceVerticalPoints.Slanted;
			proTrendControl.PeGrid.Configure.ManualScaleControlY = Gigasoft.ProEssentials.Enums.ManualScaleControl.None;
			// AutoMinMax by definition finds the min and max of 
			// the data to fit. One way we can help it look better would be to increase
			// the padding. User can zoom so we do not need to fit tightly. In general
			// it looks better to fit (and scroll) with some breathing room. 
			proTrendControl.PeGrid.Configure.AutoMinMaxPadding = 20;

			// MaxDataString is our value-axis label guide. Here we provide it a 2 dec place
			// floating point number, one
			// number for every character in the string.
			proTrendControl.PeGrid.Configure.ManualMaxDataString = "000.00";

			// MaxPointLabel is our time-scale label guide. When a data field is
			// a string (cat axis label) ProEssentials stretches the graph
			// to fit the widest data field and allows enough space on axis
			// for any label. This is not effective when we are scrolling because
			// labels go off view and screws that up. Here again we provide
			// an example string, one
			// number for every character.
			proTrendControl.PeGrid.Configure.ManualMaxPointLabel = "0000.0";

			proTrendControl.PeGrid.PointsToGraph = 20;

			// setup plotting 
			// our plotting methed draws a line from one data point to the next,
			// as opposed to step-mode which draws horizontal line for
			// whole point width and vertical line to rise or fall.
			proTrendControl.PePlot.Method = Gigasoft.ProEssentials.Enums.GraphPlottingMethod.Line;
			// This resets MethodII to its default so it does not combine with the Line method.
			proTrendControl.PePlot.MethodII = default(Gigasoft.ProEssentials.Enums.GraphPlottingMethodII);
			// show data points 
			proTrendControl.PePlot.MarkDataPoints = true;
			proTrendControl.PePlot.Option.NullDataGaps = true;

			// indicates that no comparison subset is associated to the right vertical axis yet
			proTrendControl.PePlot.RYAxisComparisonSubsets = 0;

			proTrendControl.PePlot.Option.NegativeFromXAxis = true;

			//provide default graph title and axis label
			proTrendControl.PeString.MainTitle = string.Empty;
			proTrendControl.PeString.SubTitle = string.Empty;
			proTrendControl.PeString.RYAxisLabel = string.Empty;
			proTrendControl.PeString.YAxisLabel = string.Empty;
			proTrendControl.PeString.XAxisLabel = "Time";

			//initial point lables (set length to data points)
			proTrendControl.PeString.PointLabels[19] = string.Empty;

			// setup legend 
			proTrendControl.PeLegend.SubsetsToLegend[0] = -1;
			proTrendControl.PeLegend.SimpleLine = true;
			proTrendControl.PeLegend.SimplePoint = true;
			proTrendControl.PeLegend.Style = Gigasoft.ProEssentials.Enums.LegendStyle.OneLine;

			// setup scroll bar 
			proTrendControl.PeUserInterface.Scrollbar.PointsToGraph = 20;
			proTrendControl.PeUserInterface.Allow.Maximization = false;

			// Use our Rendering engine which is Windows GDI but can use advanced features including
			// hard-ware acceleration and advanced curve samples
			// and stroke line sampling avoid spirals and nasty artifacts 
			proTrendControl.PeConfigure.RenderEngine = Gigasoft.ProEssentials.Enums.RenderEngine.GdiPlus;
			proTrendControl.PeConfigure.AntiAliasGraphics = true;
			proTrendControl.PeConfigure.AntiAliasText = true;

			// Four subsets: two per Y axis, matching the index pairs used in AddItem.
			proTrendControl.PeData.Subsets = 4;
			this.FontSize = 15;
			proTrendControl.PeUserInterface.Dialog.Subsets = false;

			//initialize all values to gaps 
			for (int index = 0; index < proTrendControl.PeData.Subsets; index++)
			{
				// This covers indices 0..20 (21 points, one past the 20 configured), so index 20
				// is already a gap before the first sample lands there.
				for (int pt = 0; pt <= 20; pt++)
				{
					proTrendControl.PeData.Y[index, pt] = -9999;
				}

				proTrendControl.PeData.X[0, index] = -9999;
			}

			// reset image 
			proTrendControl.PeFunction.ReinitializeResetImage();
		}

		public void AddItem(string itemName, AxisLocation axis)
		{
			//first check if the item is already on the trend
			if (ItemList.Contains(itemName)) return; //if the item is already on trend, we do not need to add it again.
			if (ItemList.Count >= 4) return; //all four subsets on both axes are in use, so there is no place to show the item.

			int subsetIndex = 0;

			if (axis == AxisLocation.Left_Y)
			{
				//in order to add the item on Left Y axis, we need to know if the axis is being primarily used by 2 items or just one item.
				List<int> remainingSubsetIndices = new List<int> { 0, 2 };
				foreach (TrendItem eachItem in ItemList)
				{
					if (eachItem.Axis == AxisLocation.Left_Y)
						remainingSubsetIndices.Remove(eachItem.SubsetIndex);
				}
				//if we have one place where we can show the item on LEFT Y axis, use it.
				if (remainingSubsetIndices.Count > 0)
					subsetIndex = remainingSubsetIndices[0];
				else //there is no place where we can show the item with the given axis, so lets use the Right Y axis.
				{
					// If the left axis is full, the item moves to the right axis. The stored
					// TrendItem then records Right_Y, not the requested axis.
					this.AddItem(itemName, AxisLocation.Right_Y);
					return;
				}
			}
			else
			{
				//in order to add the item on Right Y axis, we need to know if the axis is being primarily used by 2 items or just one item.
				List<int> remainingSubsetIndices = new List<int> { 1, 3 };
				foreach (TrendItem eachItem in ItemList)
				{
					if (eachItem.Axis == AxisLocation.Right_Y)
						remainingSubsetIndices.Remove(eachItem.SubsetIndex);
				}

				//if we have one place where we can show the item on RIGHT Y axis, use it.
				if (remainingSubsetIndices.Count > 0)
					subsetIndex = remainingSubsetIndices[0];
				else //there is no place where we can show the item with the given axis, so lets use the LEFT Y axis.
				{
					// If the right axis is full, the item moves to the left axis. The count check
					// at the top ensures that side then has room.
					this.AddItem(itemName, AxisLocation.Left_Y);
					return;
				}
			}

			//create an item to add to list (we need to know the subset index inorder to create item, so it would be wise to create it based on the value arrived from above
			//Left or Right Y axis usage discovery logic)
			TrendItem item = new TrendItem(itemName, subsetIndex, axis);

			//now we add the item to the list to keep track of the item, axis and subset index that is being used.
			ItemList.Add(item);

			//enable the legend always, because, if there are no items, it will not be shown anyway.
			proTrendControl.PeLegend.Show = true;

			if (axis == AxisLocation.Left_Y)
			{
				if (subsetIndex == 0)
					proTrendControl.PeGrid.WorkingAxis = 0;
				else
				{
					// Splitting the subsets 2 and 2 puts subsets 0-1 on one axis group and 2-3 on
					// the other. WorkingAxis 1 then targets the second group.
					proTrendControl.PeGrid.MultiAxesSubsets[0] = 2;
					proTrendControl.PeGrid.MultiAxesSubsets[1] = 2;
					proTrendControl.PeGrid.WorkingAxis = 1;
				}
				proTrendControl.PeString.YAxisLabel = string.Empty;
				proTrendControl.PeColor.YAxis = proTrendControl.PeColor.SubsetColors[subsetIndex];
				proTrendControl.PeLegend.SubsetsToLegend[subsetIndex] = subsetIndex;
				proTrendControl.PeString.SubsetLabels[subsetIndex] = itemName;
				proTrendControl.PeData.SubsetsToShow[subsetIndex] = 1;
			}
			else
			{
				if (subsetIndex == 1)
				{
					proTrendControl.PeGrid.MultiAxesSubsets[0] = 2;
					proTrendControl.PeGrid.MultiAxesSubsets[1] = 2;
					proTrendControl.PeGrid.WorkingAxis = 0;
				}
				else
				{
					proTrendControl.PeGrid.MultiAxesSubsets[0] = 2;
					proTrendControl.PeGrid.MultiAxesSubsets[1] = 2;
					proTrendControl.PeGrid.WorkingAxis = 1;
				}
				proTrendControl.PeString.RYAxisLabel = string.Empty;
				// This links the right Y axis to a comparison subset, so it is drawn once any
				// right-side item exists.
				proTrendControl.PePlot.RYAxisComparisonSubsets = 1;
				proTrendControl.PeColor.RYAxis = proTrendControl.PeColor.SubsetColors[subsetIndex];
				proTrendControl.PeLegend.SubsetsToLegend[subsetIndex] = subsetIndex;
				proTrendControl.PeString.SubsetLabels[subsetIndex] = itemName;
				proTrendControl.PeData.SubsetsToShow[subsetIndex] = 1;
			}

			// reset image 
			proTrendControl.PeFunction.ReinitializeResetImage();
			proTrendControl.PePlot.SubsetLineTypes[subsetIndex] = Gigasoft.ProEssentials.Enums.LineType.ThinSolid;

			// setting the NEW WorkingAxis for multi-axis has powerful effects, and 
			// this must be the last action taken when the value is initially set
			// to a value other than Main (zero). In man situations, you set this
			// value back to Main right after changing the graophics settings.
			// do that now, but know that you can switch axis by setting a new WorkingAxis
			// as often as needed.
			proTrendControl.PeGrid.WorkingAxis = 0;  // always start with 0 as working axis.
			proTrendControl.PeGrid.Option.MultiAxisStyle = Gigasoft.ProEssentials.Enums.MultiAxisStyle.GroupAllAxes;


			//initialize data for the subset
			for (int index = 0; index < _DataPointCount; index++)
				proTrendControl.PeData.Y[subsetIndex, index] = -9999;

			// reset image 
			proTrendControl.PeFunction.ReinitializeResetImage();
		}

		public void RemoveItem(string itemName)
		{
			if (!(ItemList.Contains(itemName))) return;

			//get the item from the list and remove it from the list
			TrendItem itemObject = ItemList[itemName];
			ItemList.Remove(itemName);

			//remove it from the graph
			for (int index = 0; index < _DataPointCount; index++)
				proTrendControl.PeData.Y[itemObject.SubsetIndex, index] = -9999;

			// The subset becomes free for reuse by AddItem, since the free-slot lists are rebuilt
			// from ItemList on each add.
			proTrendControl.PeString.SubsetLabels[itemObject.SubsetIndex] = string.Empty;
			proTrendControl.PeData.SubsetsToShow[itemObject.SubsetIndex] = 0;

			if (ItemList.Count == 0) //may require attention in cases where items are directly removed from collection
			{
				// This clears labels 0.._DataPointCount inclusive before the count is reset.
				for (int pt = 0; pt <= _DataPointCount; pt++)
					proTrendControl.PeString.PointLabels[pt] = string.Empty;

				proTrendControl.PeData.Points = 20;
				proTrendControl.PeUserInterface.Scrollbar.HorzScrollPos = 1;
				proTrendControl.PeUserInterface.Scrollbar.PointsToGraph = 20;
				// With zero the next sample goes to index 0. This differs from the initial 20,
				// because the earlier points were just cleared rather than pre-filled.
				_DataPointCount = 0;

				//change styles for legend and others since none of the items are shown
				proTrendControl.PePlot.RYAxisComparisonSubsets = 0;
				proTrendControl.PeColor.YAxis = System.Drawing.Color.Black;
				proTrendControl.PeGrid.MultiAxesSubsets[0] = 0;
				proTrendControl.PeGrid.MultiAxesSubsets[1] = 0;
				proTrendControl.PeGrid.Option.MultiAxisStyle = Gigasoft.ProEssentials.Enums.MultiAxisStyle.None;
			}

			// reset image 
			proTrendControl.PeFunction.ReinitializeResetImage();
			// Invalidate followed by Refresh forces an immediate repaint rather than waiting for
			// the next paint message.
			proTrendControl.Invalidate();
			proTrendControl.Refresh();
		}

		public void Update(ItemValueResultCollection nddaDataItemCollection)
		{
			//only update if there is at least one item to trend
			if (ItemList.Count == 0)
				return;
			// Off the UI thread this method does nothing; no marshalling is done here.
			if (this.Dispatcher.CheckAccess()) 
			{
			foreach (TrendItem trendItem in ItemList)
			{
				// If any trended item is missing from the collection, the whole sample is dropped.
				// No timestamp is added and the point count does not advance.
				if (!nddaDataItemCollection.Contains(trendItem.Name))
					return;

				float value;
				ItemValue item = nddaDataItemCollection[trendItem.Name];

				// A null or NaN value is stored as a gap. If TryParse fails, it sets value to 0,
				// so an unparsable value plots as 0.
				value = -9999;
				if (item.Value == null) value = -9999;
				else if (float.TryParse(item.Value.ToString(), out value) && float.IsNaN(value) == true)
					value = -9999;

				proTrendControl.PeData.Y[trendItem.SubsetIndex, _DataPointCount] = value;

				DataItemDefinition def = Context.Device.GetDataItemDefinition(((ProLink.Core.ItemIdentifier)(item)).Name);
				string units = string.Empty;

				// Axis labels are set only on an item's first sample. After that, AxisLabel is
				// non-null and the rest of the loop body is skipped.
				if (trendItem.AxisLabel != null) continue;

				if (!string.IsNullOrEmpty(units))
					units = " ( " + units + " ) ";

				trendItem.AxisLabel = trendItem.Name + units;

				if (trendItem.Axis == AxisLocation.Left_Y)
				{
					if (trendItem.SubsetIndex == 0)
						proTrendControl.PeGrid.WorkingAxis = 0;
					else
						proTrendControl.PeGrid.WorkingAxis = 1;
					proTrendControl.PeString.YAxisLabel = trendItem.AxisLabel;
				}
				else
				{
					if (trendItem.SubsetIndex == 1)
						proTrendControl.PeGrid.WorkingAxis = 0;
					else
						proTrendControl.PeGrid.WorkingAxis = 1;
					proTrendControl.PeString.RYAxisLabel = trendItem.AxisLabel;
				}
			}

			//update the time stamp on the graph
			proTrendControl.PeString.PointLabels[_DataPointCount++] = DateTime.Now.ToString();

			//move the last view to the right (for once we crossed 20 points)
			if (_DataPointCount >= 20)
			{
				proTrendControl.PeUserInterface.Scrollbar.HorzScrollPos = _DataPointCount;
				proTrendControl.PeUserInterface.Scrollbar.PointsToGraphInit = Gigasoft.ProEssentials.Enums.PointsToGraphInit.LastPoints;
			}

			//grow the data by one point once the current points are used up
			if (_DataPointCount >= proTrendControl.PeData.Points)
			{
				proTrendControl.PeData.Points = proTrendControl.PeData.Points + 1;

				for (int i = 0; i <= 4; i++)
					proTrendControl.PeData.Y[i, _DataPointCount] = -9999;
				proTrendControl.PeString.PointLabels[_DataPointCount] = "";
			}

			// reset image 
			proTrendControl.PeFunction.ReinitializeResetImage();
			proTrendControl.Invalidate();
			proTrendControl.Update();
			}
		}

		public void OnCultureChanged(string culture)
		{
			
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// This drops references and empties the item list; the chart control itself is left to its
		/// host.
		/// </summary>
		protected virtual void Dispose(bool isDisposable)
		{
			if (isDisposable)
			{
				this.DeviceWidget = null;
				this.Context = null;
				this.Definition = null;
				this.Container = null;
				this.EventAggregator = null;
				if (ItemList != null)
				{
					ItemList.Clear();
					// After this, ItemList is null, so the item methods expect no further calls.
					ItemList = null;
				}
			}
		}

		#endregion
	}
}
