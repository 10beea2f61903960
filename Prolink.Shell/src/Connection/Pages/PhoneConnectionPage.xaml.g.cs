using System;
using ProLink.Controls;
using Prolink.Shell.Connection.Converter;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Prolink.Shell.Connection.Pages {


    public partial class PhoneConnectionPage : ConnectionPageBase {

        private void InitializeComponent() {
            var imageConverter = new ProLink.Controls.Converter.ImageConverter();
            Resources = new ResourceDictionary();
            Resources.Add("imgConv", imageConverter);
            Resources.Add("progressValueConverter", new ProgressValueConverter());

            Title = "Connection";
            BackgroundColor = Color.White;
            NavigationPage.SetHasNavigationBar(this, false);

            // Page frame
            mainGridPhone = new Grid();
            mainGridPhone.Margin = new OnPlatform<Thickness> {
                Android = new Thickness(0d),
                WinPhone = new Thickness(0d),
                iOS = new OnIdiom<Thickness> {
                    Phone = new Thickness(0d, 35d, 0d, 0d),
                    Tablet = new Thickness(0d, 20d, 0d, 0d)
                }
            };

            mainStackPhone = new StackLayout {
                BackgroundColor = Color.Transparent,
                Spacing = 0d
            };

            // Title images
            TitleImgeProtriat = new Image {
                Aspect = Aspect.Fill,
                AutomationId = "Auto_TitlePhoneImgPhone",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            TitleImgeProtriat.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPortrait"));
            TitleImgeProtriat.SetBinding(Image.SourceProperty, new Binding("ImagePaths.TitleImage", converter: imageConverter));
            mainStackPhone.Children.Add(TitleImgeProtriat);

            TitleImgLand = new Image {
                Aspect = Aspect.AspectFit,
                AutomationId = "Auto_TitleImg",
                HeightRequest = 90d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false
            };
            TitleImgLand.SetBinding(Image.SourceProperty, new Binding("ImagePaths.TitleImage", converter: imageConverter));
            var landscapeTrigger = new DataTrigger(typeof(Image)) {
                Binding = new Binding("IsPortrait"),
                Value = "false"
            };
            landscapeTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            TitleImgLand.Triggers.Add(landscapeTrigger);
            mainStackPhone.Children.Add(TitleImgLand);

            // Content grid
            var contentGrid = new Grid {
                Margin = new Thickness(0d),
                ColumnSpacing = 0d,
                RowSpacing = 0d,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Connection type tabs
            var tabStack = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0d,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(tabStack, 0);
            tabStack.SetDynamicResource(VisualElement.BackgroundColorProperty, "WhiteColor");

            ConnectionTypePhone = new TabbView();
            ConnectionTypePhone.SetBinding(TabbView.ItemsSourceProperty, new Binding("ConnectionTypeTabItems"));
            ConnectionTypePhone.SetValue(TabbView.SelectLastAddedItemProperty, false);
            ConnectionTypePhone.SetBinding(TabbView.SelectedItemProperty, new Binding("SelectedTabItem"));
            ConnectionTypePhone.TabBackgroundColor = (Color)Application.Current.Resources["LabelColor"];
            ConnectionTypePhone.SetValue(TabbView.TabHeightRequestProperty, 60d);
            ConnectionTypePhone.TextColor = (Color)Application.Current.Resources["WhiteColor"];
            ConnectionTypePhone.TintColor = (Color)Application.Current.Resources["WhiteColor"];
            ConnectionTypePhone.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
            ConnectionTypePhone.SetValue(TabbView.VisibleHeaderCountProperty, 2);

            var headerTemplate = new DataTemplate();
            var headerTemplateLoader = new am {
                parentValues = new object[] {
                    headerTemplate,
                    ConnectionTypePhone,
                    tabStack,
                    contentGrid,
                    mainStackPhone,
                    mainGridPhone,
                    this
                },
                root = this
            };
            ((IDataTemplate)headerTemplate).LoadTemplate = new Func<object>(headerTemplateLoader.LoadDataTemplate);
            ConnectionTypePhone.SetValue(TabbView.HeaderTemplateProperty, headerTemplate);

            tabStack.Children.Add(ConnectionTypePhone);
            contentGrid.Children.Add(tabStack);

            // Status area
            var statusArea = new StackLayout();
            Grid.SetRow(statusArea, 1);

            var statusStack = new StackLayout {
                Margin = new Thickness(10d, 0d, 0d, 0d),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            statusStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsConnecting"));

            StatusLblPhone = new Label {
                AutomationId = "Auto_StatusLblPhone",
                FontAttributes = FontAttributes.None
            };
            StatusLblPhone.SetDynamicResource(Label.FontSizeProperty, "LabelFontSize");
            StatusLblPhone.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsConnecting"));
            StatusLblPhone.SetBinding(Label.TextProperty, new Binding("Status"));
            StatusLblPhone.SetDynamicResource(Label.TextColorProperty, "BlackColor");
            statusStack.Children.Add(StatusLblPhone);
            statusArea.Children.Add(statusStack);

            var wifiStatusStack = new StackLayout {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            var wifiStatusStyle = new Style(typeof(StackLayout));
            wifiStatusStyle.Triggers.Add(CreateMultiTrigger(typeof(StackLayout), VisualElement.IsVisibleProperty, true,
                CreateBindingCondition("DeviceConnectionVM.IsWifiConnecting", "true")));
            wifiStatusStyle.Triggers.Add(CreateMultiTrigger(typeof(StackLayout), VisualElement.IsVisibleProperty, false,
                CreateBindingCondition("DeviceConnectionVM.IsWifiConnecting", "false")));
            wifiStatusStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            wifiStatusStack.Style = wifiStatusStyle;

            PgsBarWifiSatusUpdateLblPhone = new Label {
                Margin = new Thickness(10d, 0d, 10d, 0d),
                AutomationId = "Auto_PgsBarWifiSatusUpdateLblPhone",
                FontAttributes = FontAttributes.None
            };
            PgsBarWifiSatusUpdateLblPhone.SetDynamicResource(Label.FontSizeProperty, "LabelFontSize");
            PgsBarWifiSatusUpdateLblPhone.Text = "Pairing to the device...";
            PgsBarWifiSatusUpdateLblPhone.SetDynamicResource(Label.TextColorProperty, "BlackColor");
            wifiStatusStack.Children.Add(PgsBarWifiSatusUpdateLblPhone);
            statusArea.Children.Add(wifiStatusStack);

            // Settings button
            SettingImgbtn = new ImageButton {
                Margin = new Thickness(10d, 0d, 10d, 5d),
                Aspect = Aspect.Fill,
                AutomationId = "Auto_SettingImgbtn",
                BackgroundColor = Color.Transparent,
                HeightRequest = 30d,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Source = ImageSource.FromFile("Settings2.png"),
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 60d
            };
            Grid.SetColumnSpan(SettingImgbtn, 2);
            SettingImgbtn.SetBinding(ImageButton.CommandProperty, new Binding("SettingCommand"));
            SettingImgbtn.SetBinding(VisualElement.IsEnabledProperty, new Binding("AllowSettingBtnClick"));
            var settingStyle = new Style(typeof(ImageButton));
            settingStyle.Triggers.Add(CreateMultiTrigger(typeof(ImageButton), VisualElement.IsVisibleProperty, false,
                CreateBindingCondition("SelectedVM.IsConnectionInProgress", "true")));
            settingStyle.Triggers.Add(CreateMultiTrigger(typeof(ImageButton), VisualElement.IsVisibleProperty, false,
                CreateBindingCondition("DeviceConnectionVM.IsWifiConnecting", "true")));
            settingStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            SettingImgbtn.Style = settingStyle;
            statusArea.Children.Add(SettingImgbtn);

            // Progress bar
            MyProgressBarPhone = new CustomProgressBar {
                Margin = new Thickness(-1d, 0d, -1d, -10d),
                AutomationId = "Auto_MyProgressPBarPhone",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            MyProgressBarPhone.SetDynamicResource(CustomProgressBar.FontSizeProperty, "LabelFontSize");
            MyProgressBarPhone.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsConnecting"));
            MyProgressBarPhone.SetBinding(CustomProgressBar.ProgressProperty, new Binding("Progress"));
            MyProgressBarPhone.SetValue(CustomProgressBar.ProgressColorProperty, Color.Green);
            statusArea.Children.Add(MyProgressBarPhone);
            contentGrid.Children.Add(statusArea);

            // Buttons
            var buttonStack = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(buttonStack, 2);

            connectbtnPhone = new ProLinkButton {
                Margin = new Thickness(0d),
                AutomationId = "Auto_connectbtnPhone",
                CornerRadius = 0,
                HeightRequest = 50d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Visual = VisualMarker.Material
            };
            connectbtnPhone.SetBinding(Button.CommandProperty, new Binding("ConnectClickedCommand"));
            connectbtnPhone.SetDynamicResource(Button.FontSizeProperty, "LabelFontSize");
            connectbtnPhone.SetBinding(Button.TextProperty, new Binding("SelectedVM.ConnectButtonText"));
            connectbtnPhone.SetDynamicResource(Button.TextColorProperty, "DisableButtonTextColor");

            var connectStyle = new Style(typeof(ProLinkButton)) {
                BasedOn = (Style)Application.Current.Resources["BaseButtonStyle"]
            };
            connectStyle.Triggers.Add(CreateMultiTrigger(typeof(ProLinkButton), VisualElement.IsEnabledProperty, false,
                CreateBindingCondition("SelectedVM.IsConnectButtonEnable", "false")));
            connectStyle.Triggers.Add(CreateMultiTrigger(typeof(ProLinkButton), VisualElement.IsVisibleProperty, false,
                CreateBindingCondition("SelectedVM.IsConnectionInProgress", "true"),
                CreateBindingCondition("DeviceConnectionVM.IsWifiConnecting", "true")));
            connectStyle.Triggers.Add(CreateMultiTrigger(typeof(ProLinkButton), VisualElement.IsVisibleProperty, true,
                CreateBindingCondition("SelectedVM.IsConnectionInProgress", "false"),
                CreateBindingCondition("DeviceConnectionVM.IsWifiConnecting", "false")));
            connectStyle.Triggers.Add(CreateMultiTrigger(typeof(ProLinkButton), VisualElement.IsVisibleProperty, false,
                CreateBindingCondition("DeviceConnectionVM.IsWifiConnecting", "true")));
            connectStyle.Triggers.Add(CreateMultiTrigger(typeof(ProLinkButton), VisualElement.IsVisibleProperty, true,
                CreateBindingCondition("DeviceConnectionVM.IsWifiConnecting", "false")));
            connectStyle.Triggers.Add(CreateMultiTrigger(typeof(ProLinkButton), VisualElement.IsVisibleProperty, false,
                CreateBindingCondition("SelectedVM.IsConnectionInProgress", "true")));
            connectStyle.Triggers.Add(CreateMultiTrigger(typeof(ProLinkButton), VisualElement.IsVisibleProperty, true,
                CreateBindingCondition("SelectedVM.IsConnectionInProgress", "false")));
            var enabledTrigger = new Trigger(typeof(ProLinkButton)) {
                Property = VisualElement.IsEnabledProperty,
                Value = "true"
            };
            enabledTrigger.Setters.Add(new Setter {
                Property = Button.TextColorProperty,
                Value = new DynamicResource("EnabledButtonTextColor")
            });
            connectStyle.Triggers.Add(enabledTrigger);
            connectbtnPhone.Style = connectStyle;
            buttonStack.Children.Add(connectbtnPhone);

            canelbtnPhone = new ProLinkButton {
                Margin = new Thickness(0d, 5d, 0d, 0d),
                AutomationId = "Auto_canelbtnPhone",
                CornerRadius = 0,
                HeightRequest = 50d,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            canelbtnPhone.SetBinding(Button.CommandProperty, new Binding("CancelCommand"));
            canelbtnPhone.SetDynamicResource(Button.FontSizeProperty, "ButtonFontSize");
            canelbtnPhone.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedVM.IsConnectionInProgress"));
            canelbtnPhone.Style = (Style)Application.Current.Resources["BaseButtonStyle"];
            canelbtnPhone.SetBinding(Button.TextProperty, new Binding("SelectedVM.CancelButtonText"));
            canelbtnPhone.VerticalOptions = LayoutOptions.CenterAndExpand;
            buttonStack.Children.Add(canelbtnPhone);
            contentGrid.Children.Add(buttonStack);

            // Overlay shown while connecting
            var busyOverlay = new StackLayout {
                BackgroundColor = Color.Transparent
            };
            Grid.SetRow(busyOverlay, 0);
            Grid.SetRowSpan(busyOverlay, 2);
            var busyOverlayStyle = new Style(typeof(StackLayout));
            busyOverlayStyle.Triggers.Add(CreateMultiTrigger(typeof(StackLayout), VisualElement.IsVisibleProperty, true,
                CreateBindingCondition("SelectedVM.IsConnectionInProgress", "true")));
            busyOverlayStyle.Triggers.Add(CreateMultiTrigger(typeof(StackLayout), VisualElement.IsVisibleProperty, true,
                CreateBindingCondition("DeviceConnectionVM.IsWifiConnecting", "true")));
            busyOverlayStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            busyOverlay.Style = busyOverlayStyle;
            contentGrid.Children.Add(busyOverlay);

            mainStackPhone.Children.Add(contentGrid);
            mainGridPhone.Children.Add(mainStackPhone);
            SetValue(ContentPage.ContentProperty, mainGridPhone);
        }

        private static BindingCondition CreateBindingCondition(string path, string value) {
            return new BindingCondition {
                Binding = new Binding(path),
                Value = value
            };
        }

        private static MultiTrigger CreateMultiTrigger(Type targetType, BindableProperty property, object value, params BindingCondition[] conditions) {
            var trigger = new MultiTrigger(targetType);
            foreach (var condition in conditions) {
                trigger.Conditions.Add(condition);
            }
            trigger.Setters.Add(new Setter { Property = property, Value = value });
            return trigger;
        }
    }
}
