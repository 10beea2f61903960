/*
 * A WPF panel that compares one data item between two devices, drawn by a hosted
 * ComparerGraphControl. The constructor sets up the graph, labels and buttons, and then starts a
 * background thread right away. On each pass, that thread reads the item from every selected
 * device and gathers the successful readings by DeviceID. It then hands them to UpdateData, which
 * works out the first device's value minus the second's. Units are converted first when the two
 * devices differ. UpdateData sends device 1, device 2 and the difference to the graph, which moves
 * the drawing onto the UI thread. StopReader and Close end the loop by clearing a flag, and the
 * maximize button moves the same graph control into a separate window and back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Gigasoft.ProEssentials.Enums;
using NLog;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Client;
using GALRAVIO.Device;
using ProLink.Infrastructure;
using ProLink.Core.Common;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for ComparerGraphView.xaml
    /// </summary>
    public partial class ComparerGraphView : System.Windows.Controls.UserControl
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        private ComparerGraphControl _ComparerGraphControl;
        private IResourceProvider _StringProvider;
        /// <summary>
        /// Supplies the device pairing used for the difference, the unit checks and the unit
        /// conversion data. It can be replaced through Initialization.
        /// </summary>
        private TrendCompareHelper _compareInfo;
        /// <summary>
        /// Loop flag for the reading thread. StopReader clears it, and nothing in this class sets
        /// it back to true.
        /// </summary>
        private bool _IsDataRead = true;

        public ComparerGraphControl ComparerGraphControl
        {
            get { return _ComparerGraphControl; }
            set { _ComparerGraphControl = value; }
        }

        /// <summary>
        /// Device1 and Device2 are set only when exactly two devices are selected; otherwise they
        /// stay null.
        /// </summary>
        public ClientNDDADevice Device1
        {
            get
            {
                return _Device1;
            }
            set
            {
                _Device1 = value;
            }

        }

        public ClientNDDADevice Device2
        {
            get
            {
                return _Device2;
            }
            set
            {
                _Device2 = value;
            }

        }

        public DeviceCollection SelectedDeviceList
        {
            get { return _SelectedDeviceList; }
            set { _SelectedDeviceList = value; }
        }

        private string _DataItemName = string.Empty;
        public string DataItemName
        {
            get
            {
                return _DataItemName;
            }
            set
            {
                _DataItemName = value;
            }
        }

        private string _DataItemLabel = string.Empty;
        public string DataItemLabel
        {
            get
            {
                return _DataItemLabel;
            }
            set
            {
                _DataItemLabel = value;
            }
        }

        /// <summary>
        /// Holds the single item being compared. Each device read returns it as values[0].
        /// </summary>
        public ProLink.Core.ItemCollection _itemsToRead = new ProLink.Core.ItemCollection();
        /// <summary>
        /// The time in milliseconds that the reading thread sleeps between passes. Start may raise
        /// it.
        /// </summary>
        private int _PublishingRate = 1000;
        private ClientNDDADevice _Device1;
        private ClientNDDADevice _Device2;
        private DeviceCollection _SelectedDeviceList;
        private MaximizedTrendView _MaxTrendView;
        /// <summary>
        /// The order of steps matters. AddSubsets must run before the graph is shown, and Start is
        /// called last, once the labels and device list are in place.
        /// </summary>
        public ComparerGraphView(string itemName, DeviceCollection deviceList,
                                 IResourceProvider stringProvider,
                                 TrendCompareHelper compareInfo, string selectedItemLabel, int publishRate)
        {
            InitializeComponent();

            this.PublishingRate = publishRate;

            Item itemToRead = new Item();
            itemToRead.Name = itemName;
            // Guards against adding the same item name twice to the read list.
            if (!_itemsToRead.Contains(itemToRead.Name))
            {
                _itemsToRead.Add(itemToRead);
            }

            DataItemLabel = selectedItemLabel;

            _DataItemName = itemName;
            _SelectedDeviceList = deviceList;
            _StringProvider = stringProvider;
            _compareInfo = compareInfo;

            _StringProvider.LanguageChanged += new LanguageChangedDelegate(_StringProvider_LanguageChanged);

            _ComparerGraphControl = new ComparerGraphControl();
            _ComparerGraphControl.StringProvider = _StringProvider;
            _ComparerGraphControl.AddSubsets(deviceList);

            this.CompareGraphControlContainer.Children.Add(_ComparerGraphControl);

            if (_SelectedDeviceList.Count == 2)
            {
                _Device1 = (_SelectedDeviceList[0] as ClientNDDADevice);
                _Device2 = (_SelectedDeviceList[1] as ClientNDDADevice);
            }

            ApplyLables();

            this.Start();
        }

        private void ApplyLables()
        {
            // The title gets the unit in brackets, as "Label (unit)", only when the helper reports
            // a unit for the item and the first device returns one. Otherwise the plain label is
            // used.
            if (_compareInfo.ItemContainsUnit(this.DataItemName, _SelectedDeviceList))
            {
                ItemValueResult result = _compareInfo.ReadUnit(this.DataItemName, _SelectedDeviceList[0] as ClientNDDADevice);
                if (result != null)
                {
                    _ComparerGraphControl.MainTitle = DataItemLabel + " (" + result.Unit + ")";
                }
                else
                {
                    _ComparerGraphControl.MainTitle = DataItemLabel;
                }
            }
            else
            {
                _ComparerGraphControl.MainTitle = DataItemLabel;
            }

            btnCustomize.Content = _StringProvider.GetString("Customize");
            btnExportGraph.Content = _StringProvider.GetString("ExportGraph");
            btnMaximize.Content = _StringProvider.GetString("Maximize");
            btnPrintGraph.Content = _StringProvider.GetString("PrintGraph");
            btnRemoveGraph.Content = _StringProvider.GetString("RemoveGraph");
        }

        void _StringProvider_LanguageChanged(string culture)
        {
            ApplyLables();
        }

        private void CustomizeGraph_Click(object sender, RoutedEventArgs e)
        {
            _ComparerGraphControl.ShowCustomizeDialog();
        }

        private void MaximizeGraph_Click(object sender, RoutedEventArgs e)
        {
            // If the graph is already in the maximized window, that window is just brought to the
            // front.
            if (_MaxTrendView != null && _MaxTrendView.MaximizedTrendViewContainer.Children.Contains(_ComparerGraphControl))
            {
                _MaxTrendView.Activate();
                return;
            }

            _MaxTrendView = new MaximizedTrendView();
            _MaxTrendView.closeMaximizedTrendGraph += new MaximizeTrendGraphClose(_MaxTrendView_closeMaximizedTrendGraph);

            if (_ComparerGraphControl != null)
            {
                // Hides two entries of the chart's custom menu while the chart is maximized.
                _ComparerGraphControl.proTrendControl.PeUserInterface.Menu.CustomMenu[0, 0] = CustomMenu.Hide;
                _ComparerGraphControl.proTrendControl.PeUserInterface.Menu.CustomMenu[1, 0] = CustomMenu.Hide;

                // The graph must be removed from this container before it is added to the window,
                // because a WPF element can have only one parent.
                this.CompareGraphControlContainer.Children.Remove(_ComparerGraphControl);
                _MaxTrendView.MaximizedTrendViewContainer.Children.Add(_ComparerGraphControl);
               
                _MaxTrendView.ShowInTaskbar = false;
                _MaxTrendView.Show();
            }
        }

        private void ExportGraph_Click(object sender, RoutedEventArgs e)
        {
            // Renders the chart at its current size into a bitmap and offers to save a copy. The
            // file is written only when the dialog returns OK.
            Bitmap MyBitMap = new Bitmap(
            _ComparerGraphControl.proTrendControl.Width,
            _ComparerGraphControl.proTrendControl.Height);

            _ComparerGraphControl.proTrendControl.DrawToBitmap(
            MyBitMap,
            new System.Drawing.Rectangle(
            0,
            0,
            MyBitMap.Width,
            MyBitMap.Height));

            Bitmap bmpTrend = new Bitmap(MyBitMap, MyBitMap.Width, MyBitMap.Height);

            SaveFileDialog SavePic = new SaveFileDialog();
            SavePic.Filter = "Jpeg Image(*.jpg)" + "\"|*.jpg";
            SavePic.Title = "Save as";
            SavePic.FileName = "Trend";
            SavePic.AddExtension = true;

            DialogResult result = SavePic.ShowDialog();
            String fileName = SavePic.FileName;
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                bmpTrend.Save(fileName);
            }
        }


        /// <summary>
        /// Writes the selected item and devices into the current helper without replacing it.
        /// </summary>
        public void Initialization(string graphID, string itemName, DeviceCollection deviceList)
        {
            _compareInfo.SelectedVariable = itemName;
            _compareInfo.DeviceList = deviceList;
        }

        /// <summary>
        /// Replaces the helper as a whole. The next pass of UpdateData uses the new helper's device
        /// pairing and units.
        /// </summary>
        public void Initialization(TrendCompareHelper compareInfo)
        {
            _compareInfo = compareInfo;
        }

        public int PublishingRate
        {
            get
            {
                return _PublishingRate;
            }
            // The assignment runs on the UI thread through Dispatcher.Invoke, so a caller on
            // another thread blocks until it is done.
            set
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    _PublishingRate = value;
                }));
            }
        }

        /// <summary>
        /// Before the thread starts, the rate is raised to the largest device log interval that
        /// exceeds it. Example: a rate of 1000 with intervals 2000 and 5000 becomes 2000 and then
        /// 5000. The thread is a background thread, so it does not keep the process alive.
        /// </summary>
        public void Start()
        {
            foreach (ClientNDDADevice device in _SelectedDeviceList.OfType<ClientNDDADevice>())
            {
                int logPeriod = device.GetLogInterval();
                if (_PublishingRate < logPeriod && this.PublishingRate > 0)
                {
                    _PublishingRate = logPeriod;
                }
            }

            Thread thread = new Thread(new ThreadStart(StartDataRead)) { IsBackground = true };
            thread.Start();
        }

        public void StartDataRead()
        {
            try
            {
                // Without exactly two devices the loop never runs, because a difference needs a
                // pair.
                if (_SelectedDeviceList.Count != 2)
                {
                    _IsDataRead = false;
                }

                while (_IsDataRead)
                {
                    Dictionary<string, ItemValueCollection> result = new Dictionary<string, ItemValueCollection>();
                    ItemValue itemValue = null;
                    ItemValueCollection valueCollection = null;

                    foreach (var device in _SelectedDeviceList.OfType<ClientNDDADevice>())
                    {
                        ItemValueResultCollection values = null;
                        DiagnosticInfoCollection info = null;
                        // Each device is read on its own. A read that does not return a good
                        // status leaves that device out of result for this pass.
                        StatusCode status = device.Read(new OperationContext(IOPriority.Normal), _itemsToRead, out values, out info);

                        valueCollection = new ItemValueCollection();

                        if (StatusCode.IsGood(status))
                        {
                            ItemValueResult valueResult = values[0];
                            itemValue = new ItemValue();
                            // The name joins the device name and the item name, so the two
                            // readings can be told apart.
                            itemValue.Name = device.DeviceName + "_" + this._DataItemName;
                            itemValue.Value = valueResult.Value;
                            itemValue.Timestamp = valueResult.Timestamp;
                            valueCollection.Add(itemValue);
                        }

                        if (valueCollection.Count > 0)
                        {
                            result[device.DeviceID] = valueCollection;
                        }
                    }

                    // Every pass calls UpdateData, even when one device failed to read. UpdateData
                    // then skips that pass.
                    UpdateData(result);

                    // The flag is checked only after this sleep, so stopping can take up to one
                    // publishing interval.
                    Thread.Sleep(Convert.ToInt32(_PublishingRate));
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the thread for good; it is logged and the loop does not
                // restart.
                log.Error(ex);
            }
        }

        /// <summary>
        /// updates the data in graph
        /// </summary>
        /// <param name="result">collection of itemvalue collection</param>
        private void UpdateData(Dictionary<string, ItemValueCollection> result)
        {
            try
            {
                // Nothing is plotted while the rate is under 1000 ms, although reads still happen.
                if (this.PublishingRate >= 1000)
                {
                    ItemValueCollection item1 = null;
                    ItemValueCollection item2 = null;
                    // The pairing comes from the helper's DeviceList and not from the device list
                    // that was read. The difference is always entry 0 minus entry 1.
                    result.TryGetValue(_compareInfo.DeviceList[0].DeviceID, out item1);
                    result.TryGetValue(_compareInfo.DeviceList[1].DeviceID, out item2);

                    // If either device is missing a value, the whole pass is dropped, so no column
                    // is added to the graph.
                    if (item1 == null || item1.Count < 1 || item2 == null || item2.Count < 1)
                    {
                        return;
                    }

                    NDDADataItemDefinition dataItem = new NDDADataItemDefinition();
                    dataItem.Name = this._StringProvider.GetString("Difference");

                    ItemValue itemValue = new ItemValue();
                    if (_compareInfo.IsSameUnit)
                    {
                        if (item1[0].Value != null && item2[0].Value != null)
                        {
                            double value1 = 0.0;
                            // A value that cannot be parsed becomes 0. Example: 12.5 and 10 give
                            // 2.5. The timestamp is taken from the first device.
                            double.TryParse(item1[0].Value.ToString(), out value1);

                            double value2 = 0.0;
                            double.TryParse(item2[0].Value.ToString(), out value2);

                            itemValue.Value = value1 - value2;
                            itemValue.Timestamp = item1[0].Timestamp;
                        }
                        else
                        {
                            itemValue.Value = null;
                            itemValue.Timestamp = System.DateTime.Now;
                        }
                    }
                    else
                    {
                        try
                        {
                            if (item1[0].Unit != null && item1[0].Value != null)
                            {
                                // The converted value replaces the reading in place, so the graph
                                // shows both device curves in the converted unit. If conversion
                                // fails, the error is logged and the raw value is kept.
                                item1[0].Value = GalravioUtility.ConvertToUnit(_compareInfo.Device1UnitDataItem.Name, Convert.ToDouble(item1[0].Value), Convert.ToInt32(item1[0].Unit));
                            }
                        }
                        catch (Exception e)
                        {
                            log.Error("Not able to convert specified unit", e);
                        }

                        try
                        {
                            if (item2[0].Unit != null && item2[0].Value != null)
                            {
                                item2[0].Value = GalravioUtility.ConvertToUnit(_compareInfo.Device2UnitDataItem.Name, Convert.ToDouble(item2[0].Value), Convert.ToInt32(item2[0].Unit));
                            }
                        }
                        catch (Exception e)
                        {
                            log.Error("Not able to convert specified unit", e);
                        }

                        // A null on either side gives a null difference with the current time. The
                        // graph then plots -9999 for it.
                        if (item1[0].Value != null && item2[0].Value != null)
                        {
                            itemValue.Value = Convert.ToDouble(item1[0].Value) - Convert.ToDouble(item2[0].Value);
                            itemValue.Timestamp = item1[0].Timestamp;
                        }
                        else
                        {
                            itemValue.Value = null;
                            itemValue.Timestamp = System.DateTime.Now;
                        }
                    }

                    // The order must match the subset order set by AddSubsets: device 1, device 2,
                    // then difference.
                    var list = new List<ItemValue>();
                    list.Add(item1[0]);
                    list.Add(item2[0]);
                    list.Add(itemValue);
                    // set the calculated  value in subset
                    _ComparerGraphControl.UpdateGraph(list);
                }
            }
            catch (Exception ex)
            {
                log.Error("Error in updating data to graph", ex);
            }
        }

        /// <summary>
        /// Puts the graph back into this panel when the maximized window closes.
        /// </summary>
        void _MaxTrendView_closeMaximizedTrendGraph()
        {
            try
            {
                _MaxTrendView.MaximizedTrendViewContainer.Children.Remove(_ComparerGraphControl);
                //restore back to normal in compare trend window
                this.CompareGraphControlContainer.Children.Add(_ComparerGraphControl);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        internal void RemoveGraph(string uniqueID)
        {
            StopReader();
        }

        /// <summary>
        /// Only clears the flag, so the reading thread ends after its current sleep rather than at
        /// once.
        /// </summary>
        public void StopReader()
        {
            _IsDataRead = false;
        }

        private void btnPrintGraph_Click(object sender, RoutedEventArgs e)
        {
            this.ComparerGraphControl.ShowPrintDialog();
        }

        /// <summary>
        /// Stops reading before closing the graph. Errors from closing are logged, not rethrown.
        /// </summary>
        public void Close()
        {
            this.StopReader();
            try
            {
                if (_ComparerGraphControl != null)
                {
                    _ComparerGraphControl.Close();
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// Delegates to the graph, which restarts plotting at the first column.
        /// </summary>
        public void ClearGraph()
        {
            _ComparerGraphControl.ClearGraph();
        }


    }
}
