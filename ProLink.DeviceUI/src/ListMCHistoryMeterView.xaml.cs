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
    public partial class ListMCHistoryMeterView : ListView, IListDataGridView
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

        public ListMCHistoryMeterView() 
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
        /// Apply Labels
        /// </summary>
        /// <param name="context">context</param>
        public void ApplyLabels(IDeviceContext context)
        {
            
        }

        /// <summary>
        /// Stores the model and provider that OnLabelClicked reads. Unlike the grid, no titles are
        /// applied here.
        /// </summary>
        public void Initialize(HistoryMeterStatusViewModel historyMeterStatusViewModel, IResourceProvider resourceProvider)
        {
            _MeterHistoryModel = historyMeterStatusViewModel;
            _ResourceProvider = resourceProvider;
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
        /// Label Clicked event - Show Tool Tip
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnLabelClicked(System.Object sender, System.EventArgs e)
        {
            var button = sender as ExtendedButton;
            // Only a tapped ExtendedButton whose text is a key of HistoryAbortDictionary opens the
            // popup, and other taps do nothing. Calling this before Initialize throws, because
            // _MeterHistoryModel is still null.
            if (button != null && _MeterHistoryModel.HistoryAbortDictionary.ContainsKey(button.Text))
            {
                var toolTipReason = _MeterHistoryModel.HistoryAbortDictionary[button.Text];
                // Shows the reason stored for that key with an OK button, titled by the PLIII
                // resource string. A null _ResourceProvider throws here.
                await ProlinkMessageBox.Show(toolTipReason, this._ResourceProvider.GetString("PLIII"), MessageBoxButtons.OK, MessageBoxImage.Information, false);
            }
        }

        /// <summary>
        /// IListDataGridView Interface selected item
        /// </summary>
        object IListDataGridView.SelectedItem { get { return this.SelectedItem; } }
        #endregion
    }
}
