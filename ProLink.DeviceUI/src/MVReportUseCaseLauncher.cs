/*
 * Shows a modal meter verification report window and, when the user finishes, exports the results
 * to files. Launch and LaunchHistory each build fresh device data, a report page and a test-result
 * page. They hook Finish and Cancel and show a fixed-size dialog, and LaunchHistory also points
 * the page at one stored run. Finish disables the page buttons and starts a background thread that
 * writes the report CSV and PDF, removes an older SMVExport file and writes the test-result CSV.
 * That thread then closes the window on the UI thread. The private fields carry the pages and
 * window between the launch methods and these handlers.
 */
using System;
using NLog;
using System.Windows;
using ProLink.Core.UI;
using Microsoft.Practices.Composite.Regions;
using Unity;
using ProLink.Controls;
using ProLink.Core;
using System.Windows.Media;
using System.Globalization;
using System.Threading;
using System.Linq;
using System.IO;

namespace ProLink.DeviceUI
{
    public class MVReportUseCaseLauncher : IDeviceUseCaseLauncher
    {
        public IDeviceUI UseCaseController { get; set; }
        public IDeviceContext Context { get; set; }
        public DeviceDashboardView MainView { get; set; }
        public IUnityContainer Container { get; set; }
        private MVReportPage _MvReport = null;
        private MVTestResult _TestResultPage = null;
        private MVDeviceData _MVDeviceInfo = null;
        private Window _MVReportWindow;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Cleared just before the export thread starts, and set back to true when the export path
        /// closes the window or an export step fails.
        /// </summary>
        private bool _IsSMVExported = true;

        public void Launch(string name)
        {
            _MVDeviceInfo = new MVDeviceData(Context.Device);
            CultureInfo currentCulture = CultureInfo.CurrentCulture;
            _MvReport = new MVReportPage(Container, Context.Device, _MVDeviceInfo, currentCulture);
            _TestResultPage = new MVTestResult(Container, Context.Device, _MVDeviceInfo, true);

            if (_MvReport == null)
                return;

            _MvReport.BtnBackReportPage.Visibility = Visibility.Hidden;
            _MvReport.BtnFinish.Click += new RoutedEventHandler(btnFinish_Click);
            _MvReport.BtnCancelReportPage.Click += new RoutedEventHandler(btnCancel_Click);

            // The min and max sizes override the 300 by 300 request, so the window opens 700 wide
            // by 650 high and cannot be resized.
            _MVReportWindow = new Window
            {
                Title = Context.ResourceProvider.GetString("SmartMVReport"),
                Content = _MvReport,
                ResizeMode = ResizeMode.NoResize,
                Icon = Application.Current.FindResource("ApplicationIcon") as ImageSource,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Height = 300,
                Width = 300,
                MaxHeight = 650,
                MaxWidth = 700,
                MinHeight = 650,
                MinWidth = 700
            };

            // Blocks until Cancel or the export path closes the window.
            _MVReportWindow.ShowDialog();
        }

        /// <summary>
        /// The Context and Container parameters shadow the properties of the same names, so this
        /// path uses the caller's values and not those set on the launcher.
        /// </summary>
        public void LaunchHistory(IDeviceContext Context, IUnityContainer Container, int FetchRunCounter, DateTime FetchHistoryTime)
        {
            _MVDeviceInfo = new MVDeviceData(Context.Device);
            CultureInfo currentCulture = CultureInfo.CurrentCulture;
            _MvReport = new MVReportPage(Container, Context.Device, _MVDeviceInfo, currentCulture);
            _TestResultPage = new MVTestResult(Container, Context.Device, _MVDeviceInfo, true);

            if (_MvReport == null)
                return;


            // Points the page at one stored run, identified by run counter and report time,
            // instead of the current one.
            _MvReport.IsMeterStatusReport = true;
            _MvReport.RunCounterToFetch = FetchRunCounter;
            _MvReport.ReportDateTime = FetchHistoryTime;
            _MvReport.BtnBackReportPage.Visibility = Visibility.Hidden;
            _MvReport.BtnViewPreviousReport.Visibility = Visibility.Collapsed;
            _MvReport.BtnFinish.Click += new RoutedEventHandler(btnFinish_Click);
            _MvReport.BtnCancelReportPage.Click += new RoutedEventHandler(btnCancel_Click);

            _MVReportWindow = new Window
            {
                Title = Context.ResourceProvider.GetString("SmartMVReport"),
                Content = _MvReport,
                ResizeMode = ResizeMode.NoResize,
                Icon = Application.Current.FindResource("ApplicationIcon") as ImageSource,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Height = 300,
                Width = 300,
                MaxHeight = 650,
                MaxWidth = 700,
                MinHeight = 650,
                MinWidth = 700
            };

            _MVReportWindow.ShowDialog();
        }

        private void btnFinish_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Disables the page buttons and shows the export progress message before the work
                // leaves the UI thread; an exception here is logged and leaves the window open.
                _MvReport.SetPageButtonsState(false, string.Empty, string.Empty, "ExportToCSVProgressMessage");
                StartExportingMVData();
            }
            catch (System.Exception ex)
            {
                log.Error("Error while saving meter verification result to PDF and CSV from MVReportUseCaseLauncher", ex);
            }
        }

        private void StartExportingMVData()
        {
            Thread myThread = new Thread(SMVExportThread);
            // A background thread, so an unfinished export does not keep the process alive when
            // the application exits.
            myThread.IsBackground = true;
            _IsSMVExported = false;
            if (!myThread.IsAlive)
            {
                myThread.Start();
            }
        }

        private void SMVExportThread()
        {
            try
            {
                // The break at the end means the body runs at most once; the flag only decides
                // whether it runs at all.
                while (!_IsSMVExported)
                {
                    string strFolderPath = _MvReport.GetFilePath();

                    _MvReport.ExportCSV(strFolderPath);

                    _MvReport.SaveReportToPDF(strFolderPath);

                    string fileNameCreatedInCurrentRun = _TestResultPage.CreateFilePath();
                    // Joins folder, backslash, name and .csv, so folder C:\Reports with name Run12
                    // gives C:\Reports\Run12.csv.
                    string strFilePath = string.Format("{0}\\" + fileNameCreatedInCurrentRun + ".csv", strFolderPath);

                    // Only the first file in the folder whose path contains SMVExport is deleted.
                    // This happens after the report CSV and PDF are written and before the
                    // test-result CSV.
                    var filteredFile = Directory.GetFiles(strFolderPath).FirstOrDefault(x => x.Contains("SMVExport"));
                    if (filteredFile != null)
                    {
                        File.Delete(filteredFile);
                    }

                    _TestResultPage.ExportToCSV(strFilePath);
                    CloseWizard();
                    break;
                }

            }
            catch (Exception ex)
            {
                log.Error("MVReportUseCaseLauncher::Error while saving meter verification result to PDF and Csv", ex);
                // Setting the flag and closing the window here ends the dialog even when an export
                // step throws.
                _IsSMVExported = true;
                CloseWizard();
            }
        }

        private void CloseWizard()
        {
            // Called from the worker thread, so the window is closed through the UI dispatcher;
            // Invoke waits until the close has run.
            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                _IsSMVExported = true;
                _MVReportWindow.Close();
            }));
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without exporting, which lets the pending ShowDialog in the launch method
            // return.
            _MVReportWindow.Close();
        }
    }
}
