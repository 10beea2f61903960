/*
 * Shows a popup grid of earlier KDV test reports and asks the device widget to generate a report
 * for whichever row the user picks. The host loads a DataTable through Settable and binds the
 * widget through the IProLinkControl properties. The button click calls show, which runs the
 * refresh operation and opens the popup over that table. Selecting rows writes each row's Datetime
 * into the KDVOldReportGenerateOperation definition and runs that operation. Column drags on the
 * grid keep each column between 120 and 180 pixels wide.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using System.Data;

namespace ProLink.Controls
{
    public partial class KDVPreviousReportDataTable : IProLinkControl
    {
        /// <summary>
        /// Has the same signature as EnableorDisableButton, so that method can hand itself to
        /// Dispatcher.Invoke.
        /// </summary>
        private delegate void EnableorDisableButtonDelegate(bool condition);
        #region public data member
        /// <summary>
        /// Holds the rows that show binds to the grid. Settable replaces the whole reference rather
        /// than copying rows into it.
        /// </summary>
        public DataTable table = new DataTable();
        string _Datetime = string.Empty;
        #endregion

        #region constructor 
        /// <summary>
        /// The DragDelta handler is registered with handledEventsToo set to true, so it still runs
        /// after the header thumb marks the drag as handled.
        /// </summary>
        public KDVPreviousReportDataTable()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(KDVPreviousReportDataTable_Loaded);
            GrdPreviousReports.AddHandler(System.Windows.Controls.Primitives.Thumb.DragDeltaEvent, new System.Windows.Controls.Primitives.DragDeltaEventHandler(GridView_DragDelta), true);
            GrdPreviousReports.SelectionChanged += datagrid_SelectionChanged; 
        }
        #endregion
        #region public properties

        public string Datetime
        {
            get
            {
                return _Datetime;
            }
            set
            {
                _Datetime = value;
            }
        }

        public bool HideorShowVisibility
        {
            get;
            set;
        }
        #endregion

        #region public Methods
        /// <summary>
        /// Keeps the first column of the last row. For example, rows "A" and then "B" leave
        /// Datetime as "B". An empty table leaves Datetime unchanged.
        /// </summary>
        public void Settable(DataTable Table)
        {
            table = Table;
            foreach (DataRow row in Table.Rows)
            {
                Datetime = (row[0].ToString());
            }
        }
        /// <summary>
        /// The grid binds to the table's DefaultView, so it shows whatever table Settable last
        /// stored when the popup opens.
        /// </summary>
        public void show()
        {
            KDVPopup.PlacementTarget = PreviewPreviousResult;
             DeviceWidget.ExecuteOperation("RefreshKDVDataTable");
            GrdPreviousReports.ItemsSource = table.DefaultView;
            KDVPopup.IsOpen = true;
        }

        /// <summary>
        /// Off the UI thread, the method re-invokes itself synchronously through the dispatcher, so
        /// the button is updated before the call returns.
        /// </summary>
        public void EnableorDisableButton(bool condition)
        {
            if (this.Dispatcher.CheckAccess())
            {
                PreviewPreviousResult.IsEnabled = condition;
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new EnableorDisableButtonDelegate(EnableorDisableButton), condition);
            }

        }
        #endregion

        #region Events
        /// <summary>
        /// The converter needs DeviceWidget to be assigned before the control is loaded. The null
        /// check only skips a resource that has a different type.
        /// </summary>
        private void KDVPreviousReportDataTable_Loaded(object sender, RoutedEventArgs e)
        {
            var converter = this.FindResource("TestNameConverter") as TestNameConverter;
            if (converter != null)
            {
                converter.ResourceProvider = DeviceWidget.ResourceProvider;
            }
        }

        /// <summary>
        /// The method needs DeviceWidget and Context.Device.DeviceConfiguration, and that
        /// configuration must be a ProLink.Core.Configuration.Configuration for the cast to
        /// succeed. If the section or element is missing, or the element is not an
        /// OperationDefinition, nothing happens.
        /// </summary>
        private void datagrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var opSection = ((ProLink.Core.Configuration.Configuration)Context.Device.DeviceConfiguration).GetSection("operationSection");
            if (opSection != null)
            {
                var element = opSection.GetElement("KDVOldReportGenerateOperation");
                var operationDef = element as ProLink.Core.OperationDefinition;
                if (operationDef != null)
                {
                    var selectedElements = GrdPreviousReports.SelectedItems;
                    foreach (var item in selectedElements)
                    {
                        var row = item as DataRowView;
                        if (row != null)
                        {
                            // A Datetime cell that does not hold a string becomes null, and the
                            // operation still runs with that null value.
                            String KdvDate = row["Datetime"] as string;
                            operationDef.Value=KdvDate;
                            DeviceWidget.ExecuteOperation("KDVOldReportGenerateOperation");
                        }
                    }
                    // Clearing the selection raises SelectionChanged again, but that call finds no
                    // selected items. Clearing also lets the same row be picked again to produce a
                    // new report.
                    GrdPreviousReports.SelectedItems.Clear();
                }
            }
        }
        #endregion

        #region IProLinkControl
        public ControlDefinition Definition { get; set; }

        public IDeviceWidget DeviceWidget { get; set; }

        public IDeviceContext Context { get; set; }

        public bool _Enabled;
        /// <summary>
        /// The setter only stores the flag, through a synchronous dispatcher call. It does not
        /// change IsEnabled on any element.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    _Enabled = value;
                }));
                
            }
        }

        public bool _Visible;
        /// <summary>
        /// True maps to Visible and false to Collapsed, so a hidden control takes up no layout
        /// space.
        /// </summary>
        public bool Visible
        {
            get
            {
                return _Visible;
            }
            set
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    _Visible = value;
                    if (value)
                    {
                        this.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        this.Visibility = Visibility.Collapsed;
                    }
                }));
            }
        }

        /// <summary>
        /// DeviceWidget and its ResourceProvider must be set before this runs.
        /// </summary>
        public void Initialize()
        {
            PreviewPreviousResult.Content = DeviceWidget.ResourceProvider.GetString("ViewPreviousTestReport");
            DateTimeTextColumn.Header = DeviceWidget.ResourceProvider.GetString("DateTime");
            TestNameTextColumn.Header = DeviceWidget.ResourceProvider.GetString("TestName");
            ResultTextColumn.Header = DeviceWidget.ResourceProvider.GetString("Result");
        }

        public void Close()
        {
            Context.Device.RemoveControl(DeviceWidget);
        }
        #endregion

        #region Event Handler
        private void PreviewPreviousResult_Click(object sender, RoutedEventArgs e)
        {
            show();
        }

        /// <summary>
        /// Handle GridView DragDelta event on grid header thumb.
        /// Restricts the resizing movement so that the minimum and maximum size
        /// of the column is validated.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event Arguments.</param>
        void GridView_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // When the thumb's templated parent is not a GridViewColumnHeader, header is null and
            // the drag is ignored.
            var header = (e.OriginalSource as System.Windows.Controls.Primitives.Thumb).TemplatedParent as System.Windows.Controls.GridViewColumnHeader;

            if (header != null)
            {
                // check if the column adhere to the restriction
                if (header.Column.ActualWidth < 120)
                {
                    // Example: a drag to 100 pixels sets Width to 120. The second check reads the
                    // ActualWidth from before this assignment.
                    header.Column.Width = 120;
                }
                if (header.Column.ActualWidth > 180)
                {
                    header.Column.Width = 180;
                }
            }

        }
        #endregion

        #region Dispose
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Removes the Loaded and SelectionChanged handlers and drops the widget, context and
        /// definition references.
        /// </summary>
        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                DeviceWidget = null;
                Context = null;
                Definition = null;
                Datetime = null;
                this.Loaded -= new RoutedEventHandler(KDVPreviousReportDataTable_Loaded);
                if (GrdPreviousReports != null)
                {
                    GrdPreviousReports.SelectionChanged -= datagrid_SelectionChanged; 
                }
            }
        }
        #endregion
    }
}
