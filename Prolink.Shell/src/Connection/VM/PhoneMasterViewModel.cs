/*
 * Phone master view model. Each time NavigateToConnectionPage is raised as true, it rebuilds a
 * single "Physical device" tab and selects it. The selected tab's BindingContext is mapped to
 * SelectedVM and ConnectionType. When the language changes while a device is connected, the
 * selected menu item's tree is rebuilt.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using ProLink;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Logging;
using Prolink.Shell.Connection.Service;
using Prolink.Shell.Connection.Views;
using Prism.Commands;
using Prism.Navigation;
using Unity;
using Xamarin.Forms;

namespace Prolink.Shell.Connection.VM
{
    public class PhoneMasterViewModel : MasterViewModels
    {
        private ObservableCollection<TabItem> _ConnectionTypeTabItems;
        /// <summary>
        /// Created lazily, so a binding never reads null. The setter replaces the whole collection
        /// and notifies.
        /// </summary>
        public ObservableCollection<TabItem> ConnectionTypeTabItems
        {
            get
            {
                if (_ConnectionTypeTabItems == null)
                {
                    _ConnectionTypeTabItems = new ObservableCollection<TabItem>();
                }

                return _ConnectionTypeTabItems;
            }
            set
            {
                _ConnectionTypeTabItems = value;
                RaisePropertyChanged("ConnectionTypeTabItems");
            }
        }

        /// <summary>
        /// Gets or sets the selected tab item.
        /// </summary>
        /// <value>The selected tab item.</value>
        private TabItem _SelectedTabItem;
        public TabItem SelectedTabItem
        {
            get
            {
                return _SelectedTabItem;
            }
            set
            {
                _SelectedTabItem = value;
                RaisePropertyChanged("SelectedTabItem");

                // Setting null only clears the field; SelectedVM and ConnectionType keep their
                // earlier values. A SimulationViewModel is checked first. Any other BindingContext
                // type also leaves both unchanged.
                if (value != null)
                {
                    if ((value.Content.BindingContext as SimulationViewModel) != null)
                    {
                        SelectedVM = value.Content.BindingContext as SimulationViewModel;                       
                        ConnectionType = Prolink.Shell.Connection.Enumerations.ConnectionType.Simulation;
                    }
                    else if ((value.Content.BindingContext as DeviceConnectionViewModel) != null)
                    {
                        SelectedVM = value.Content.BindingContext as DeviceConnectionViewModel;
                        ConnectionType = Prolink.Shell.Connection.Enumerations.ConnectionType.Physical;
                    }                   
                }
            }
        }

        public PhoneMasterViewModel(IUnityContainer unityContainer, INavigationService navigationService) : base(unityContainer, navigationService)
        {
            
            // Removing the handler before adding it keeps this handler subscribed only once.
            ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
            ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;

        }

        /// <summary>
        /// Replaces the tab collection with one physical-device tab bound to DeviceConnectionVM and
        /// selects it. If that view model is a DeviceConnectionViewModel, the selection sets
        /// ConnectionType to Physical. The selection is cleared before the old tabs are dropped.
        /// </summary>
        void AddTabItems()
        {
            ConnectionTypeTabItems = new ObservableCollection<TabItem>();
            SelectedTabItem = null;

            ConnectionTypeTabItems.Add(new TabItem
            {
                HeaderText = "Physical device",
                Content = new ModbusConnectionPhoneView
                {
                    BindingContext = DeviceConnectionVM,
                }
            });
            SelectedTabItem = ConnectionTypeTabItems[0];
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            // Reacts only when this property is notified and is true. Each such notification
            // rebuilds the tabs from scratch.
            if (args.PropertyName == "NavigateToConnectionPage")
            {
                if (NavigateToConnectionPage)
                {
                    AddTabItems();
                }
            }
        }

        /// <summary>
        /// Runs the base language handling first. The tree is rebuilt only while connected, and the
        /// null-conditional skips it when no menu item is selected.
        /// </summary>
        public override void ResourceProvider_LanguageChanged(string culture)
        {
            base.ResourceProvider_LanguageChanged(culture);
            if (IsDeviceConnected)
            {

                SelectedMenuItem?.InitializeTree();
            }
        }

    }
}
