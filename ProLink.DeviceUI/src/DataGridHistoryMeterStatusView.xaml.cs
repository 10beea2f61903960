/*
 * Grid view of history meter status rows that fits the IListDataGridView contract. It sets its
 * rows from any enumerable, names its four columns from the device context's resource strings, and
 * re-raises selection changes and label clicks as its own events. Its XAML is loaded at run time,
 * not compiled ahead.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProLink.DeviceUI
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class DataGridHistoryMeterStatusView : DataGrid, IListDataGridView
    {
        public DataGridHistoryMeterStatusView()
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
            // Each title is looked up by key through the context's resource provider. A null
            // provider gives a null title, and context itself must not be null.
            RunNumber.Title = context.ResourceProvider?.GetString("RunNumber");
            DateTime.Title = context.ResourceProvider?.GetString("AlertDateTime");
            Result.Title = context.ResourceProvider?.GetString("Result");
            Reason.Title = context.ResourceProvider?.GetString("Reason");
        }

        /// <summary>
        /// Passes the grid's own sender and event args on to SelectedItemChanged subscribers.
        /// Nothing happens when there are none.
        /// </summary>
        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            SelectedItemChanged?.Invoke(sender, e);
        }
        private void OnLabelClicked(object sender, System.EventArgs e)
        {
            LabelClicked?.Invoke(sender, e);
        }
        /// <summary>
        /// IListDataGridView Interface selected item
        /// </summary>
        object IListDataGridView.SelectedItem { get { return this.SelectedItem; } }
        /// <summary>
        /// Empty here. This view takes its column titles from ApplyLabels and keeps no view model
        /// or provider.
        /// </summary>
        public void Initialize(HistoryMeterStatusViewModel historyMeterStatusViewModel, IResourceProvider resourceProvider)
        {

        }
        #endregion

    }
}
