/*
 * Sizes the feature/channel tab control to fit its active list: the binding context is kept when
 * it is a SimulationViewModel, and each tab selection change resets the tab height from that
 * model's list counts.
 */
using Prolink.Shell.Connection.VM;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Prolink.Shell.Connection.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SimulationConnectionPhoneView : ContentView
    {
        public SimulationViewModel SimulationViewModel { get; set; }
        public SimulationConnectionPhoneView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A context of another type leaves the earlier model in place.
            if (this.BindingContext is SimulationViewModel)
            {
                SimulationViewModel = (this.BindingContext as SimulationViewModel);
            }
        }

        private void OnSelectionChanged(object sender, SelectedItemChangedEventArgs e)
        {
            SetHeightRequest(featureChannelTab.SelectedIndex);
        }

        private void SetHeightRequest(int selectedTabView)
        {
            if (SimulationViewModel != null)
            {
                // Index 0 uses feature keys at 49 per row; any other index uses channels at 54, so
                // 3 channels give 162.
                featureChannelTab.HeightRequest = (selectedTabView == 0 ? SimulationViewModel.FeatureKeyItemList.Count * 49 : SimulationViewModel.ChannelsList.Count * 54);
            }
        }
    }
}
