/*
 * Builds list rows for an options page, and a root drawer page that shows or hides a modal
 * connection screen as the master view model's NavigateToConnectionPage flag changes. RootPage
 * sizes its drawer by platform and screen width, then acts on property-change notifications in an
 * override of its base class's handler.
 */
using System;
using Xamarin.Forms;
using System.ComponentModel;
using Plugin.CurrentActivity;
using Prolink.Shell.Connection.ViewModels;
using ProLink.Controls;
using Prolink.Shell;
using Xamarin.Forms.Xaml;
using Prolink.Shell.Connection.Commands;
using Prolink.Shell.Connection.Interfaces;
using Prolink.Shell.Connection.Resources;
using Prolink.Shell.Connection.Services;
using Prolink.Shell.Connection;
using Prolink.Shell.Connection.Pages;

namespace Prolink.Shell.Connection.Pages
{
    public partial class ProLinkOptions : global::Xamarin.Forms.ContentPage
	{
		private ViewCell CreateItemCell()
		{
			var itemLabel = new Xamarin.Forms.Label
			{
				HeightRequest = 40,
				HorizontalTextAlignment = TextAlignment.Start,
				TranslationX = 10,
				VerticalOptions = LayoutOptions.FillAndExpand,
				VerticalTextAlignment = TextAlignment.Center
			};
			// A dynamic resource means the font size follows later changes to LabelFontSize.
			itemLabel.SetDynamicResource(Xamarin.Forms.Label.FontSizeProperty, "LabelFontSize");
			// The path is resolved against each row's BindingContext, so each item needs a Label
			// property.
			itemLabel.SetBinding(Xamarin.Forms.Label.TextProperty, "Label");

			var itemLayout = new Xamarin.Forms.StackLayout
			{
				Padding = new Thickness(15, 0, 0, 0)
			};
			itemLayout.Children.Add(itemLabel);

			return new ViewCell { View = itemLayout };
		}
	}
}
namespace Prolink.Shell.Connection.Pages
{
	public class RootPage : RootPageBase
	{
		public RootPage()
		{
			// For example, Android at width 900 gets 160, at 1200 gets 240, and other platforms
			// get 140.
			this.DrawerWidth = Device.RuntimePlatform == Device.Android ?
								   (ProLink.Controls.InitializeControls.ControlsScreenWidth < 1000 ? 160 : 240) : 140;
		}

		protected async override void OnMasterViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnMasterViewModelPropertyChanged(sender, e);

			// Other property changes fall through, so only this flag triggers navigation.
			if (e.PropertyName == "NavigateToConnectionPage")
			{
				if (MasterViewModel.NavigateToConnectionPage)
				{
					var connectionPage = new ConnectionPage(this.MasterViewModel);
					// Wrapping the page in a NavigationPage gives the modal its own navigation
					// stack.
					await Navigation.PushModalAsync(new NavigationPage(connectionPage));
				}
				else
				{
					// Clearing the flag pops whatever modal is on top, which is expected to be the
					// connection page pushed above.
					await Navigation.PopModalAsync();
				}
			}
		}
	}
}
