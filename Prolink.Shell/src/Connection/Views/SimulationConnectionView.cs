/*
 * Builds the simulation connection form in code, binding each control to the BindingContext by
 * property name; an expander holds the advanced settings, and the tab border hides while the
 * license switch is off.
 */
using System.Collections.Generic;
using ProLink.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Prolink.Shell.Connection.Views
{
    public partial class SimulationConnectionView : ContentView
    {
        private void InitializeComponent()
        {
            txtblkDeviceType = new Label();
            cmbdevicetype = new ProLink.Controls.ComboBox();
            advancedsetting = new ProLink.Controls.Expander();
            ExpBlkAdvancedSetting = new Label();
            txtblkFirmware = new Label();
            cmbFirmwareRev = new ProLink.Controls.ComboBox();
            txtblkDeviceTag = new Label();
            txtDeviceTag = new EntryBox();
            txtblkFlowType = new Label();
            cmbFlowType = new ProLink.Controls.ComboBox();
            txtblkLicenseOption = new Label();
            switchcontrol = new SwitchControl();
            borderview = new BorderView();
            featureChannelTab = new TabbView();

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            RegisterElementName(nameScope, "txtblkDeviceType", txtblkDeviceType);
            RegisterElementName(nameScope, "cmbdevicetype", cmbdevicetype);
            RegisterElementName(nameScope, "advancedsetting", advancedsetting);
            RegisterElementName(nameScope, "ExpBlkAdvancedSetting", ExpBlkAdvancedSetting);
            RegisterElementName(nameScope, "txtblkFirmware", txtblkFirmware);
            RegisterElementName(nameScope, "cmbFirmwareRev", cmbFirmwareRev);
            RegisterElementName(nameScope, "txtblkDeviceTag", txtblkDeviceTag);
            RegisterElementName(nameScope, "txtDeviceTag", txtDeviceTag);
            RegisterElementName(nameScope, "txtblkFlowType", txtblkFlowType);
            RegisterElementName(nameScope, "cmbFlowType", cmbFlowType);
            RegisterElementName(nameScope, "txtblkLicenseOption", txtblkLicenseOption);
            RegisterElementName(nameScope, "switchcontrol", switchcontrol);
            RegisterElementName(nameScope, "borderview", borderview);
            RegisterElementName(nameScope, "featureChannelTab", featureChannelTab);

            var resources = new ResourceDictionary();
            Resources = resources;
            var gen5Style = new Style(typeof(View));
            var gen5Trigger = new MultiTrigger(typeof(View));
            gen5Trigger.Conditions.Add(new BindingCondition { Binding = new Binding("IsGen5Device"), Value = "true" });
            gen5Trigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            gen5Style.Triggers.Add(gen5Trigger);
            gen5Style.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            resources.Add("isGen5", gen5Style);
            Resources = resources;

            var scrollView = new ScrollView();
            scrollView.SetDynamicResource(VisualElement.BackgroundColorProperty, "WhiteColor");
            var contentStack = new StackLayout();

            var mainGrid = new Grid();
            mainGrid.Margin = new Thickness(25);
            mainGrid.RowSpacing = 10;
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            txtblkDeviceType.AutomationId = "Auto_txtblkDeviceType";
            txtblkDeviceType.SetDynamicResource(Label.FontSizeProperty, "LabelFontSize");
            txtblkDeviceType.Style = (Style)FindStaticResource("ConnectionLabelStyle");
            txtblkDeviceType.SetBinding(Label.TextProperty, new Binding("DeviceTypeText"));
            mainGrid.Children.Add(txtblkDeviceType);

            Grid.SetColumn(cmbdevicetype, 1);
            cmbdevicetype.AutomationId = "Auto_cmbdevicetype";
            ((ComboBoxView)cmbdevicetype).BorderWidth = (Thickness)FindStaticResource("CombBxFullBorder");
            cmbdevicetype.SetBinding(ProLink.Controls.ComboBox.DisplayNameProperty, new Binding("Device.DisplayName"));
            cmbdevicetype.SetDynamicResource(ProLink.Controls.ComboBox.FontSizeProperty, "LabelFontSize");
            cmbdevicetype.SetBinding(ProLink.Controls.ComboBox.ItemSourceProperty, new Binding("DeviceNameList"));
            cmbdevicetype.SetBinding(ProLink.Controls.ComboBox.SelectedItemProperty, new Binding("Device"));
            cmbdevicetype.Style = (Style)FindStaticResource("BaseCmbBoxStyle");
            var deviceItemTemplate = new DataTemplate();
            var deviceItemTemplateLoader = new DeviceItemTemplateLoader();
            deviceItemTemplateLoader.parentValues = new object[] { deviceItemTemplate, cmbdevicetype, mainGrid, contentStack, scrollView, this };
            deviceItemTemplateLoader.root = this;
            ((IDataTemplate)deviceItemTemplate).LoadTemplate = deviceItemTemplateLoader.LoadDataTemplate;
            cmbdevicetype.SetValue(ProLink.Controls.ComboBox.ItemTemplateProperty, deviceItemTemplate);
            mainGrid.Children.Add(cmbdevicetype);

            Grid.SetRow(advancedsetting, 1);
            Grid.SetColumn(advancedsetting, 0);
            Grid.SetColumnSpan(advancedsetting, 2);
            advancedsetting.AutomationId = "Auto_advancedsetting";
            advancedsetting.SetBinding(BindableObject.BindingContextProperty, new Binding("."));
            advancedsetting.SetValue(ProLink.Controls.Expander.HeaderBackgroundColorProperty, Color.White);

            var headerStack = new StackLayout();
            headerStack.BackgroundColor = Color.White;
            headerStack.VerticalOptions = LayoutOptions.CenterAndExpand;
            ExpBlkAdvancedSetting.AutomationId = "Auto_ExpBlkAdvancedSetting";
            ExpBlkAdvancedSetting.BackgroundColor = Color.White;
            ExpBlkAdvancedSetting.SetDynamicResource(Label.FontSizeProperty, "LabelFontSize");
            ExpBlkAdvancedSetting.HeightRequest = 40;
            ExpBlkAdvancedSetting.SetBinding(Label.TextProperty, new Binding("AdanceSettingsText"));
            ExpBlkAdvancedSetting.VerticalOptions = LayoutOptions.Center;
            ExpBlkAdvancedSetting.VerticalTextAlignment = TextAlignment.Center;
            headerStack.Children.Add(ExpBlkAdvancedSetting);
            advancedsetting.SetValue(ProLink.Controls.Expander.HeaderProperty, headerStack);

            var advancedGrid = new Grid();
            advancedGrid.Margin = new Thickness(10);
            advancedGrid.ColumnSpacing = 20;
            advancedGrid.RowSpacing = 15;
            advancedGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            advancedGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            advancedGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            advancedGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            advancedGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            advancedGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.45, GridUnitType.Star) });
            advancedGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            Grid.SetRow(txtblkFirmware, 0);
            Grid.SetColumn(txtblkFirmware, 0);
            txtblkFirmware.AutomationId = "Auto_txtblkFirmware";
            txtblkFirmware.SetDynamicResource(Label.FontSizeProperty, "LabelFontSize");
            txtblkFirmware.Style = (Style)FindStaticResource("ConnectionLabelStyle");
            txtblkFirmware.SetBinding(Label.TextProperty, new Binding("FirmwareRevisionText"));
            advancedGrid.Children.Add(txtblkFirmware);

            var firmwareStack = new StackLayout();
            Grid.SetRow(firmwareStack, 0);
            Grid.SetColumn(firmwareStack, 1);
            firmwareStack.BackgroundColor = Color.Transparent;
            cmbFirmwareRev.AutomationId = "Auto_cmbFirmwareRev";
            ((ComboBoxView)cmbFirmwareRev).BorderWidth = (Thickness)FindStaticResource("CombBxFullBorder");
            cmbFirmwareRev.SetDynamicResource(ProLink.Controls.ComboBox.FontSizeProperty, "LabelFontSize");
            cmbFirmwareRev.SetBinding(ProLink.Controls.ComboBox.ItemSourceProperty, new Binding("Device.Versions"));
            cmbFirmwareRev.SetBinding(ProLink.Controls.ComboBox.SelectedItemProperty, new Binding("Version"));
            cmbFirmwareRev.Style = (Style)FindStaticResource("BaseCmbBoxStyle");
            firmwareStack.Children.Add(cmbFirmwareRev);
            advancedGrid.Children.Add(firmwareStack);

            Grid.SetRow(txtblkDeviceTag, 1);
            Grid.SetColumn(txtblkDeviceTag, 0);
            txtblkDeviceTag.AutomationId = "Auto_txtblkDeviceTag";
            txtblkDeviceTag.SetDynamicResource(Label.FontSizeProperty, "LabelFontSize");
            txtblkDeviceTag.Style = (Style)FindStaticResource("ConnectionLabelStyle");
            txtblkDeviceTag.SetBinding(Label.TextProperty, new Binding("DeviceTagText"));
            advancedGrid.Children.Add(txtblkDeviceTag);

            Grid.SetRow(txtDeviceTag, 1);
            Grid.SetColumn(txtDeviceTag, 1);
            txtDeviceTag.AutomationId = "Auto_txtDeviceTag";
            txtDeviceTag.SetValue(EntryBox.BorderProperty, new Thickness(1));
            ((Entry)txtDeviceTag).FontSize = (double)FindStaticResource("LabelFontSize");
            txtDeviceTag.Style = (Style)FindStaticResource("BaseEntryBoxStyle");
            txtDeviceTag.SetBinding(Entry.TextProperty, new Binding("DeviceTag"));
            advancedGrid.Children.Add(txtDeviceTag);

            Grid.SetRow(txtblkFlowType, 2);
            Grid.SetColumn(txtblkFlowType, 0);
            txtblkFlowType.AutomationId = "Auto_txtblkFlowType";
            txtblkFlowType.SetDynamicResource(Label.FontSizeProperty, "LabelFontSize");
            txtblkFlowType.Style = (Style)FindStaticResource("ConnectionLabelStyle");
            txtblkFlowType.SetBinding(Label.TextProperty, new Binding("FlowTypeText"));
            advancedGrid.Children.Add(txtblkFlowType);

            var flowTypeStack = new StackLayout();
            Grid.SetRow(flowTypeStack, 2);
            Grid.SetColumn(flowTypeStack, 1);
            flowTypeStack.BackgroundColor = Color.Transparent;
            cmbFlowType.AutomationId = "Auto_cmbFlowType";
            ((ComboBoxView)cmbFlowType).BorderWidth = (Thickness)FindStaticResource("CombBxFullBorder");
            cmbFlowType.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsFlowTypeEnable"));
            cmbFlowType.SetBinding(ProLink.Controls.ComboBox.ItemSourceProperty, new Binding("FlowType"));
            cmbFlowType.SetBinding(ProLink.Controls.ComboBox.SelectedItemProperty, new Binding("SelectedFlowType"));
            cmbFlowType.Style = (Style)FindStaticResource("BaseCmbBoxStyle");
            flowTypeStack.Children.Add(cmbFlowType);
            advancedGrid.Children.Add(flowTypeStack);

            Grid.SetRow(txtblkLicenseOption, 3);
            Grid.SetColumn(txtblkLicenseOption, 0);
            txtblkLicenseOption.AutomationId = "Auto_txtblkLicenseOption";
            txtblkLicenseOption.SetDynamicResource(Label.FontSizeProperty, "LabelFontSize");
            txtblkLicenseOption.Style = (Style)FindStaticResource("ConnectionLabelStyle");
            txtblkLicenseOption.SetBinding(Label.TextProperty, new Binding("LicenseOptionText"));
            advancedGrid.Children.Add(txtblkLicenseOption);

            Grid.SetRow(switchcontrol, 3);
            Grid.SetColumn(switchcontrol, 1);
            switchcontrol.AutomationId = "Auto_switchcontrol";
            switchcontrol.HorizontalOptions = LayoutOptions.EndAndExpand;
            switchcontrol.SetBinding(Switch.IsToggledProperty, new Binding("IsLicenseEnabled"));
            advancedGrid.Children.Add(switchcontrol);

            Grid.SetRow(borderview, 4);
            Grid.SetColumnSpan(borderview, 2);
            borderview.SetDynamicResource(BorderView.BorderColorProperty, "BorderColor");
            borderview.HorizontalOptions = LayoutOptions.FillAndExpand;
            var borderWidth = new OnPlatform<Thickness>();
            borderWidth.Android = new Thickness(0.5, 0.5, 1, 1);
            borderWidth.iOS = new Thickness(1);
            borderview.SetValue(BorderView.BorderWidthProperty, (Thickness)borderWidth);
            var borderStyle = new Style(typeof(BorderView));
            var licenseOffTrigger = new DataTrigger(typeof(BorderView));
            licenseOffTrigger.Binding = new Binding("IsToggled", source: switchcontrol);
            licenseOffTrigger.Value = "false";
            licenseOffTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            borderStyle.Triggers.Add(licenseOffTrigger);
            borderview.SetValue(VisualElement.StyleProperty, borderStyle);

            var tabStack = new StackLayout();
            tabStack.SetDynamicResource(VisualElement.BackgroundColorProperty, "WhiteColor");
            tabStack.Spacing = 0;
            featureChannelTab.AutomationId = "Auto_featureChannelTab";
            featureChannelTab.SetBinding(TabbView.ItemsSourceProperty, new Binding("FeatureChannelTabItems"));
            featureChannelTab.SetValue(TabbView.SelectLastAddedItemProperty, false);
            featureChannelTab.SetBinding(TabbView.SelectedItemProperty, new Binding("SelectedTabItem"));
            featureChannelTab.SelectionChanged += OnSelectionChanged;
            featureChannelTab.SetValue(TabbView.TabBackgroundColorProperty, Color.White);
            featureChannelTab.SetValue(TabbView.TabHeightRequestProperty, 50d);
            featureChannelTab.TintColor = (Color)FindStaticResource("LabelColor");
            featureChannelTab.SetValue(TabbView.VisibleHeaderCountProperty, 2);
            var tabHeaderTemplate = new DataTemplate();
            var tabHeaderTemplateLoader = new TabHeaderTemplateLoader();
            tabHeaderTemplateLoader.parentValues = new object[] { tabHeaderTemplate, featureChannelTab, tabStack, borderview, advancedGrid, advancedsetting, mainGrid, contentStack, scrollView, this };
            tabHeaderTemplateLoader.root = this;
            ((IDataTemplate)tabHeaderTemplate).LoadTemplate = tabHeaderTemplateLoader.LoadDataTemplate;
            featureChannelTab.SetValue(TabbView.HeaderTemplateProperty, tabHeaderTemplate);
            tabStack.Children.Add(featureChannelTab);
            borderview.Children.Add(tabStack);
            advancedGrid.Children.Add(borderview);

            advancedsetting.SetValue(ProLink.Controls.Expander.ExpanderContentProperty, advancedGrid);
            mainGrid.Children.Add(advancedsetting);
            contentStack.Children.Add(mainGrid);
            scrollView.Content = contentStack;
            SetValue(ContentView.ContentProperty, scrollView);
        }

        private static void RegisterElementName(INameScope nameScope, string name, Element element)
        {
            nameScope.RegisterName(name, element);
            // A StyleId that is already set is kept.
            if (element.StyleId == null)
                element.StyleId = name;
        }

        private object FindStaticResource(string key)
        {
            // View resources take precedence over application resources; a key found in neither
            // throws, so every key looked up during InitializeComponent must exist in one of them.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            throw new KeyNotFoundException("StaticResource not found for key " + key);
        }
    }
}
