using ProLink.Core;
using ProLink.Core.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ProLink.DeviceUI
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class ListHistoryMeterStatusView : ListView, IListDataGridView
    {
        /// <summary>
        /// Unlike the grid views, this list sets no titles. ApplyLabels and Initialize do nothing
        /// here.
        /// </summary>
        public ListHistoryMeterStatusView()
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
            // Replaces the whole source. A null source leaves the list empty.
            this.ItemsSource = itemSource;
        }

        /// <summary>
        /// Apply Labels
        /// </summary>
        /// <param name="context">context</param>
        public void ApplyLabels(IDeviceContext context)
        {
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Forwards the original sender so subscribers see the selecting control rather than
            // this view.
            SelectedItemChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Label clicked handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLabelClicked(System.Object sender, System.EventArgs e)
        {
            // Raises LabelClicked with the tapped control as sender. This view shows no popup
            // itself.
            LabelClicked?.Invoke(sender, e);
        }

        /// <summary>
        /// IListDataGridView Interface selected item
        /// </summary>
        object IListDataGridView.SelectedItem { get { return this.SelectedItem; } }

        public void Initialize(HistoryMeterStatusViewModel historyMeterStatusViewModel, IResourceProvider resourceProvider)
        {

        }
        #endregion

    }
}
