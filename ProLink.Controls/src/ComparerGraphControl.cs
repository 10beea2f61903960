/*
 * Draws a live trend of one value for each compared device, plus their difference, on a
 * ProEssentials chart. The constructor sets up MAX_SUBSETS hidden subsets. AddSubsets then shows
 * one subset per ClientNDDADevice, followed by a "Difference" subset. UpdateGraph writes one
 * column of points per call, in the order of the list it is given. It grows the point count on
 * demand and re-enters itself on the dispatcher when it is called from another thread. ClearGraph
 * resets the column counter so plotting starts again at the first point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Gigasoft.ProEssentials;
using Gigasoft.ProEssentials.Enums;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.Controls
{
    public class ComparerGraphControl : GraphControl
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        private string _TimeStamp = string.Empty;
        /// <summary>
        /// Three subsets: two devices and their difference. This matches the list of three values
        /// that the compare view passes to UpdateGraph.
        /// </summary>
        private const int MAX_SUBSETS = 3;

        public delegate void CompareGraphUpdateDelegate(List<ItemValue> dataCollection);

        /// <summary>
        /// The next free subset slot. After AddSubsets it points at the Difference subset, which
        /// the language handler relabels. It is never reset.
        /// </summary>
        private int subSetIndex;
        /// <summary>
        /// The point column that the next UpdateGraph call writes. ClearGraph resets it to 0.
        /// </summary>
        private int _Counter;

        public ComparerGraphControl()
        {
            InitializeGraph();
        }

        /// <summary>
        /// Hides every subset and blanks its label until AddSubsets turns on the ones in use. No
        /// subsets are placed on the right Y axis.
        /// </summary>
        private void InitializeGraph()
        {
            for (int i = 0; i < MAX_SUBSETS; i++)
            {
                this.proTrendControl.PeLegend.SubsetsToLegend[i] = i;
                this.proTrendControl.PeString.SubsetLabels[i] = string.Empty;
                this.proTrendControl.PeData.SubsetsToShow[i] = 0;
            }
            this.proTrendControl.PePlot.RYAxisComparisonSubsets = 0;

            this.proTrendControl.PeData.Subsets = MAX_SUBSETS;
            this.proTrendControl.PeFunction.ReinitializeResetImage();
        }

        /// <summary>
        /// Takes devices in list order, so device k becomes subset k. With two devices, subsets 0
        /// and 1 are the devices and subset 2 is Difference. The count carries on from earlier
        /// calls because subSetIndex is not reset.
        /// </summary>
        public void AddSubsets(DeviceCollection deviceList)
        {
            var NDDADevices = deviceList.OfType<ClientNDDADevice>();

            // Subscribing per device means the Difference label is refreshed whichever device's
            // language provider fires.
            foreach (var device in NDDADevices)
            {
                ((ClientNDDADevice)device).Context.ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;
                this.proTrendControl.PeLegend.Show = true;
                this.proTrendControl.PeLegend.SubsetsToLegend[subSetIndex] = subSetIndex;
                this.proTrendControl.PeLegend.SubsetLineTypes[subSetIndex] = LineType.ThinSolid;
                this.proTrendControl.PeData.SubsetsToShow[subSetIndex] = 1;
                this.proTrendControl.PeString.SubsetLabels[subSetIndex] = ((ClientNDDADevice)device).DisplayName;
                subSetIndex++;
            }
            this.proTrendControl.PeLegend.SubsetsToLegend[subSetIndex] = subSetIndex;
            this.proTrendControl.PeLegend.SubsetLineTypes[subSetIndex] = LineType.ThinSolid;
            this.proTrendControl.PeData.SubsetsToShow[subSetIndex] = 1;
            this.proTrendControl.PeString.SubsetLabels[subSetIndex] = GetLocalizedString("Difference");
            // If the control has a Tag, its text becomes the Y axis caption.
            if (this.Tag != null)
            {
                this.proTrendControl.PeString.YAxisLabel = this.Tag.ToString();
            }
            this.proTrendControl.PeFunction.ReinitializeResetImage();
        }

        void ResourceProvider_LanguageChanged(string culture)
        {
            this.proTrendControl.PeString.SubsetLabels[subSetIndex] = GetLocalizedString("Difference");
        }

        /// <summary>
        /// Item i of dataCollection goes into subset i at column _Counter. An empty list draws
        /// nothing and does not advance the counter.
        /// </summary>
        public void UpdateGraph(List<ItemValue> dataCollection)
        {
            if (dataCollection.Count == 0) return;

            if (this.Dispatcher.CheckAccess())
            {
                
                int dataItem = 0;
                foreach (var itemValue in dataCollection)
                {
                    // The point label is the local clock time when the point is drawn, not the
                    // item's Timestamp.
                    _TimeStamp = System.DateTime.Now.ToLongTimeString();
                    // -9999 is written when the value is null, cannot be parsed as a float, or
                    // parses to NaN.
                    float value = -9999F;

                    if (itemValue.Value == null)
                    {
                        value = -9999F;
                    }
                    else if (float.TryParse(itemValue.Value.ToString(), out value))
                    {
                        if (float.IsNaN(value))
                        {
                            value = -9999F;
                        }
                    }
                    else
                    {
                        value = -9999F;
                    }
                    this.proTrendControl.PeData.Y[dataItem, _Counter] = value;
                    dataItem++;
                }

                // The label is written at the current column, and then the counter moves on to the
                // next column.
                this.proTrendControl.PeString.PointLabels[_Counter++] = _TimeStamp;

                // From the 20th point on, the scroll position follows the newest column so that
                // the latest data stays in view.
                if (_Counter >= 20)
                {
                    this.proTrendControl.PeUserInterface.Scrollbar.HorzScrollPos = _Counter;
                    this.proTrendControl.PeUserInterface.Scrollbar.PointsToGraphInit = PointsToGraphInit.Last;
                }


                // Grows the chart one point at a time. Example: with Points = 50, writing column
                // 49 makes _Counter 50, so Points becomes 51 and column 50 is pre-filled with
                // -9999 and an empty label.
                if (_Counter >= this.proTrendControl.PeData.Points)
                {
                    this.proTrendControl.PeData.Points = this.proTrendControl.PeData.Points + 1;
                    for (int i = 0; i <= MAX_SUBSETS + 1; i++)
                    {
                        this.proTrendControl.PeData.Y[i, _Counter] = -9999;
                    }
                    this.proTrendControl.PeString.PointLabels[_Counter] = "";
                }


                // The image is rebuilt and repainted after every call, so each new point shows at
                // once.
                this.proTrendControl.PeFunction.ReinitializeResetImage();
                this.proTrendControl.Invalidate();
                this.proTrendControl.Update();
            }
            else
            {
                // Off the UI thread, the same call is queued on the dispatcher with Invoke. The
                // reading thread then blocks until the point is drawn.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new CompareGraphUpdateDelegate(UpdateGraph), dataCollection);
            }
        }

        /// <summary>
        /// Resets the column counter to 0 and clears the Y, X and label data. Any exception is
        /// logged, not rethrown.
        /// </summary>
        public void ClearGraph()
        {
            try
            {
                _Counter = 0;
                this.proTrendControl.PeData.Y.Clear(1);
                this.proTrendControl.PeData.X.Clear(1);
                this.proTrendControl.PeData.PointLabels.Clear();
                SetGraphProperties(true);
                this.proTrendControl.Refresh();
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }
    }
}
