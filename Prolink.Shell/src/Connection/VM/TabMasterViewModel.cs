/*
 * Master view model with no members of its own. Its constructor only passes the Unity container
 * and navigation service to MasterViewModels.
 */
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
    public class TabMasterViewModel : MasterViewModels
    {
        public TabMasterViewModel(IUnityContainer unityContainer, INavigationService navigationService)
            : base(unityContainer, navigationService)
        { }
    }
}
