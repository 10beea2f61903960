/*
 * Shows a meter verification report for the connected device in a window, together with a trend
 * graph and a popup list of earlier test reports. Initialize reads the device's HART ID and sensor
 * serial number and loads either the latest report or the one for a given time. It builds the
 * report through RFReportItems and the trend graph through RFMVGraphSetting. Choosing a row in the
 * previous-reports grid repeats that build for the chosen time. Finish exports the displayed
 * report to Excel and PDF in a per-device folder and then closes the window.
 */
using Gigasoft.ProEssentials;
using Gigasoft.ProEssentials.Enums;
using Microsoft.Reporting.WinForms;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Core.Util;
using ProLink.DataEntityLibrary;
using ProLink.DeviceUI;
using ProLink.Infrastructure;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace ProLink.Controls
{
	public partial class RFMVReportViewer : Window, IDisposable
	{
		/// <summary>
		/// The parameterless constructor leaves LatestReport at its initial "LatestReport" value,
		/// so Initialize loads the latest report for the device.
		/// </summary>
		public RFMVReportViewer()
		{
			this.InitializeComponent();
			base.Loaded += this.RFMVReportViewer_Loaded;
			base.Unloaded += this.RFMVReportViewer_Unloaded;
			// Passing true for handledEventsToo lets the column-width clamp run even when the
			// header thumb has already marked the drag event handled.
			this.GrdPreviousReports.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(this.GrdPreviousReports_DragDelta), true);
			this.GrdPreviousReports.SelectionChanged += new SelectionChangedEventHandler(this.datagrid_SelectionChanged);
		}

		/// <summary>
		/// Any latestReport value other than "LatestReport" makes Initialize load the report stored
		/// for DateTime instead of the newest one.
		/// </summary>
		public RFMVReportViewer(string latestReport, DateTime DateTime)
		{
			this.InitializeComponent();
			base.Loaded += this.RFMVReportViewer_Loaded;
			base.Unloaded += this.RFMVReportViewer_Unloaded;
			this.LatestReport = latestReport;
			this.dateTime = DateTime;
			this.GrdPreviousReports.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(this.GrdPreviousReports_DragDelta), true);
			this.GrdPreviousReports.SelectionChanged += new SelectionChangedEventHandler(this.datagrid_SelectionChanged);
		}

		public string Datetime
		{
			get
			{
				return this._Datetime;
			}
			set
			{
				this._Datetime = value;
			}
		}

		private RFMeterVerificationContext _RFMVReport { get; set; }

		public bool HideorShowVisibility { get; set; }

		public ControlDefinition Definition { get; set; }

		public IDeviceWidget DeviceWidget { get; set; }

		public IDeviceContext Context { get; set; }

		public bool Enabled { get; set; }

		public bool Visible { get; set; }

		public void RFMVReportViewer_Loaded(object sender, RoutedEventArgs e)
		{
			// The smart meter title is chosen only when the device type code is 61, and the
			// standard meter verification title otherwise; Context must already be set when the
			// window loads.
			this.Title = ((((Device)this.Context.Device).Identity.DeviceTypeCode != 61) ? this.Context.ResourceProvider.GetString("MeterVerification_label") : this.Context.ResourceProvider.GetString("SmartMeterVerification_label"));
			this.Icon = (System.Windows.Application.Current.FindResource("ApplicationIcon") as ImageSource);
			// The converter is looked up in the window's resources and given the resource provider
			// so test names in the grid can be localized; a missing converter is skipped.
			TestNameConverter testNameConverter = base.FindResource("TestNameConverter") as TestNameConverter;
			if (testNameConverter != null)
			{
				testNameConverter.ResourceProvider = this.Context.ResourceProvider;
			}
		}

		public void RFMVReportViewer_Unloaded(object sender, RoutedEventArgs e)
		{
			// Graph settings exist only after UpdateTrendGraph or UpdateTrendFromDateTime has run,
			// so a window that was never initialized skips this step.
			if (this._GraphSettings != null)
			{
				this._GraphSettings.Close();
			}
			ReportViewer reportViewer = this.ReportHost.Child as ReportViewer;
			if (reportViewer != null)
			{
				// Releases the sandbox AppDomain of the WinForms ReportViewer hosted in
				// ReportHost; if the host holds a different child, nothing is released.
				reportViewer.LocalReport.ReleaseSandboxAppDomain();
			}
		}

		/// <summary>
		/// Context and DeviceWidget must be set before this is called, because it reads device
		/// items and resource strings through them.
		/// </summary>
		public void Initialize()
		{
			this._RFMVReport = new RFMeterVerificationContext();
			ProLink.Core.ItemCollection items = new ProLink.Core.ItemCollection();
			DiagnosticInfoCollection diagnosticInfoCollection = null;
			items.Add(new Item("700HartDevID_700"));
			items.Add(new Item("SensorSerialNumber"));
			// Both items are read in a single device call, and their values are later looked up by
			// name in itemValueResultCollection.
			this.DeviceWidget.Device.Read(new OperationContext(), items, out this.itemValueResultCollection, out diagnosticInfoCollection);
			if (this.LatestReport == "LatestReport")
			{
				this._RFMVReport.Report = this._RFMVReport.GetReport(this.itemValueResultCollection["700HartDevID_700"].Value.ToString(), this.itemValueResultCollection["SensorSerialNumber"].Value.ToString());
			}
			else
			{
				this._RFMVReport.Report = this._RFMVReport.GetReportBasedOnTime(this.dateTime);
			}
			// Existing data sources are cleared so that report data from an earlier load does not
			// remain attached to the viewer.
			this.RptViewer.LocalReport.DataSources.Clear();
			this.RptViewer.ZoomMode = ZoomMode.PageWidth;
			this.RptViewer.ShowFindControls = true;
			this.NoteInfo.Text = this.Context.ResourceProvider.GetString("MVReportNoteMessage");
			this.Finish.Content = this.Context.ResourceProvider.GetString("Finish");
			this.Cancel.Content = this.Context.ResourceProvider.GetString("Cancel");
			this.BtnViewPreviousReport.Content = this.Context.ResourceProvider.GetString("ViewPreviousTestReport");
			this.DateTimeColumn.Header = this.DeviceWidget.ResourceProvider.GetString("DateTime");
			this.TestNameColumn.Header = this.DeviceWidget.ResourceProvider.GetString("TestName");
			this.ResultColumn.Header = this.DeviceWidget.ResourceProvider.GetString("Result");
			RFReportItems rfreportItems = new RFReportItems(this._MVData, this.Context, this.DeviceWidget, this.RptViewer, this._RFMVReport);
			rfreportItems.CreateReport();
			// The trend graph is rebuilt after the report items are created and before LoadGraph
			// runs, the same order used when a previous report is selected.
			this.UpdateTrendGraph();
			rfreportItems.LoadGraph();
		}

		private void btnViewPreviousReport_Click(object sender, RoutedEventArgs e)
		{
			this.show();
		}

		/// <summary>
		/// Positions the popup under the View Previous Report button, fills or refreshes the table
		/// of earlier reports, then binds and opens it.
		/// </summary>
		public void show()
		{
			this.ViewReportPopUP.PlacementTarget = this.BtnViewPreviousReport;
			// For vendor code 38 the table is built locally from stored reports matching the
			// device model, HART ID and sensor serial; otherwise the device widget runs
			// RefreshKDVDataTable, and the grid binds whatever the table field currently holds.
			if (((Device)this.Context.Device).Identity.VendorCode == 38)
			{
				DataTable dataTable = new DataTable();
				dataTable.Columns.Add("Datetime");
				dataTable.Columns.Add("TestName");
				dataTable.Columns.Add("Result");
				dataTable = this._RFMVReport.GetData(dataTable, ((Device)this.Context.Device).Identity.DeviceModel, this.Context.Device.CPHartDeviceID.ToString(), this.Context.Device.SensorSerialNumber.ToString());
				this.Settable(dataTable);
			}
			else
			{
				this.DeviceWidget.ExecuteOperation("RefreshKDVDataTable");
			}
			this.GrdPreviousReports.ItemsSource = this.table.DefaultView;
			this.ViewReportPopUP.IsOpen = true;
		}

		private void reportHost_GotFocus(object sender, RoutedEventArgs e)
		{
			// Clicking into the hosted report closes the previous-reports popup.
			this.ViewReportPopUP.IsOpen = false;
		}

		/// <summary>
		/// Loads every stored report for this device's HART ID and sensor serial, reverses the
		/// list, and hands it to a new RFMVGraphSetting built around a 674 by 483 chart. Errors are
		/// logged and not rethrown, so the report still shows without a graph.
		/// </summary>
		public void UpdateTrendGraph()
		{
			try
			{
				List<RFMVReport> list = null;
				this.mvGraph = new Pego();
				this.mvGraph.Height = 483;
				this.mvGraph.Width = 674;
				this._DeviceInfo = new MVDeviceData(this.Context.Device);
				RFMeterVerificationContext rfmeterVerificationContext = new RFMeterVerificationContext();
				list = rfmeterVerificationContext.GetReportCollection(this._DeviceInfo.CPHartDeviceID, this._DeviceInfo.SensorSerialNumber);
				list.Reverse();
				// The new graph settings replace the field that the Unloaded handler later closes.
				this._GraphSettings = new RFMVGraphSetting(this._DeviceInfo, this.mvGraph, rfmeterVerificationContext, this.Context.ResourceProvider, this.Context.Device);
				this._GraphSettings.OnlineSupport(list);
				this.mvGraph.Dispose();
			}
			catch (Exception e)
			{
				this.log.Error<Exception>("Meter Verification Test result page UpdateView fuction error", e);
			}
		}

		private void GrdPreviousReports_DragDelta(object sender, DragDeltaEventArgs e)
		{
			// Clamps a dragged column to between 120 and 180 units; a column dragged to 90 is
			// reset to 120, and one dragged to 200 is reset to 180.
			GridViewColumnHeader gridViewColumnHeader = (e.OriginalSource as Thumb).TemplatedParent as GridViewColumnHeader;
			if (gridViewColumnHeader != null)
			{
				if (gridViewColumnHeader.Column.ActualWidth < 120.0)
				{
					gridViewColumnHeader.Column.Width = 120.0;
				}
				if (gridViewColumnHeader.Column.ActualWidth > 180.0)
				{
					gridViewColumnHeader.Column.Width = 180.0;
				}
			}
		}

		/// <summary>
		/// Does nothing unless the device configuration defines an RFMVOldOperation element in
		/// operationSection.
		/// </summary>
		private void datagrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ProLink.Core.Configuration.Section section = this.Context.Device.DeviceConfiguration.GetSection("operationSection");
			if (section != null)
			{
				OperationDefinition operationDefinition = section.GetElement("RFMVOldOperation") as OperationDefinition;
				if (operationDefinition != null)
				{
					foreach (object obj in this.GrdPreviousReports.SelectedItems)
					{
						DataRowView dataRowView = obj as DataRowView;
						if (dataRowView != null)
						{
							// The selected row's Datetime text is saved as the operation's value
							// and then used to load the matching report.
							string text = dataRowView["Datetime"] as string;
							operationDefinition.Value = text;
							// Convert.ToDateTime uses the current culture. ToLocalTime treats a
							// time without a kind as UTC, so the stored text is read as UTC and
							// converted to local time.
							DateTime dateTime = Convert.ToDateTime(text).ToLocalTime();
							this._RFMVReport.Report = this._RFMVReport.GetReportBasedOnTime(dateTime);
							this.RptViewer.LocalReport.DataSources.Clear();
							this.RptViewer.ZoomMode = ZoomMode.PageWidth;
							this.RptViewer.ShowFindControls = true;
							this.Finish.Content = this.Context.ResourceProvider.GetString("Finish");
							this.Cancel.Content = this.Context.ResourceProvider.GetString("Cancel");
							this.BtnViewPreviousReport.Content = this.Context.ResourceProvider.GetString("ViewPreviousTestReport");
							this.DateTimeColumn.Header = this.DeviceWidget.ResourceProvider.GetString("DateTime");
							this.TestNameColumn.Header = this.DeviceWidget.ResourceProvider.GetString("TestName");
							this.ResultColumn.Header = this.DeviceWidget.ResourceProvider.GetString("Result");
							RFReportItems rfreportItems = new RFReportItems(this._MVData, this.Context, this.DeviceWidget, this.RptViewer, this._RFMVReport);
							rfreportItems.CreateReport();
							this.UpdateTrendFromDateTime(dateTime);
							rfreportItems.LoadGraph();
						}
					}
					// Clearing the selection raises SelectionChanged again, but with nothing
					// selected the loop does no work, and the same row can be chosen again later.
					this.GrdPreviousReports.SelectedItems.Clear();
				}
			}
		}

		/// <summary>
		/// Builds the trend like UpdateTrendGraph but keeps only reports taken no later than one
		/// minute after the given time.
		/// </summary>
		public void UpdateTrendFromDateTime(DateTime datetime)
		{
			try
			{
				List<RFMVReport> list = new List<RFMVReport>();
				this.mvGraph = new Pego();
				this.mvGraph.Height = 483;
				this.mvGraph.Width = 674;
				this._DeviceInfo = new MVDeviceData(this.Context.Device);
				RFMeterVerificationContext rfmeterVerificationContext = new RFMeterVerificationContext();
				List<RFMVReport> allReports = rfmeterVerificationContext.GetReportCollection(this._DeviceInfo.CPHartDeviceID, this._DeviceInfo.SensorSerialNumber);
				allReports.Reverse();
				this._GraphSettings = new RFMVGraphSetting(this._DeviceInfo, this.mvGraph, rfmeterVerificationContext, this.Context.ResourceProvider, this.Context.Device);
				foreach (RFMVReport rfmvreport in allReports)
				{
					TimeSpan timeSpan = datetime.Subtract(rfmvreport.DateTime);
					// The margin is strict. With a selected time of 10:00, a report at 10:00:30
					// gives −0.5 minutes and is kept, while one at 10:02 gives −2 and is dropped.
					if (timeSpan.TotalMinutes > -1.0)
					{
						list.Add(rfmvreport);
					}
				}
				this._GraphSettings.OnlineSupport(list);
				this.mvGraph.Dispose();
			}
			catch (Exception e)
			{
				this.log.Error<Exception>("Meter Verification Test result page UpdateView fuction error", e);
			}
		}

		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// The current culture is captured before exporting and restored afterwards. The window
		/// closes whether or not the export succeeds.
		/// </summary>
		private void Finish_Click(object sender, RoutedEventArgs e)
		{
			CultureInfo currentCulture = CultureInfo.CurrentCulture;
			try
			{
				string orCreateFolderPath = this.GetOrCreateFolderPath();
				this.Export("Excel", orCreateFolderPath, currentCulture);
				this.Export("PDF", orCreateFolderPath, currentCulture);
			}
			catch (Exception e2)
			{
				this.log.Error<Exception>("Failed to save RFMV Report in Installation Path", e2);
				Thread.CurrentThread.CurrentCulture = currentCulture;
			}
			this.Close();
		}

		/// <summary>
		/// Builds ApplicationPath\MeterVerification\&lt;tag&gt;-&lt;serial&gt; and creates it if
		/// missing; a tag "FT:101" with serial "123" gives the folder "FT101-123". It needs
		/// _DeviceInfo set by a trend update, or the exception is caught and logged in
		/// Finish_Click.
		/// </summary>
		private string GetOrCreateFolderPath()
		{
			string text = ProLinkPath.ApplicationPath + "\\MeterVerification\\";
			string text2 = ((Device)this.Context.Device).Identity.DeviceTag + "-" + this._DeviceInfo.SensorSerialNumber;
			string text3 = this.RemoveInvalidFileNameChars(text2);
			text += text3.Trim();
			if (!Directory.Exists(text))
			{
				Directory.CreateDirectory(text);
			}
			return text;
		}

		private string RemoveInvalidFileNameChars(string fileName)
		{
			// Builds a regex character class from the escaped characters < > : " / \ | ? * and
			// removes every match.
			Regex regex = new Regex(string.Format("[{0}]", Regex.Escape("<>:\"/\\|?*")));
			return regex.Replace(fileName, string.Empty);
		}

		/// <summary>
		/// "Excel" writes RFMVReport.xls and any other format writes RFMVReport.pdf. The format
		/// string is also passed to LocalReport.Render as the rendering extension name.
		/// </summary>
		private void Export(string format, string folderPath, CultureInfo cultureinfo)
		{
			if (format == "Excel")
			{
				folderPath += "\\RFMVReport.xls";
			}
			else
			{
				folderPath += "\\RFMVReport.pdf";
			}
			string mimeType;
			string encoding;
			string extension;
			string[] array;
			Warning[] array2;
			byte[] bytes = this.RptViewer.LocalReport.Render(format, null, out mimeType, out encoding, out extension, out array, out array2);
			if (!string.IsNullOrEmpty(folderPath))
			{
				// FileMode.Create overwrites an earlier export of the same report type in the
				// folder.
				FileStream fileStream = new FileStream(folderPath, FileMode.Create);
				fileStream.Write(bytes, 0, bytes.Length);
				fileStream.Dispose();
				fileStream.Close();
			}
			Thread.CurrentThread.CurrentCulture = cultureinfo;
		}

		/// <summary>
		/// Stores the table that show binds to the grid. Datetime is overwritten for each row, so
		/// it ends up holding the first column of the last row, or stays unchanged for an empty
		/// table.
		/// </summary>
		public void Settable(DataTable Table)
		{
			this.table = Table;
			foreach (DataRow dataRow in Table.Rows)
			{
				this.Datetime = dataRow[0].ToString();
			}
		}

		public void EnableorDisableButton(bool condition)
		{
			// When called off the UI thread, the method re-invokes itself synchronously on the
			// dispatcher so the button is changed on the thread that owns it.
			if (base.Dispatcher.CheckAccess())
			{
				this.BtnViewPreviousReport.IsEnabled = condition;
				return;
			}
			base.Dispatcher.Invoke(DispatcherPriority.Normal, new RFMVReportViewer.EnableorDisableButtonDelegate(this.EnableorDisableButton), condition);
		}

		public void Dispose()
		{
			this.Dispose(true);
		}

		/// <summary>
		/// Drops references to the device, context, report and device data and detaches the Loaded
		/// and Unloaded handlers, so no later load event uses the released context.
		/// </summary>
		protected virtual void Dispose(bool isDisposable)
		{
			if (isDisposable)
			{
				this.DeviceWidget = null;
				this.Context = null;
				this.Definition = null;
				this._RFMVReport = null;
				this._DeviceInfo = null;
				base.Loaded -= this.RFMVReportViewer_Loaded;
				base.Unloaded -= this.RFMVReportViewer_Unloaded;
			}
		}

		private DateTime dateTime;

		private readonly Logger log = LogManager.GetCurrentClassLogger();

		private MVDeviceData _DeviceInfo;

		private ItemValueResultCollection itemValueResultCollection;

		private RFMVGraphSetting _GraphSettings;

		private string LatestReport = "LatestReport";

		public string ImagePath = string.Empty;

		public DataTable table = new DataTable();

		private MVData _MVData = new MVData();

		private Pego mvGraph;

		private string _Datetime = string.Empty;

		private delegate void EnableorDisableButtonDelegate(bool condition);
	}
}
