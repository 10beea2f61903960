/*
 * Shows earlier test report data sets in a grid popup and hands the row the user picks back to the
 * owning report page. The page's resource provider supplies the title and column labels, which are
 * re-applied on each language change until the popup is closed. Picking a row forwards it to the
 * page, closes the popup, starts a CSV save and turns off further selection.
 */
using ProLink.Controls;
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Threading.Tasks;
using ProLink.Core;
using AlertPopup.Extensions;

namespace ProLink.DeviceUI
{
    public partial class ViewPreviousTestReport : ProLinkPopupPage
    {
        /// <summary>
        /// Owning report page, set only by the constructor that takes one; labels, selection
        /// hand-off, close and Dispose all go through it.
        /// </summary>
        private MVReportPage mVReportPage;
        private List<ReportDataSets> _reportDataSets;
        public bool IsSelectionEnabled
        {
            get
            {
                return grdPreviousReports.SelectionEnabled;
            }
            set
            {
                grdPreviousReports.SelectionEnabled = value;
            }
        }
        public List<ReportDataSets> ReportDataSets
        {
            get
            {
                return _reportDataSets;
            }
            set
            {
                // Assigning also rebinds the grid, so replacing the list refreshes the rows shown.
                _reportDataSets = value;
                grdPreviousReports.ItemsSource = _reportDataSets;
            }
        }
        public ViewPreviousTestReport()
        {
            InitializeComponent();
        }
        public ViewPreviousTestReport(MVReportPage reportPage)
        {
            InitializeComponent();

            if (reportPage != null)
            {
                mVReportPage = reportPage;
                reportPage.ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;
            }
           ApplyLabels();
        }

        async void SelectedItem_Click(object sender, SelectedItemChangedEventArgs e)
        {
            await Task.Delay(100);
            // The "as" cast passes null on if the selected item is not a ReportDataSets.
            mVReportPage.SelectedPreviousResult(e.SelectedItem as ReportDataSets);
            // The pop is not awaited, so SaveToCSV runs while the popup is still closing.
            NavigationExtension.PopPopupAsync(true);
            mVReportPage.SaveToCSV();
            IsSelectionEnabled = false;
        }
        private void ResourceProvider_LanguageChanged(string culture)
        {
           ApplyLabels();
        }

        private void ApplyLabels()
        {
            this.Title = (String)mVReportPage.ResourceProvider.GetString("ViewPreviousTestReports");
            dateTime.Title = (String)mVReportPage.ResourceProvider.GetString("DateTime");
            TestName.Title = (String)mVReportPage.ResourceProvider.GetString("TestName");
            RunNumber.Title = (String)mVReportPage.ResourceProvider.GetString("RunNumber");
            Result.Title = (String)mVReportPage.ResourceProvider.GetString("Result");
        }

        protected override void OnCloseClicked(object sender, EventArgs e)
        {
            // Unsubscribing before closing stops language changes from re-labelling this closed
            // popup.
            mVReportPage.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
            base.OnCloseClicked(sender, e);
        }

        /// <summary>
        /// Disposes the owning report page, not this popup.
        /// </summary>
        public void Dispose()
        {
            mVReportPage.Dispose();
        }


    }
}
