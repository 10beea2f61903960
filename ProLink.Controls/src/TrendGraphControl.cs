/*
 * Plots up to four device variables as trend lines in a ProEssentials chart inside this control,
 * two per Y axis, and lets the user remove them from a right-click menu. Variables come in through
 * the AddItem overloads, which choose an axis and a free subset slot (0 and 2 on the left axis, 1
 * and 3 on the right) and record a TrendItem in _ItemList. RemoveItem is reached from the chart's
 * custom menu or from the WPF context menu. Update and KDVUpdate take value collections, move onto
 * the dispatcher thread, write one point column at _Counter, build axis labels with units through
 * GetUnitText and SetAxisLabel, and add point columns as needed. VariablesModified tells
 * subscribers about every add and remove.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Gigasoft.ProEssentials;
using System.IO;
using Gigasoft.ProEssentials.Enums;
using Gigasoft.ProEssentials.Structs;
using Gigasoft.ProEssentials.EventArg;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using ProLink.MessageBox;

namespace ProLink.Controls
{
    public class TrendGraphControl : GraphControl
    {
        #region Private Members

        /// <summary>
        /// Index of the next point column to write and the number of columns written since the last
        /// clear; Update and KDVUpdate advance it, and RemoveItem and ClearGraph reset it to 0.
        /// </summary>
        private int _Counter;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Number of variables one Y axis may hold; the axis-choosing AddItem overloads check it
        /// before placing a variable.
        /// </summary>
        private readonly int MAX_VARIABLE_PER_AXIS = 2;
        /// <summary>
        /// Resource keys passed to StringProvider, not display text.
        /// </summary>
        readonly string MAXIMUM_VARIABLE_SELECTION_LABEL = "Graph_MaximumVarSelection";
        readonly string MESSAGEBOX_TITLE_LABEL = "Graph_MessageboxTitle";
        readonly string AXIS_SELECTION_LABEL = "Graph_AxisSelection";
        readonly string CONTEXT_MENU_REMOVETRENDS_LABEL = "Graph_RemoveTrends";

        private readonly ClientNDDADevice _Device;
        private BindableViscosityUnitDataItem UnitdataItem;

        /// <summary>
        /// Value records gathered by Update when ProcessVizPath is set; they pile up until
        /// ClearTrendSet or ClearGraph empties the list.
        /// </summary>
        private readonly List<ImportTrendLog> importForCsvTrend = new List<ImportTrendLog>();
        /// <summary>
        /// Guards _ItemList in the lookup, count and remove methods, and while the menus read it.
        /// </summary>
        private readonly object _lock = new object();
        private string _TimeStamp = string.Empty;

        #endregion

        #region Public Members

        /// <summary>
        /// Raised with the variable name and true after AddItem places a variable, and with false
        /// after RemoveItem drops one.
        /// </summary>
        public event TrendVariableModified VariablesModified;

        /// <summary>
        /// The trended variables, keyed by name; each entry owns one chart subset index and one
        /// axis.
        /// </summary>
        public TrendItemList _ItemList = new TrendItemList();
        /// <summary>
        /// When zero, RemoveItem skips the redraw and UpdateRemoveVariableMenu leaves the custom
        /// remove menu unchanged.
        /// </summary>
        public byte PublishingIntervel = 1;
        public string _SubsetName = string.Empty;

        /// <summary>
        /// Signatures used to re-invoke Update and KDVUpdate on the dispatcher thread when they are
        /// called from elsewhere.
        /// </summary>
        public delegate void GraphUpdateDelegate(ItemValueResultCollection nddaDataItemCollection);
        public delegate void KDVGraphUpdateDelegate(ItemValueResultCollection nddaDataItemCollection, DateTime datetime);

        #endregion

        #region Constructor

        /// <summary>
        /// StringProvider has to be set before ApplyLabels and before the menu header lookup,
        /// because both read resources through it. Chart events are wired first, then the four
        /// subsets are reset, and last the one-item WPF menu used for removing a clicked line is
        /// built.
        /// </summary>
        public TrendGraphControl(ClientNDDADevice device, IResourceProvider stringProvider)
        {
            _Device = device;
            StringProvider = stringProvider;
            ApplyLabels();

            //custom Right Click Menu
            proTrendControl.PeCustomMenu += proTrendControl_PeCustomMenu;
            proTrendControl.MouseDown += proTrendControl_MouseDown;
            proTrendControl.Click += proTrendControl_Click;
            proTrendControl.MouseClick += proTrendControl_MouseClick;
            //Properties of Trend Graph Control
            SetTrendGraphControlProperties();

            //Context Menu
            cmnuRemoveVariable = new System.Windows.Controls.ContextMenu();
            System.Windows.Controls.MenuItem item = new System.Windows.Controls.MenuItem();
            item.Header = StringProvider.GetString("RemoveGraph");
            item.Click += new System.Windows.RoutedEventHandler(cmnuRemoveVariable_Click);
            cmnuRemoveVariable.Items.Add(item);
        }

        /// <summary>
        /// Any left click on the chart closes the WPF remove menu, so it never stays open after
        /// focus moves back to the plot.
        /// </summary>
        void proTrendControl_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {            
            cmnuRemoveVariable.IsOpen = false;            
        }

        /// <summary>
        /// Prepares subsets 0 to 3 as hidden lines with empty labels, each mapped to its own legend
        /// entry, so AddItem only has to fill in a label and show the subset.
        /// </summary>
        private void SetTrendGraphControlProperties()
        {
            // Four subsets, one for each slot AddItem can give out.
            for (int i = 0; i < 4; i++)
            {
                //Show Legends
                proTrendControl.PeLegend.SubsetsToLegend[i] = i;
                //Initialize SubsetLabel
                proTrendControl.PeString.SubsetLabels[i] = "";
                //Show Subsets
                proTrendControl.PeData.SubsetsToShow[i] = 0;
            }

            //Only HotSpot will return subset number for the line else return point number     
            proTrendControl.PeUserInterface.HotSpot.Subset = true;
        }

        #endregion

        #region Context Menu

        /// <summary>
        /// On a right click over a plotted line, hides the chart's own menu and opens the WPF
        /// remove menu under the cursor. The subset index of the clicked line is stored in the menu
        /// item's Tag, where cmnuRemoveVariable_Click reads it back.
        /// </summary>
        private void proTrendControl_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {            
            cmnuRemoveVariable.IsOpen = false;            
            System.Drawing.Point location = new System.Drawing.Point();

            // The hot spot has to be computed at the mouse position before GetHotSpotData can
            // report what lies under it.
            proTrendControl.PeFunction.GetHotSpot(e.X, e.Y);
            var hsd = proTrendControl.PeFunction.GetHotSpotData();

            if (e.Button == MouseButtons.Right && hsd.Type == HotSpotType.Subset)
            {
                var subset = 0;
                // Data1 holds the subset index here, because SetTrendGraphControlProperties sets
                // HotSpot.Subset.
                subset = hsd.Data1;
                
                // Hides the built-in menu so it does not open alongside the WPF one;
                // cmnuRemoveVariable_Click and proTrendControl_Click turn it back on.
                proTrendControl.PeUserInterface.Menu.Show = false;
                location.X = e.X;
                location.Y = e.Y;
                System.Drawing.Point proTrendControltopLeftLocation = proTrendControl.PointToScreen(new System.Drawing.Point(0, 0));
                var presentationSource = PresentationSource.FromVisual(this);

                // The WPF menu is placed by margin in screen coordinates: the chart's screen
                // origin plus the cursor X, with a fixed vertical offset instead of the cursor Y.
                cmnuRemoveVariable.Margin = new Thickness(proTrendControltopLeftLocation.X + location.X,
                           proTrendControltopLeftLocation.Y + 56, cmnuRemoveVariable.Margin.Right, cmnuRemoveVariable.Margin.Bottom);
                cmnuRemoveVariable.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;

                (cmnuRemoveVariable.Items[0] as System.Windows.Controls.MenuItem).Tag = subset;
                cmnuRemoveVariable.Tag = subset;
                cmnuRemoveVariable.IsOpen = true;
            }
        }
        /// <summary>
        /// Turns the subset index stored in the menu item's Tag back into a TrendItem and removes
        /// it by name. Lookup failures are logged. The built-in chart menu is turned back on and
        /// the chart redrawn in every case, even when nothing was removed.
        /// </summary>
        private void cmnuRemoveVariable_Click(object sender, RoutedEventArgs e)
        {
            var item = sender as System.Windows.Controls.MenuItem;
            if (item != null)
            {
                if (item.Tag != null)
                {
                    try
                    {
                        int SubsetIndex = Convert.ToInt32(item.Tag);
                        TrendItem trendItem = null;
                        // The lock covers only the search; RemoveItem takes the lock again for
                        // itself.
                        lock (_lock)
                        {
                            foreach (TrendItem Titem in _ItemList)
                            {
                                if (Titem.SubsetIndex == SubsetIndex)
                                {
                                    trendItem = Titem;
                                    break;
                                }
                            }
                        }
                        // No match means that subset's variable was removed after the menu opened,
                        // so there is nothing to do.
                        if (trendItem != null)
                        {
                            RemoveItem(Guid.Empty, trendItem.Name);
                        }
                    }
                    catch (Exception exception)
                    {
                        log.Error("Not able to remove the variable through context menu", exception);
                    }
                }
            }
            proTrendControl.PeUserInterface.Menu.Show = true;
            proTrendControl.PeFunction.ReinitializeResetImage();
        }

        /// <summary>
        /// A left click turns the built-in chart menu back on after a right click on a line hid it.
        /// </summary>
        private void proTrendControl_Click(object sender, EventArgs e)
        {
            proTrendControl.PeUserInterface.Menu.Show = true;
            proTrendControl.PeFunction.ReinitializeResetImage();
        }
        #endregion

        #region Publice Member Method

        public void CustomizeGraph()
        {
            ShowCustomizeDialog();
        }

        /// <summary>
        /// MenuIndex 1 is the custom remove menu that UpdateRemoveVariableMenu builds. Its entries
        /// list the left-axis variables first and then all others, each group in _ItemList order,
        /// and this list is rebuilt in that same order. The menu text starts with a label segment,
        /// so the first variable has SubmenuIndex 1, which is why one is subtracted. If either
        /// ordering changes, the other has to change with it.
        /// </summary>
        void proTrendControl_PeCustomMenu(object sender, CustomMenuEventArgs e)
        {
            if (e.MenuIndex == 1)
            {
                lock (_lock)
                {
                    List<TrendItem> menuItems = _ItemList.Where(trendItem => trendItem.Axis == AxisLocation.Left_Y).ToList();
                    menuItems.AddRange(_ItemList.Where(trendItem => trendItem.Axis != AxisLocation.Left_Y));
                    RemoveItem(Guid.Empty, menuItems[e.SubmenuIndex - 1].Name);
                }
            }
        }
        /// <summary>
        /// Renders the chart to a bitmap and, if the user confirms the save dialog, writes a copy
        /// to the chosen path.
        /// </summary>
        public void ExportGraph()
        {
            Bitmap bitmap = new Bitmap(proTrendControl.Width, proTrendControl.Height);
            proTrendControl.DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
            Bitmap image = new Bitmap(bitmap, bitmap.Width, bitmap.Height);
            var o = new SaveFileDialog
                {
                    Filter = "Jpeg Image(*.jpg)\"|*.jpg",
                    Title = "Save as",
                    FileName = "Trend",
                    AddExtension = true
                };
            var res = o.ShowDialog();
            var path = o.FileName;
            // Resets the process working directory to the application folder, since the file
            // dialog can change it; this is done whether or not the user saved.
            Directory.SetCurrentDirectory(ProLinkPath.ApplicationPath);
            if (res == DialogResult.OK)
                image.Save(path);
        }
        public void PrintGraph()
        {
            ShowPrintDialog();
        }
        
        #endregion
        
        #region Private Member Methods

        /// <summary>
        /// Entry point for adding a variable, capped at four in total. A manual selection asks the
        /// user for an axis while both axes still have room. Once either axis is full, or the
        /// selection is not manual, placement is automatic. Cancelling the axis dialog adds nothing
        /// and returns false. Example: with two variables on the left and none on the right, the
        /// dialog is skipped and AddItem(itemName) puts the new one on the right.
        /// </summary>
        public bool AddItem(string itemName, bool isManualSelection)
        {
            if (GetVariableCount() == 4)
            {
                string message = StringProvider.GetString(MAXIMUM_VARIABLE_SELECTION_LABEL);
                string caption = StringProvider.GetString(MESSAGEBOX_TITLE_LABEL);
                ProlinkMessageBox.Show(message, caption, ProLink.MessageBox.MessageBoxButtons.Ok, System.Windows.MessageBoxImage.Asterisk);
                return false;
            }

            AxisLocation location = AxisLocation.None;

            if (isManualSelection)
            {
                if (GetVariableCount(AxisLocation.Left_Y) < MAX_VARIABLE_PER_AXIS &&
                    GetVariableCount(AxisLocation.Right_Y) < MAX_VARIABLE_PER_AXIS)
                {
                    AxisSelectionDialog dlg = new AxisSelectionDialog(StringProvider.GetString(AXIS_SELECTION_LABEL));
                    dlg.ShowDialog();

                    // AxisLocation.None is what the dialog reports when no axis was picked.
                    if (dlg.AxisLocation == AxisLocation.None)
                        return false;

                    location = dlg.AxisLocation;
                    AddItem(itemName, location);
                }
                else
                {
                    AddItem(itemName);
                    return true;
                }
            }
            else
            {
                AddItem(itemName);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Fills the left axis first and then the right. When both already hold
        /// MAX_VARIABLE_PER_AXIS variables, nothing is added and no event is raised.
        /// </summary>
        public void AddItem(string itemName)
        {
            if (GetVariableCount(AxisLocation.Left_Y) < MAX_VARIABLE_PER_AXIS)
            {
                AddItem(itemName, AxisLocation.Left_Y);
            }
            else if (GetVariableCount(AxisLocation.Right_Y) < MAX_VARIABLE_PER_AXIS)
            {
                AddItem(itemName, AxisLocation.Right_Y);
            }
        }
        /// <summary>
        /// Same as AddItem(string) but limits each axis to a single variable, so at most two are
        /// placed this way.
        /// </summary>
        public void KDVAddItem(string itemName)
        {
            if (GetVariableCount(AxisLocation.Left_Y) < 1)
            {
                AddItem(itemName, AxisLocation.Left_Y);
            }
            else if (GetVariableCount(AxisLocation.Right_Y) < 1)
            {
                AddItem(itemName, AxisLocation.Right_Y);
            }
        }
        /// <summary>
        /// Places a variable on the requested axis in its first free subset slot. Left uses 0 then
        /// 2, and right uses 1 then 3. If both slots on that axis are taken, the call retries on
        /// the other axis. Example: left holds subset 0 only, so {0,2} minus 0 leaves 2, and the
        /// variable becomes the second left line on working axis 1. A name already in the list is
        /// ignored with no event. After the chart is set up, VariablesModified is raised with true.
        /// </summary>
        public void AddItem(string itemName, AxisLocation axis)
        {
            foreach (TrendItem item in _ItemList)
            {
                if (item.Name.Equals(itemName))
                    return;
            }

            // Free-slot search: start from the axis's two slots and strike out those already used
            // by items on that axis.
            int subSetIndex = 0;

            if (axis == AxisLocation.Left_Y)
            {
                List<int> leftitem = new List<int> { 0, 2 };

                foreach (TrendItem item in _ItemList)
                {
                    if (item.Axis == AxisLocation.Left_Y)
                        leftitem.Remove(item.SubsetIndex); //Remove used values
                }
                if (leftitem.Count > 0)
                {
                    subSetIndex = leftitem[0]; //get unused value            
                }
                else
                {
                    // Both left slots are used, so the variable is placed on the right axis
                    // instead and this call stops.
                    AddItem(itemName, AxisLocation.Right_Y);
                    return;
                }

            }
            else
            {
                List<int> rightitem = new List<int> { 1, 3 };

                foreach (TrendItem item in _ItemList)
                {
                    if (item.Axis == AxisLocation.Right_Y)
                        rightitem.Remove(item.SubsetIndex); //Remove used values
                }
                if (rightitem.Count > 0)
                {
                    subSetIndex = rightitem[0]; //get unused value
                }
                else
                {
                    AddItem(itemName, AxisLocation.Left_Y);
                    return;
                }
            }

            TrendItem aitem = new TrendItem(itemName, subSetIndex, axis);
            _ItemList.Add(aitem);
            proTrendControl.PeLegend.Show = true;

            // The first slot of each axis draws on working axis 0 and the second slot on working
            // axis 1. Setting MultiAxesSubsets to 2 and 2 groups the subsets into two axes of two
            // subsets each.
            if (axis == AxisLocation.Left_Y)
            {
                if (subSetIndex == 0)
                    proTrendControl.PeGrid.WorkingAxis = 0;
                else
                {
                    proTrendControl.PeGrid.MultiAxesSubsets[0] = 2;
                    proTrendControl.PeGrid.MultiAxesSubsets[1] = 2;
                    proTrendControl.PeGrid.WorkingAxis = 1; //To make two y axis
                }

                proTrendControl.PeString.YAxisLabel = string.Empty;

                // The axis is given the colour of the subset just added, which ties the axis to
                // its line.
                proTrendControl.PeColor.YAxis = proTrendControl.PeColor.SubsetColors[subSetIndex];
                proTrendControl.PeLegend.SubsetsToLegend[subSetIndex] = subSetIndex;
                proTrendControl.PeString.SubsetLabels[subSetIndex] = GetLocalizedTextForDataItem(itemName);
                proTrendControl.PeData.SubsetsToShow[subSetIndex] = 1;
            }
            else
            {
                if (subSetIndex == 1)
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
                // Setting RYAxisComparisonSubsets to 1 makes the chart draw part of the subsets
                // against the right Y axis; RemoveItem sets it back to 0 when the list becomes
                // empty.
                proTrendControl.PePlot.RYAxisComparisonSubsets = 1;
                proTrendControl.PeColor.RYAxis = proTrendControl.PeColor.SubsetColors[subSetIndex];
                proTrendControl.PeLegend.SubsetsToLegend[subSetIndex] = subSetIndex;
                proTrendControl.PeString.SubsetLabels[subSetIndex] = GetLocalizedTextForDataItem(itemName);
                proTrendControl.PeData.SubsetsToShow[subSetIndex] = 1;
            }

            proTrendControl.PeFunction.ReinitializeResetImage();
            proTrendControl.PePlot.SubsetLineTypes[subSetIndex] = LineType.ThinSolid;
            // WorkingAxis was changed only to set per-axis properties above; it is set back to 0
            // so later property writes go to the first axis.
            proTrendControl.PeGrid.WorkingAxis = 0;
            proTrendControl.PeGrid.Option.MultiAxisStyle = MultiAxisStyle.GroupAllAxes;
            UpdateRemoveVariableMenu();

            // Fills the new subset's columns with -9999, the value this control writes where no
            // reading exists, for at least the 20 initially shown points or for every column
            // already written. This keeps old data from an earlier variable in the same slot from
            // showing through. Example: with _Counter at 35, columns 0 to 34 are filled.
            int count = _Counter > 20 ? _Counter : 20;
            for (int i = 0; i < count; i++)
            {
                proTrendControl.PeData.Y[subSetIndex, i] = -9999; 
            }

            proTrendControl.PeFunction.ReinitializeResetImage();

            //Add Item to Device
            VariableCollectionChanged(itemName, true);
        }

        /// <summary>
        /// Removes a variable by name, with the guid argument unused. Under the lock it drops the
        /// item, notifies subscribers, rebuilds the remove menu, clears the axis labels, blanks the
        /// subset's points and hides the subset. When no variables remain, it also resets the chart
        /// to its initial 20-point, single-axis layout and sets _Counter to 0. An unknown name
        /// returns without any change.
        /// </summary>
        public void RemoveItem(Guid guid, string itemName)
        {
            string dataItem = itemName;

            lock (_lock)
            {
                if (!_ItemList.Contains(dataItem))
                    return;

                TrendItem item = _ItemList[dataItem];

                _ItemList.Remove(dataItem);

                //Remove Item from device
                VariableCollectionChanged(dataItem, false);

                UpdateRemoveVariableMenu();
                // ClearAxisLabel takes _lock again, which a C# lock allows on the same thread.
                ClearAxisLabel();
                
                // Blanks only the columns written so far. Columns beyond _Counter already hold
                // -9999 from AddItem or from the growth step in Update.
                for (int i = 0; i < _Counter; i++)
                {
                    proTrendControl.PeData.Y[item.SubsetIndex, i] = -9999; //Clear Graph with junk value
                }

                proTrendControl.PeString.SubsetLabels[item.SubsetIndex] = string.Empty;
                proTrendControl.PeData.SubsetsToShow[item.SubsetIndex] = 0;

                if (_ItemList.Count == 0)
                {
                    // Uses <= so the label at index _Counter is cleared as well; Update may have
                    // written a blank label there when it added a column.
                    for (int i = 0; i <= _Counter; i++)
                        proTrendControl.PeString.PointLabels[i] = string.Empty;

                    proTrendControl.PeData.Points = 20;
                    proTrendControl.PeUserInterface.Scrollbar.HorzScrollPos = 1;
                    proTrendControl.PeUserInterface.Scrollbar.PointsToGraph = 20;
                    _Counter = 0;
                    proTrendControl.PePlot.RYAxisComparisonSubsets = 0;
                    proTrendControl.PeColor.YAxis = System.Drawing.Color.Black;
                    proTrendControl.PeGrid.MultiAxesSubsets[0] = 0;
                    proTrendControl.PeGrid.MultiAxesSubsets[1] = 0;
                    proTrendControl.PeGrid.Option.MultiAxisStyle = MultiAxisStyle.SeparateAxes;
                }
            }

            if (PublishingIntervel > 0)
            {
                proTrendControl.PeFunction.ReinitializeResetImage();
                proTrendControl.Invalidate();
                proTrendControl.Refresh();
            }
        }

        /// <summary>
        /// Reapplies the localized name to the legend label of every current subset, for example
        /// after the device's dynamic labels or the language change.
        /// </summary>
        public void UpdateGraphLabel()
        {
            foreach (TrendItem item in _ItemList)
            {
                proTrendControl.PeString.SubsetLabels[item.SubsetIndex] = GetLocalizedTextForDataItem(item.Name);
            }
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
        /// Counts the variables on one axis, which AddItem and KDVAddItem use to decide placement.
        /// </summary>
        public int GetVariableCount(AxisLocation location)
        {
            int count = 0;
            lock (_lock)
            {
                foreach (TrendItem item in _ItemList)
                {
                    if (item.Axis == location)
                        count++;
                }
            }
            return count;
        }
        public int GetVariableCount()
        {
            int count = 0;
            lock (_lock)
            {
                count = _ItemList.Count;
            }
            return count;
        }

        /// <summary>
        /// Returns None for a name that is not being trended.
        /// </summary>
        public AxisLocation GetAxisLocation(string dataItem)
        {
            lock (_lock)
            {
                if (_ItemList.Contains(dataItem))
                    return _ItemList[dataItem].Axis;
            }
            return AxisLocation.None;
        }

        /// <summary>
        /// Resolves a display name for a data item in this order: the raw name when there is no
        /// device or no definition, then the device's dynamic label if it is not blank, then a
        /// special resource for one specific device, feature and revision combination, and
        /// otherwise the resource text for the definition's Label. Any exception is logged and the
        /// raw name is returned.
        /// </summary>
        private string GetLocalizedTextForDataItem(String name)
        {
            if (_Device == null)
                return name;

            try
            {
                NDDADataItemDefinition dataItem = _Device.NDDADeviceConfiguration.GetDataItemTag(name);

                if (dataItem == null)
                    return name;

                string tempTextLabel = _Device.GetDynamicLabel(dataItem.Name);

                if (string.IsNullOrWhiteSpace(tempTextLabel))
                {
                    if (_Device.Identity.VendorCode == 31 && _Device.Identity.DeviceTypeCode == 61
                        && _Device.IsFeatureEnabled("IsOrionRelativeDensity") && dataItem.Name == "EDConcentration" && _Device.Identity.SoftwareRevision >= 17)
                    {
                        // Writes the resolved text back into the definition's Label, so later
                        // lookups of the same definition see the changed Label.
                        dataItem.Label = _Device.ResourceProvider.GetString("GasPurityConcentration");
                        return dataItem.Label;
                    }
                    if (dataItem.Name == "LiveCorrectionFactorRate")
                    {
                        // Replaces the definition's Label with a different resource key before the
                        // lookup below.
                        dataItem.Label = "PWLLiveCorrectionFactor";
                    }
                    return StringProvider.GetString(dataItem.Label);
                }
                return tempTextLabel;
            }
            catch (Exception exception)
            {
                log.Error("Unable to get localized sting", exception);
            }

            return name;
        }

        /// <summary>
        /// Clears the axis text and each item's cached AxisLabel, so the next Update or KDVUpdate
        /// rebuilds the labels through SetAxisLabel.
        /// </summary>
        public void ClearAxisLabel()
        {
            lock (_lock)
            {
                foreach (TrendItem item in _ItemList)
                {
                    item.AxisLabel = null;
                }
            }
            proTrendControl.PeString.YAxisLabel = string.Empty;
            proTrendControl.PeString.RYAxisLabel = string.Empty;
        }

        /// <summary>
        /// Rebuilds the chart's custom remove menu, MenuIndex 1, as a pipe-separated string: the
        /// localized label, then one localized name per variable. Left-axis variables come first
        /// and the rest follow, the order proTrendControl_PeCustomMenu depends on. With no
        /// variables the menu is hidden. Example: "Remove trends |Flow|Density|" gives submenu 1
        /// for Flow and submenu 2 for Density.
        /// </summary>
        private void UpdateRemoveVariableMenu()
        {
            List<string> RightYItemList = new List<string>();
            List<string> LeftYItemList = new List<string>();

            lock (_lock)
            {
                if (_ItemList.Count == 0)
                {
                    proTrendControl.PeUserInterface.Menu.CustomMenuText[1] = String.Empty;
                    proTrendControl.PeUserInterface.Menu.CustomMenu[1, 0] = CustomMenu.Hide;
                    return;
                }

                //Check for publishing interval
                if (PublishingIntervel > 0)
                {
                    foreach (TrendItem item in _ItemList)
                    {
                        // The list names are reversed from their contents: left-axis names go into
                        // RightYItemList, which is output first.
                        if (item.Axis == AxisLocation.Left_Y)
                            RightYItemList.Add(item.Name);
                        else
                            LeftYItemList.Add(item.Name);
                    }
                }
            }

            //Check for publishing interval
            if (PublishingIntervel > 0)
            {
                RightYItemList.AddRange(LeftYItemList);

                string text = StringProvider.GetString(CONTEXT_MENU_REMOVETRENDS_LABEL) + " |";
                foreach (String itemName in RightYItemList)
                {
                    text += GetLocalizedTextForDataItem(itemName);
                    text += "|";
                }
                proTrendControl.PeUserInterface.Menu.CustomMenuText[1] = text;
                proTrendControl.PeUserInterface.Menu.CustomMenuLocation[1] = CustomMenuLocation.BelowSeparator;
                proTrendControl.PeUserInterface.Menu.CustomMenu[1, 0] = CustomMenu.UnChecked;
            }
        }

        /// <summary>
        /// Builds the axis title as the localized name followed by the unit in parentheses, and
        /// caches it in item.AxisLabel. Example: name "Density" and unit "g/cm3" give "Density (
        /// g/cm3 ) ". An empty unit adds nothing. The working axis is set by slot before the title
        /// is written: slot 0 or 1 uses axis 0, and slot 2 or 3 uses axis 1.
        /// </summary>
        private void SetAxisLabel(TrendItem item, string unit)
        {
            if (!string.IsNullOrEmpty(unit))
            {
                unit = " ( " + unit + " ) ";
            }
            item.AxisLabel = GetLocalizedTextForDataItem(item.Name) + unit;

            // Same device, feature and revision condition as in GetLocalizedTextForDataItem, so
            // the axis title uses the same resource name as the legend.
            if (_Device.Identity.VendorCode == 31 && _Device.Identity.DeviceTypeCode == 61
                && _Device.IsFeatureEnabled("IsOrionRelativeDensity") && item.Name == "EDConcentration" && _Device.Identity.SoftwareRevision >= 17)
            {
                item.AxisLabel = _Device.ResourceProvider.GetString("GasPurityConcentration") + unit;
            }

            if (item.Axis == AxisLocation.Left_Y)
            {
                proTrendControl.PeGrid.WorkingAxis = item.SubsetIndex == 0 ? 0 : 1;
                proTrendControl.PeString.YAxisLabel = item.AxisLabel;
            }
            else
            {
                proTrendControl.PeGrid.WorkingAxis = item.SubsetIndex == 1 ? 0 : 1;
                proTrendControl.PeString.RYAxisLabel = item.AxisLabel;
            }
        }

        /// <summary>
        /// Strips NUL padding from both ends and then surrounding whitespace. Example: "kg\0\0"
        /// becomes "kg". A null unit throws, so callers pass strings taken from values that are
        /// already non-null.
        /// </summary>
        private static string CleanUnitText(string unit)
        {
            unit = unit.Trim('\0');
            return unit.Trim();
        }

        /// <summary>
        /// Decides whether totalizer units come from the batcher source settings. Because
        /// &amp;&amp; binds tighter than ||, device type 72 qualifies either when revision is at
        /// least 284 with Modbus, or when simulated or offline with revision at least 30. Device
        /// types 78 and 79 always qualify.
        /// </summary>
        private bool SupportsBatcherTotals()
        {
            int deviceType = _Device.Identity.DeviceTypeCode;
            int revision = _Device.Identity.SoftwareRevision;
            bool isSimulationOrOffline = _Device.IsFeatureSetMatch("IsSimulation Or IsOffline");

            if (deviceType == 70 && (revision >= 380 || isSimulationOrOffline && revision >= 38))
                return true;
            if (deviceType == 72 && (revision >= 284 && _Device.IsFeatureEnabled("IsModbus") || isSimulationOrOffline && revision >= 30))
                return true;
            return deviceType == 78 || deviceType == 79;
        }

        /// <summary>
        /// Maps each configured totalizer and inventory item to the item that holds its source. The
        /// seven inventory items map to sources 8 to 14. Any other name gives an empty string,
        /// which GetUnitText takes as the cue to fall back to TotalizerUnitDataItem.
        /// </summary>
        private string GetBatcherTotalUnit(string totalizerName)
        {
            switch (totalizerName)
            {
                case "ConfigTotalizer1": return SetBatcherTotal("Totalizer1SourceConfig");
                case "ConfigTotalizer2": return SetBatcherTotal("Totalizer2SourceConfig");
                case "ConfigTotalizer3": return SetBatcherTotal("Totalizer3SourceConfig");
                case "ConfigTotalizer4": return SetBatcherTotal("Totalizer4SourceConfig");
                case "ConfigTotalizer5": return SetBatcherTotal("Totalizer5SourceConfig");
                case "ConfigTotalizer6": return SetBatcherTotal("Totalizer6SourceConfig");
                case "ConfigTotalizer7": return SetBatcherTotal("Totalizer7SourceConfig");
                case "ConfigInventry1": return SetBatcherTotal("Totalizer8InvSourceConfig");
                case "ConfigInventry2": return SetBatcherTotal("Totalizer9InvSourceConfig");
                case "ConfigInventry3": return SetBatcherTotal("Totalizer10InvSourceConfig");
                case "ConfigInventry4": return SetBatcherTotal("Totalizer11InvSourceConfig");
                case "ConfigInventry5": return SetBatcherTotal("Totalizer12InvSourceConfig");
                case "ConfigInventry6": return SetBatcherTotal("Totalizer13InvSourceConfig");
                case "ConfigInventry7": return SetBatcherTotal("Totalizer14InvSourceConfig");
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Works out the unit text for one variable from its definition's Unit element, branching
        /// on the kind of unit item. Plain unit items read the value from the same collection.
        /// Viscosity and totalizer units are formatted by helper items. Coded enumerated units are
        /// turned into text through EnumDataItem, or read from the device's special-unit item for
        /// the special codes. Fixed and curve units come from resources. Missing definitions or
        /// elements return an empty string.
        /// </summary>
        private string GetUnitText(ItemValueResultCollection nddaDataItemCollection, DataItemDefinition definition)
        {
            string unit = string.Empty;

            if (definition == null || !definition.ContainsElement(StringProvider.GetString("Unit")))
                return unit;

            ElementDefinition unitElement = definition.GetElement(StringProvider.GetString("Unit")) as ElementDefinition;
            if (unitElement == null)
                return unit;

            DataItemDefinition unitDefinition = _Device.GetDataItemDefinition(unitElement.Value);
            if (unitDefinition == null)
                return unit;

            if (unitDefinition.TypeOf == "UnitDataItem")
            {
                if (nddaDataItemCollection.Contains(unitDefinition.Name) && nddaDataItemCollection[unitDefinition.Name].Value != null)
                {
                    unit = CleanUnitText(nddaDataItemCollection[unitDefinition.Name].Value.ToString());
                }
            }
            else if (unitDefinition.TypeOf == "SpecialViscosityUnitDataItem")
            {
                // A single viscosity unit item is created on first use and reused for every later
                // call, whichever variable asks.
                if (UnitdataItem == null)
                    UnitdataItem = new BindableViscosityUnitDataItem(unitDefinition, _Device, StringProvider);

                unit = CleanUnitText(UnitdataItem.GetFormatedText());
            }
            else if (unitDefinition.TypeOf == "TotalizerUnitDataItem")
            {
                // This branch produces a unit only while UnitdataItem is still null, that is,
                // before the viscosity branch has created one; otherwise the result stays empty.
                if (UnitdataItem == null)
                {
                    if (SupportsBatcherTotals())
                    {
                        unit = CleanUnitText(GetBatcherTotalUnit(definition.Name));
                        if (string.IsNullOrEmpty(unit))
                        {
                            unit = CleanUnitText(new TotalizerUnitDataItem(unitDefinition, _Device, StringProvider).GetFormatedText());
                        }
                    }
                    else
                    {
                        unit = CleanUnitText(new TotalizerUnitDataItem(unitDefinition, _Device, StringProvider).GetFormatedText());
                    }
                }
            }
            else if (unitDefinition.Name == "fillTargetUnit" && definition.Name == "DiscreteBatchCurrentTotal")
            {
                unit = _Device.GetDiscreteBatchCurrentUnit();
            }
            else if (unitDefinition.TypeOf != "FixedUnitDataItem" && unitDefinition.TypeOf != "CurveTempConcUnitDataItem")
            {
                if (nddaDataItemCollection.Contains(unitDefinition.Name))
                {
                    object unitValue = nddaDataItemCollection[unitDefinition.Name].Value;
                    if (unitValue != null)
                    {
                        int unitCode = Convert.ToInt32(unitValue);
                        // For these three unit codes the text is read live from the device item
                        // named by SpecialUnit and used only when the read status is good. Any
                        // other code is mapped to text through the enumeration.
                        if (unitCode == 252 || unitCode == 253 || unitCode == 255)
                        {
                            object specialUnit = null;
                            if (StatusCode.IsGood(_Device.Read(unitDefinition.SpecialUnit, out specialUnit)) && specialUnit != null)
                            {
                                unit = CleanUnitText(specialUnit.ToString());
                            }
                        }
                        else
                        {
                            EnumDataItem enumDataItem = new EnumDataItem(unitDefinition, _Device, StringProvider);
                            enumDataItem.Value = unitValue;
                            unit = enumDataItem.Text;
                        }
                    }
                }
                else if (nddaDataItemCollection.Contains(unitDefinition.SpecialUnit) && nddaDataItemCollection[unitDefinition.SpecialUnit].Value != null)
                {
                    unit = nddaDataItemCollection[unitDefinition.SpecialUnit].Value.ToString();
                }
            }
            else if (unitDefinition.TypeOf == "FixedUnitDataItem")
            {
                if (unitDefinition.Name == StringProvider.GetString("RawTubeUnit"))
                    unit = StringProvider.GetString("Hz");
                else
                    unit = StringProvider.GetString(unitDefinition.Label);
            }
            else if (unitDefinition.TypeOf == "CurveTempConcUnitDataItem")
            {
                unit = new CurveTempConcUnitDataItem(unitDefinition, _Device, StringProvider).GetFormatedText();
            }

            return unit;
        }

        /// <summary>
        /// Raises VariablesModified if anyone subscribes; AddItem and RemoveItem call it to tell
        /// the device side what to read.
        /// </summary>
        private void VariableCollectionChanged(string itemName, bool isAdded)
        {
            if (VariablesModified != null)
                VariablesModified(itemName, isAdded);
        }
        #endregion

        #region Graph Update

        /// <summary>
        /// Records one sample per variable at column _Counter, timestamped with the local time,
        /// then labels the column and advances _Counter. Null values and NaN are written as -9999,
        /// booleans as 0 or 1, and text that cannot be parsed as 0, because float.TryParse writes 0
        /// on failure. If any trended variable is missing from the collection, the method returns
        /// before labelling or advancing, so that column is written again next time. Exceptions are
        /// logged, not thrown.
        /// </summary>
        public void Update(ItemValueResultCollection nddaDataItemCollection)
        {
            try
            {
                if (_ItemList.Count == 0)
                    return;

                // Chart and list access must happen on the control's dispatcher thread. Calls from
                // other threads are re-run there synchronously and then return.
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(DispatcherPriority.Normal, new GraphUpdateDelegate(Update), nddaDataItemCollection);
                    return;
                }

                foreach (TrendItem item in _ItemList)
                {
                    if (!nddaDataItemCollection.Contains(item.Name))
                        return;

                    ItemValue itemValue = nddaDataItemCollection[item.Name];
                    _TimeStamp = DateTime.Now.ToLongTimeString();
                    float value = -9999;

                    if (itemValue == null || itemValue.Value == null)
                    {
                        value = -9999;
                    }
                    else if (itemValue.Value.ToString() == "True" || itemValue.Value.ToString() == "False")
                    {
                        // Booleans are turned into 0 or 1 through Convert.ToUInt16 so they plot as
                        // numbers.
                        if (float.TryParse(Convert.ToUInt16(itemValue.Value).ToString(), out value) && float.IsNaN(value))
                            value = -9999;
                    }
                    else if (float.TryParse(itemValue.Value.ToString(), out value) && float.IsNaN(value))
                    {
                        value = -9999;
                    }

                    proTrendControl.PeData.Y[item.SubsetIndex, _Counter] = value;

                    DataItemDefinition definition = _Device.GetDataItemDefinition(itemValue.Name);
                    string unit = GetUnitText(nddaDataItemCollection, definition);

                    // AxisLabel is cleared again at the end of this method, so the label and unit
                    // are rebuilt on every update and follow any unit change on the device.
                    if (item.AxisLabel == null)
                        SetAxisLabel(item, unit);

                    // A CSV record is built only when ProcessVizPath is configured. TrendSetForCsv
                    // only returns the list, so calling it here has no side effect.
                    if (!string.IsNullOrEmpty(ProLinkPath.ProcessVizPath))
                    {
                        ImportTrendLog trendLog = new ImportTrendLog();
                        trendLog.Name = item.Name;
                        trendLog.Value = value;
                        trendLog.Unit = unit;
                        trendLog.Label = GetLocalizedTextForDataItem(item.Name);
                        trendLog.Time = _TimeStamp;
                        trendLog.Date = DateTime.Now;
                        importForCsvTrend.Add(trendLog);
                    }
                    TrendSetForCsv();
                }

                // The timestamp becomes the label of the column just filled, then _Counter moves
                // to the next column.
                proTrendControl.PeString.PointLabels[_Counter++] = _TimeStamp;

                // Past 20 points the scroll position follows the newest point. Example: at
                // _Counter 21 the view scrolls to show the last points.
                if (_Counter > 20)
                {
                    proTrendControl.PeUserInterface.Scrollbar.HorzScrollPos = _Counter;
                    proTrendControl.PeUserInterface.Scrollbar.PointsToGraphInit = PointsToGraphInit.LastPoints;
                }

                // Adds one column whenever the write position reaches the allocated point count,
                // and blanks it in subsets 0 to 4 so unfilled lines show no value there. Example:
                // with Points 20 and _Counter 20, Points becomes 21 and column 20 is blanked.
                if (_Counter >= proTrendControl.PeData.Points)
                {
                    proTrendControl.PeData.Points = proTrendControl.PeData.Points + 1;
                    for (int i = 0; i <= 4; i++)
                    {
                        proTrendControl.PeData.Y[i, _Counter] = -9999;
                    }
                    proTrendControl.PeString.PointLabels[_Counter] = "";
                }

                proTrendControl.PeFunction.ReinitializeResetImage();
                proTrendControl.Invalidate();

                foreach (TrendItem item in _ItemList)
                {
                    item.AxisLabel = null;
                }

                proTrendControl.Refresh();
                proTrendControl.Update();
            }
            catch (Exception exception)
            {
                log.Error("Exception Captured", exception);
            }
        }

        /// <summary>
        /// Returns the unit of a totalizer whose source item holds the value 231, using the batch
        /// flow source to choose which unit-code item and enumeration to read. Unit code 253 takes
        /// its text from the unit item's special-unit tag, and other codes take their enumeration
        /// label through the device resources. Any other source, or a missing enumeration or
        /// enumeration item, gives an empty string.
        /// </summary>
        public string SetBatcherTotal(string totalizerSource)
        {
            ushort sourceValue = _Device.ReadValue<ushort>(totalizerSource);
            ushort flowSource = _Device.ReadValue<ushort>("DiscreteBatchFlowSource");
            string unitCodeItem = string.Empty;
            string unit = string.Empty;
            string enumerationName = string.Empty;

            if (sourceValue != 231)
                return unit;

            switch (flowSource)
            {
                case 0:
                case 26:
                    unitCodeItem = "StdOrSpclMassTotalOrInventUnitCode";
                    enumerationName = "StdOrSpclMassTotalOrInventUnitCodeEnumeration";
                    break;
                case 5:
                case 16:
                case 23:
                case 29:
                    unitCodeItem = "StdOrSpclVolumeTotalOrInventUnitCode";
                    enumerationName = "StdOrSpclVolumeTotalOrInventUnitCodeEnumeration";
                    break;
                case 62:
                    unitCodeItem = "GSVTotalOrInventUnitCode";
                    enumerationName = "GSVTotalOrInventUnitCodeEnumeration";
                    break;
                case 91:
                    unitCodeItem = "FrequencyInputTotalorInventoryUnitCode";
                    enumerationName = "FrequencyInputTotalorInventoryUnitCodeEnumeration";
                    break;
            }

            ushort unitCode = _Device.ReadValue<ushort>(unitCodeItem);
            EnumerationDefinition enumeration = _Device.NDDADeviceConfiguration.GetEnumeration(enumerationName);
            if (enumeration == null)
                return unit;

            EnumItemDefinition enumItem = enumeration.GetItemMatchingValue(unitCode);
            if (enumItem == null)
                return unit;

            if (unitCode == 253)
            {
                NDDADataItemDefinition unitDataItem = _Device.NDDADeviceConfiguration.GetDataItemTag(unitCodeItem);
                unit = _Device.ReadValue<string>(unitDataItem.SpecialUnit);
            }
            else
            {
                unit = _Device.ResourceProvider.GetString(enumItem.Label);
            }

            return unit;
        }

        /// <summary>
        /// Returns the live list of collected records, not a copy, so later updates and clears show
        /// through to the caller.
        /// </summary>
        public List<ImportTrendLog> TrendSetForCsv()
        {
            return importForCsvTrend;
        }

        public void ClearTrendSet()
        {
            importForCsvTrend.Clear();
        }

        /// <summary>
        /// Variant of Update for samples that arrive with their own time. It uses that time for the
        /// column label and a fixed nanosecond unit resource for the axis titles. A single point is
        /// drawn as a dot and bar, two or more as lines. It does not convert booleans, record CSV
        /// data, move the scroll position or clear AxisLabel afterwards. Columns are added only
        /// once _Counter has passed the point count, not on reaching it.
        /// </summary>
        public void KDVUpdate(ItemValueResultCollection nddaDataItemCollection, DateTime datetime)
        {
            try
            {
                if (_ItemList.Count == 0)
                    return;

                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(DispatcherPriority.Normal, new KDVGraphUpdateDelegate(KDVUpdate), nddaDataItemCollection, datetime);
                    return;
                }

                foreach (TrendItem item in _ItemList)
                {
                    if (!nddaDataItemCollection.Contains(item.Name))
                        return;

                    ItemValue itemValue = nddaDataItemCollection[item.Name];
                    _TimeStamp = datetime.ToLongTimeString();
                    float value = -9999;

                    if (itemValue == null || itemValue.Value == null)
                    {
                        value = -9999;
                    }
                    else if (float.TryParse(itemValue.Value.ToString(), out value) && float.IsNaN(value))
                    {
                        value = -9999;
                    }

                    proTrendControl.PeData.Y[item.SubsetIndex, _Counter] = value;
                    if (proTrendControl.PeData.Points == 1)
                    {
                        proTrendControl.PePlot.Method = GraphPlottingMethod.Point;
                        proTrendControl.PePlot.MethodII = GraphPlottingMethodII.Bar;
                    }
                    else
                    {
                        proTrendControl.PePlot.Method = GraphPlottingMethod.Line;
                        proTrendControl.PePlot.MethodII = GraphPlottingMethodII.Line;
                    }
                    // Sets solid dot markers for the first two subsets, which are the first slots
                    // of the left and right axes.
                    proTrendControl.PePlot.SubsetPointTypes[0] = PointType.DotSolid;
                    proTrendControl.PePlot.SubsetPointTypes[1] = PointType.DotSolid;

                    string unit = StringProvider.GetString("ns");
                    if (item.AxisLabel == null)
                        SetAxisLabel(item, unit);
                }

                proTrendControl.PeString.PointLabels[_Counter++] = _TimeStamp;

                if (_Counter >= 20)
                {
                    proTrendControl.PeUserInterface.Scrollbar.PointsToGraphInit = PointsToGraphInit.LastPoints;
                }

                if (_Counter > proTrendControl.PeData.Points)
                {
                    proTrendControl.PeData.Points = proTrendControl.PeData.Points + 1;
                    for (int i = 0; i <= 4; i++)
                    {
                        proTrendControl.PeData.Y[i, _Counter] = -9999;
                    }
                    proTrendControl.PeString.PointLabels[_Counter] = "";
                }

                proTrendControl.PeFunction.ReinitializeResetImage();
                proTrendControl.Invalidate();
                proTrendControl.Update();
            }
            catch (Exception exception)
            {
                log.Error("Exception Captured", exception);
            }
        }

        /// <summary>
        /// Empties all plotted data and point labels, sets _Counter back to 0, and reapplies the
        /// base graph settings through SetGraphProperties. The trended variables stay registered.
        /// Their cached axis labels and the CSV records are cleared, so the next update starts a
        /// fresh series.
        /// </summary>
        public void ClearGraph()
        {
            try
            {
                _Counter = 0;
                proTrendControl.PeData.Y.Clear(1);
                proTrendControl.PeData.X.Clear(1);
                proTrendControl.PeData.PointLabels.Clear();
                SetGraphProperties(true);

                foreach (TrendItem item in _ItemList)
                {
                    item.AxisLabel = null;
                }

                proTrendControl.Refresh();
                importForCsvTrend.Clear();
            }
            catch (Exception exception)
            {
                log.Error("Exception Captured", exception);
            }
        }

        #endregion
    }
}
