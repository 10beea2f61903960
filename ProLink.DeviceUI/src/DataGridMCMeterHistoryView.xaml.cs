/*
 * Grid view of meter history that shows the abort reason for a tapped label in a message box.
 * Initialize stores the view model and resource provider and then sets the column titles from that
 * provider. It must run before ApplyLabels or any label click, because both read those fields.
 * Rows are set through SetItemSource, as in the other list and grid views.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.MessageBox;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProLink.DeviceUI
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class DataGridMCMeterHistoryView : DataGrid, IListDataGridView
    {
        #region Private Variables
        /// <summary>
        /// Meter History Model
        /// </summary>
        private HistoryMeterStatusViewModel _MeterHistoryModel;

        /// <summary>
        /// Resource Provider
        /// </summary>
        private IResourceProvider _ResourceProvider;

        #endregion
        public DataGridMCMeterHistoryView()
        {
            InitializeComponent();
        }
        #region IListDataGridView Interface Implementations

        /// <summary>
        /// Selected Item change event
        /// </summary>
        public event System.EventHandler<SelectedItemChangedEventArgs> SelectedItemChanged;

        /// <summary>
        /// Label clicked event
        /// </summary>
        public event System.EventHandler LabelClicked;

        /// <summary>
        /// Label Clicked event - Show Tool Tip
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnLabelClicked(System.Object sender, System.EventArgs e)
        {
            // Clicks from anything other than an ExtendedButton are ignored. The button's Text is
            // the key into HistoryAbortDictionary, and a text with no entry shows nothing. If
            // Initialize has not run, _MeterHistoryModel is null and this throws.
            var button = sender as ExtendedButton;
            if (button != null && _MeterHistoryModel.HistoryAbortDictionary.ContainsKey(button.Text))
            {
                var toolTipReason = this._MeterHistoryModel.HistoryAbortDictionary[button.Text];
                // The mapped reason is shown in an information box that has only an OK button. Its
                // title is a string from the stored resource provider.
                await ProlinkMessageBox.Show(toolTipReason, this._ResourceProvider.GetString("PLIII"), MessageBoxButtons.OK, MessageBoxImage.Information, false);
            }
        }

        /// <summary>
        /// Setting ItemSource
        /// </summary>
        /// <param name="itemSource">item source</param>
        public void SetItemSource(System.Collections.IEnumerable itemSource)
        {
            this.ItemsSource = itemSource;
        }

        /// <summary>
        /// Apply Labels
        /// </summary>
        /// <param name="context">context</param>
        public void ApplyLabels(IDeviceContext context)
        {
            // The titles come from the provider that Initialize stored, not from the context. They
            // are set only when context is null, which is how Initialize calls this method. A null
            // provider leaves every title null.
            if (context == null)
            {
                RunNumber.Title = this._ResourceProvider?.GetString("RunNumber");
                DateTime.Title = _ResourceProvider?.GetString("AlertDateTime");
                Result.Title = this._ResourceProvider?.GetString("Result");
                Reason.Title = this._ResourceProvider?.GetString("Reason");
            }
        }

        /// <summary>
        /// Keeps both arguments for later label clicks, then fills in the column titles.
        /// </summary>
        public void Initialize(HistoryMeterStatusViewModel historyMeterStatusViewModel, IResourceProvider resourceProvider)
        {
            this._MeterHistoryModel = historyMeterStatusViewModel;
            this._ResourceProvider = resourceProvider;
            this.ApplyLabels(null);
        }
        /// <summary>
        /// IListDataGridView Interface selected item
        /// </summary>
        object IListDataGridView.SelectedItem { get { return this.SelectedItem; } }
        #endregion

    }
}
