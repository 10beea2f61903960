/*
 * Builds a guided-connection page on which the user picks a device model and output type from
 * configuration, sees that device's terminal images as tabs with clickable hotspots, and chooses a
 * protocol, while the view model's converter labels follow those choices. Loaded calls
 * FillModelCombo, which fills the model list from the category named by the view model's
 * TransmitterClass and then calls FillOutputTypeCombo; both pass a terminal image definition to
 * SetupSelectedDevice, which rebuilds the tabs. Selecting an output type, clicking a hotspot or
 * changing the protocol each rebuild AvailableConverter and CurrentSelectedConverter from the
 * "converterMapSection" or "deviceTerminalImageSection" configuration. The tab control
 * tabTermialImage, the view model and the remembered outputTypeDefinition are the state those
 * handlers share. TransmitterClass must already be set on the view model before the control loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


using Microsoft.Practices.Composite.Events;
using Unity;
using System.Windows.Controls;
using System.Configuration;
using System.Windows;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Configuration;
using Connection.View;
using Connection.ConnectionViews.ConnectionModels;
using log4net;
using log4net.Config;
using log4net.ObjectRenderer;

namespace Connection.View
{
    /// <summary>
    /// Interaction logic for CommunicationSettingsAndConnection.xaml
    /// </summary>
    public partial class CommunicationSettingsAndConnection : UserControl
    {

        private static readonly ILog log = LogManager.GetLogger(typeof(CommunicationSettingsAndConnection));
        
        private IEventAggregator _eventAggregator;

        public IUnityContainer _container { get; set; }

        public ProLink.Core.Configuration.Configuration configuration;

        /// <summary>
        /// Resolved only when a container is passed to the constructor; every label localization
        /// below calls it.
        /// </summary>
        private IResourceProvider resourceProvider;

        private IGuidedConnection _ParentView;

        private GuidedConnectionViewModel guidedConnectionWizardViewModel;

        /// <summary>
        /// Recreated empty on each SetupSelectedDevice call.
        /// </summary>
        private Dictionary<String, String> _DefaultProtocol;

        /// <summary>
        /// Last item selected in cmbOutput, or null when nothing is selected;
        /// UpdateCurrentandAvailableConverter checks it for the "DontKnow" entry.
        /// </summary>
        private DeviceOutputTypeDefinition outputTypeDefinition;

        private int currentItem;

        public CommunicationSettingsAndConnection(ProLink.Core.Configuration.Configuration Configuration, IUnityContainer Container, IEventAggregator eventAggregator, GuidedConnectionViewModel _guidedConnectionWizardViewModel, IGuidedConnection _parentView)
            : base()
        {
            configuration = Configuration;

            _container = Container;

            _eventAggregator = eventAggregator;

            _ParentView = _parentView;

            // The named child controls used below (pollingControl, GuidedConnectionControl,
            // ConnectionParameterSelection, converterGrid) are created by InitializeComponent, so
            // they cannot be touched before this call.
            InitializeComponent();

            if (_container != null)
            {
                resourceProvider = _container.Resolve<IResourceProvider>();
            }
            // Filling the combos waits for Loaded, so the configuration reads happen after the
            // visual tree exists rather than inside the constructor.
            this.Loaded += new RoutedEventHandler(CommunicationSettingsAndConnection_Loaded);

            guidedConnectionWizardViewModel = _guidedConnectionWizardViewModel;

            pollingControl.Container = _container;

            pollingControl.Model = guidedConnectionWizardViewModel;

            pollingControl.DataContext = guidedConnectionWizardViewModel;

            // The guided connection control and the parameter selection receive their dependencies
            // before their Initialize calls run.
            GuidedConnectionControl.Container = _container;

            GuidedConnectionControl.EventAggregator = eventAggregator;

            GuidedConnectionControl.ParentView = _ParentView;

            GuidedConnectionControl.Initialize();

            ConnectionParameterSelection.Container = _container;

            ConnectionParameterSelection.Initialize();

            // The protocol, its parameters and the connect controls bind to the same view model.
            DataContext = guidedConnectionWizardViewModel;
            converterGrid.DataContext = guidedConnectionWizardViewModel;
        }

        void CommunicationSettingsAndConnection_Loaded(object sender, RoutedEventArgs e)
        {
            FillModelCombo();            
        }

        /// <summary>
        /// Reads the "deviceInformationSection" and "deviceTerminalImageSection" configuration and
        /// fills cmbModel with the models of the category keyed by TransmitterClass. It then chains
        /// to FillOutputTypeCombo so the output list and terminal image match the first model.
        /// </summary>
        private void FillModelCombo()
        {
            if (configuration != null)
            {
                ProLink.Core.Configuration.Section deviceInformationSection = configuration.GetSection("deviceInformationSection");

                ProLink.Core.Configuration.Section deviceTerminalImageSection = configuration.GetSection("deviceTerminalImageSection");

                // A TransmitterClass with no matching category, or one of another type, gives
                // null, and the method then fills nothing.
                DeviceCategoryDefinition deviceCategoryDefinition =
                        deviceInformationSection.GetElement(guidedConnectionWizardViewModel.TransmitterClass) as DeviceCategoryDefinition;

                if (deviceCategoryDefinition != null)
                {
                    try
                    {
                        // A category without child elements takes this branch, and both combos end
                        // up disabled.
                        if (deviceCategoryDefinition.GetElementCount() <= 0)
                        {
                            // With no image reference, every existing tab loses its content and
                            // the whole tab control is disabled.
                            if (deviceCategoryDefinition.ImageReference == null)
                            {
                                foreach (var item in tabTermialImage.Items)
                                {
                                    TabItem tab = (TabItem)item;
                                    tab.Content = null;

                                    if (deviceCategoryDefinition.ImageReference != null)
                                    {
                                        tab.Content = deviceTerminalImageSection.GetElement(deviceCategoryDefinition.ImageReference);
                                    }
                                }
                                tabTermialImage.IsEnabled = false;
                            }
                            else
                            {
                                // With an image reference, the tabs are rebuilt from that image; a
                                // reference that does not resolve yields null, and
                                // SetupSelectedDevice then leaves the tabs empty.
                                DeviceTerminalImageDefinition terminalImageDefinition =
                                         deviceTerminalImageSection.GetElement(deviceCategoryDefinition.ImageReference) as DeviceTerminalImageDefinition;
                                SetupSelectedDevice(terminalImageDefinition);
                            }

                            cmbOutput.IsEnabled = false;
                            cmbModel.IsEnabled = false;
                            cmbOutput.SelectedIndex = -1;
                            cmbModel.SelectedIndex = 0;

                            List<DeviceModelDefinition> model = new List<DeviceModelDefinition>();
                            foreach (IConfigurationElement element in deviceCategoryDefinition.Children)
                            {
                                DeviceModelDefinition modelDefi = (DeviceModelDefinition)element;
                                // The localized text replaces the Label on the configuration
                                // element itself, so the combo shows it through DisplayMemberPath
                                // "Label".
                                string modelName = resourceProvider.GetString(modelDefi.Label);
                                modelDefi.Label = modelName;
                                model.Add(modelDefi);
                            }

                            cmbModel.ItemsSource = model;

                            cmbModel.DisplayMemberPath = "Label";

                            cmbModel.SelectedIndex = 0;
                        }
                        else
                        {
                            cmbModel.IsEnabled = true;

                            List<DeviceModelDefinition> model = new List<DeviceModelDefinition>();
                            foreach (IConfigurationElement element in deviceCategoryDefinition.Children)
                            {
                                DeviceModelDefinition modelDefi = (DeviceModelDefinition)element;
                                string modelName = resourceProvider.GetString(modelDefi.Label);
                                modelDefi.Label = modelName;
                                model.Add(modelDefi);
                            }

                            cmbModel.ItemsSource = model;

                            cmbModel.DisplayMemberPath = "Label";

                            cmbModel.SelectedIndex = 0;
                        }
                        // Runs for both branches, so the output combo and image always follow
                        // whichever model ends up at index 0.
                        FillOutputTypeCombo();
                    }
                    catch (Exception ex)
                    {
                        // Any exception stops the fill where it happened; combos already assigned
                        // keep their items.
                        log.Error("Error while loading model combobox: FillModelCombo()", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces all tabs with one ProLinkHotSpotImageControl per tab definition of the given
        /// terminal image, headed by the definition's Name, and selects the first tab.
        /// </summary>
        private void SetupSelectedDevice(DeviceTerminalImageDefinition device)
        {
            _DefaultProtocol = new Dictionary<string, string>();
            // The tabs are cleared before the null check, so a null definition leaves the tab
            // control empty.
            tabTermialImage.Items.Clear();
            if (device == null)
            {
                return;
            }
            try
            {
                foreach (var element in device.Children)
                {
                    var iconefString = (DeviceTerminalImageTabDefinition)element;

                    // Each image control is built with the view model's current Converter value at
                    // this moment.
                    ProLinkHotSpotImageControl imageControl = new ProLinkHotSpotImageControl(_container, _eventAggregator, guidedConnectionWizardViewModel.Converter);

                    // Every image control shares one click handler, so a click on any tab can
                    // update hotspots on all tabs.
                    imageControl.HotSpotClick += new HotSpotClickDelegate(imageControl_HotSpotClick);

                    imageControl.Definition = iconefString;

                    TabItem item = new TabItem();

                    item.Header = iconefString.Name;

                    item.Content = imageControl;

                    tabTermialImage.Items.Add(item);
                }

                // With no child definitions no tab is added and none is selected.
                if (tabTermialImage.Items.Count > 0)
                {
                    TabItem imageTabItem = tabTermialImage.Items[0] as TabItem;

                    imageTabItem.IsSelected = true;
                }
            }
            catch(Exception ex)
            {
                // Tabs added before an exception stay in the control.
                log.Error("Caught Exception: SetupSelectedDevice()", ex);
            }
        }

        /// <summary>
        /// Reacts to a hotspot click by selecting every hotspot on every tab whose name contains
        /// the clicked name. It can set a default protocol, then rebuilds the converter labels from
        /// "converterMapSection" for the current TransmitterClass.
        /// </summary>
        void imageControl_HotSpotClick(ProLink.Controls.HotSpotElement element)
        {
            foreach (var item in tabTermialImage.Items)
            {
                TabItem imageTabItem = (TabItem)item;
                ProLinkHotSpotImageControl imageControl = imageTabItem.Content as ProLinkHotSpotImageControl; ;
                if (imageControl != null )
                
               if (imageControl.HotSpotCollection != null)             
                {
                    foreach (HotSpotElement hotSpotelement in imageControl.HotSpotCollection)
                    {
                        // The match is a substring test, so a click on "RS485" also selects a
                        // hotspot named "HartRS485".
                        if (hotSpotelement.Name.Contains(element.Name))
                        {
                            imageControl.SetUserSelection(hotSpotelement);
                            // Only a Required hotspot moves the protocol combo; other clicks leave
                            // the protocol as it was.
                            if (element.Selection == SelectionType.Required)
                            {
                                SetDefaultCommuncicationParams(element.Name);

                            }
                            element.IsDefault = true;
                           
                        }                                               
                    }
                }
                // This rebuild sits inside the loop over tabs, so it runs once per tab and clears
                // the labels each time. The final text comes from the last pass, and with no tabs
                // the labels are not touched.
                guidedConnectionWizardViewModel.AvailableConverter = string.Empty;
                guidedConnectionWizardViewModel.CurrentSelectedConverter = resourceProvider.GetString(element.Name);
                ProLink.Core.Configuration.Section converterMapSection =
                configuration.GetSection("converterMapSection");
                foreach (IConfigurationElement converterDefinition in converterMapSection.Children)
                {
                    ConverterDefinition converterMap = (ConverterDefinition)converterDefinition;
                    foreach (IConfigurationElement Converters in converterMap.Children)
                    {
                        ConverterMapDefinition selectedConverter = (ConverterMapDefinition)Converters;
                        // A converter map contributes only when one of its children names the
                        // current TransmitterClass.
                        if (selectedConverter.Name == guidedConnectionWizardViewModel.TransmitterClass)
                        {
                            if (resourceProvider.GetString(converterMap.Name.ToString()) != guidedConnectionWizardViewModel.CurrentSelectedConverter)
                            {
                                // Only the first separator is a comma. With maps RS485,
                                // ServicePort and Bell202 and a click on Bell202,
                                // AvailableConverter becomes "RS485text " and then "RS485text ,
                                // ServicePorttext ", while Bell202 is skipped because its
                                // localized name equals CurrentSelectedConverter.
                                if (!string.IsNullOrEmpty(guidedConnectionWizardViewModel.AvailableConverter) && !(guidedConnectionWizardViewModel.AvailableConverter.Contains(",")))
                                {
                                    guidedConnectionWizardViewModel.AvailableConverter += ", ";
                                }
                                if (!converterMap.Name.Contains(element.Name))
                                {
                                    guidedConnectionWizardViewModel.AvailableConverter += resourceProvider.GetString(converterMap.Name) + " ";
                                }
                                // A map whose name contains the clicked hotspot name replaces the
                                // current label with its own localized name.
                                if (converterMap.Name.Contains(element.Name))
                                {
                                    guidedConnectionWizardViewModel.CurrentSelectedConverter = resourceProvider.GetString(converterMap.Name);
                                }
                            }
                        }

                    }
                }

            }      
        }
                      
        /// <summary>
        /// Selects an entry of cmbProtocol by position from a hotspot or protocol name. The numbers
        /// are positions in that combo's item list, so reordering its items changes which protocol
        /// each case picks.
        /// </summary>
        public void SetDefaultCommuncicationParams(String protocol)
        {
            try
            {
            // "ModbusASCII", "RS485" and "ModbusRTU" all select index 0; "ServicePort" selects 2,
            // "HartRS485" 3 and "Bell202" 4.
            switch (protocol)
            {
                case "ServicePort":
                cmbProtocol.SelectedIndex = 2;
                
                break;
                case "ModbusASCII":
                cmbProtocol.SelectedIndex = 0;

                break;
                case "Bell202":
                cmbProtocol.SelectedIndex = 4;

                break;
                case "RS485":
                cmbProtocol.SelectedIndex = 0;

                break;
                case "HartRS485":
                cmbProtocol.SelectedIndex = 3;
                break;
                case "ModbusRTU":
                cmbProtocol.SelectedIndex = 0;
                break;
                default:
                // Any other name selects index 2, except for an "UnknownDevice" transmitter, where
                // the current selection is kept.
                if (guidedConnectionWizardViewModel.TransmitterClass != "UnknownDevice")
                {
                    cmbProtocol.SelectedIndex = 2;
                }
                break;
            }
        }
            catch(Exception ex)
            {
                log.Error("Caught Exception: SetDefaultCommuncicationParams()", ex);
            }
        }

        /// <summary>
        /// Returns the output type definitions in collection order, with each Label replaced in
        /// place by its localized text. An empty collection gives an empty list.
        /// </summary>
        private List<DeviceOutputTypeDefinition> GetLocalizedOutputTypes(ReadOnlyObservableConfigurationElementCollection configElement)
        {
            List<DeviceOutputTypeDefinition> list = new List<DeviceOutputTypeDefinition>();

            foreach (IConfigurationElement iElement in configElement)
            {
                // An element of any other type throws here; callers catch that and log it.
                DeviceOutputTypeDefinition dDef = (DeviceOutputTypeDefinition)iElement;

                string localizedStr = resourceProvider.GetString(dDef.Label);

                dDef.Label = localizedStr;

                list.Add(dDef);
            }

            return list;
        }

        /// <summary>
        /// Fills cmbOutput from the model selected in cmbModel and shows the terminal image of
        /// either the first output type or the model itself.
        /// </summary>
        private void FillOutputTypeCombo()
        {
            try
            {
                if (cmbModel.SelectedItem == null)
                {
                    return;
                }

                DeviceModelDefinition modelDefinition = cmbModel.SelectedItem as DeviceModelDefinition;

                // No selection or the "DontKnow" model returns early, leaving the output combo and
                // the tabs as they were.
                if (modelDefinition.Name == "DontKnow")
                {                      
                    return;
                }

                ProLink.Core.Configuration.Section deviceTerminalImageSection = configuration.GetSection("deviceTerminalImageSection");
                                
                if (modelDefinition.GetElementCount() > 0)
                {
                    cmbOutput.IsEnabled = true;
                    cmbOutput.ItemsSource = GetLocalizedOutputTypes(modelDefinition.Children);
                    cmbOutput.DisplayMemberPath = "Label";
                    cmbOutput.SelectedIndex = 0;

                    // Only the first output type's image is shown here; a later choice in
                    // cmbOutput rebuilds the tabs in cmbOutput_SelectionChanged.
                    DeviceOutputTypeDefinition outputType = cmbOutput.SelectedItem as DeviceOutputTypeDefinition;

                    DeviceTerminalImageDefinition terminalImageDefinition = deviceTerminalImageSection.GetElement(outputType.ImageReference) as DeviceTerminalImageDefinition;
                    if (terminalImageDefinition != null)
                    {
                        SetupSelectedDevice(terminalImageDefinition);
                    }
                }
                else
                {
                    // A model without output types takes its terminal image from its own
                    // ImageReference, and the output combo is disabled and cleared.
                    cmbOutput.IsEnabled = false;
                    cmbOutput.SelectedIndex = -1;

                    DeviceTerminalImageDefinition terminalImageDefinition =
                            deviceTerminalImageSection.GetElement(modelDefinition.ImageReference) as DeviceTerminalImageDefinition;
                    if (terminalImageDefinition != null)
                    {
                        SetupSelectedDevice(terminalImageDefinition);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and the combos stay as far as they were filled.
                log.Error("Caught Exception: FillOutputTypeCombo()", ex);
               
            }
        }

        /// <summary>
        /// Refreshes the output types and image for the newly selected model; FillOutputTypeCombo
        /// already logs its own exceptions.
        /// </summary>
        private void cmbModel_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                FillOutputTypeCombo();
            }
            catch (Exception ex)
            {
                log.Error("Caught Exception: cmbModel_SelectionChanged()", ex);
                
            }
        }
        /// <summary>
        /// On an output type choice, rebuilds the tabs from that type's image and recomputes both
        /// converter labels from the hotspots of every tab of that image.
        /// </summary>
        private void cmbOutput_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Stored so a later protocol change can see whether "DontKnow" is chosen.
            outputTypeDefinition = cmbOutput.SelectedItem as DeviceOutputTypeDefinition;

            // A cleared selection (index -1) changes nothing.
            if (outputTypeDefinition != null)
            {
                // For "DontKnow", the current label falls back to the view model's Converter and
                // only a space is appended to AvailableConverter.
                if (outputTypeDefinition.Name == "DontKnow")
                {
                    guidedConnectionWizardViewModel.AvailableConverter += " ";
                    guidedConnectionWizardViewModel.CurrentSelectedConverter = guidedConnectionWizardViewModel.Converter;
                    return;
                }
                ProLink.Core.Configuration.Section deviceTerminalImageSection = configuration.GetSection("deviceTerminalImageSection");
                DeviceTerminalImageDefinition terminalImageDefinition =
                        deviceTerminalImageSection.GetElement(outputTypeDefinition.ImageReference) as DeviceTerminalImageDefinition;
                if (terminalImageDefinition != null)
                {
                    SetupSelectedDevice(terminalImageDefinition);
                }
                
                // Both labels are cleared once for this image, then built from all its hotspots.
                foreach (IConfigurationElement images in deviceTerminalImageSection.Children)
                {
                    DeviceTerminalImageDefinition imageDesifinition = (DeviceTerminalImageDefinition)images;
                    // The image is found by comparing each definition's Name with the output
                    // type's ImageReference.
                    if (imageDesifinition.Name == outputTypeDefinition.ImageReference)
                    {
                        guidedConnectionWizardViewModel.AvailableConverter = string.Empty;
                        guidedConnectionWizardViewModel.CurrentSelectedConverter = string.Empty;
                        foreach (IConfigurationElement element in imageDesifinition.Children)
                        {
                            DeviceTerminalImageTabDefinition tabelements = (DeviceTerminalImageTabDefinition)element;
                            foreach (IConfigurationElement hotelements in tabelements.Children)
                            {
                                // A hotspot named like the view model's Converter becomes the
                                // current label; every other one goes into AvailableConverter
                                // once. For example, with Converter "RS485" and hotspots
                                // ServicePort, RS485 and Bell202, the result is "ServicePorttext ,
                                // Bell202text " with current "RS485".
                                if (hotelements.Name != guidedConnectionWizardViewModel.Converter)
                                {
                                    if (!string.IsNullOrEmpty(guidedConnectionWizardViewModel.AvailableConverter) && !(guidedConnectionWizardViewModel.AvailableConverter.Contains(",")) && !(guidedConnectionWizardViewModel.AvailableConverter.Contains(hotelements.Name)))
                                    {
                                        guidedConnectionWizardViewModel.AvailableConverter += ", ";
                                    }
                                    // The duplicate checks test the raw hotspot name against text
                                    // that holds localized names.
                                    if (!guidedConnectionWizardViewModel.CurrentSelectedConverter.Contains(hotelements.Name) && !guidedConnectionWizardViewModel.AvailableConverter.Contains(hotelements.Name))
                                    {
                                        guidedConnectionWizardViewModel.AvailableConverter += resourceProvider.GetString(hotelements.Name) + " ";
                                        
                                    }
                                    
                                }
                                else
                                {
                                    // This stores the raw hotspot name, not its localized text.
                                    guidedConnectionWizardViewModel.CurrentSelectedConverter = hotelements.Name;
                                }
                                
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Turns the chosen protocol into the hotspot and converter name it uses, then updates the
        /// image hotspots and the converter labels in that order.
        /// </summary>
        private void cmbProtocol_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {           
             string protocolName = string.Empty;
            
            ComboBox comboProtocol = sender as ComboBox;
            SelectionModel selectedProtocol = comboProtocol.SelectedItem as SelectionModel;
            if (selectedProtocol != null)
            {
                // "ModbusRTU" and "ModbusASCII" both map to "RS485"; "HartRS485" and "HartBell202"
                // both map to "Bell202". Any other name leaves protocolName empty, and both
                // helpers still run with it.
                switch (selectedProtocol.Name)
                {
                    case "ModbusRTU":
                    protocolName = "RS485";
                    break;
                    case "ModbusASCII":
                    protocolName = "RS485";
                    break;
                    case "ServicePort":
                    protocolName = "ServicePort";
                    break;
                    case "HartRS485":
                    protocolName = "Bell202";
                    break;
                    case "HartBell202":
                    protocolName = "Bell202";
                    break;                     
                }
                UpdateHotSpotOnimageControl(protocolName);
                UpdateCurrentandAvailableConverter(protocolName); 
            }                     
        }

        /// <summary>
        /// Marks as Required, and selects, every hotspot on every tab whose name contains the
        /// protocol name. For example, "Bell202" selects each hotspot whose name includes
        /// "Bell202".
        /// </summary>
        internal void UpdateHotSpotOnimageControl(string protocolName)
        {
            foreach (var item in tabTermialImage.Items)
            {
                TabItem imageTabItem = (TabItem)item;
                ProLinkHotSpotImageControl imageControl = imageTabItem.Content as ProLinkHotSpotImageControl; ;
                if (imageControl != null)

                    if (imageControl.HotSpotCollection != null)
                    {
                        foreach (HotSpotElement element in imageControl.HotSpotCollection)
                        {
                            if (element.Name.Contains(protocolName))
                            {
                                // Hotspots marked Required earlier are not reset here, so marks
                                // from previous protocols remain.
                                element.Selection = SelectionType.Required;
                                imageControl.SetUserSelection(element);
                               
                            }
                        }
                    }
            }
        }

        /// <summary>
        /// Rebuilds the converter labels for a protocol from "converterMapSection", filtered by
        /// TransmitterClass, unless the remembered output type is "DontKnow".
        /// </summary>
        internal void UpdateCurrentandAvailableConverter(string protocol)
        {
            if (outputTypeDefinition != null && outputTypeDefinition.Name == "DontKnow")
            {
                guidedConnectionWizardViewModel.AvailableConverter += " ";
                guidedConnectionWizardViewModel.CurrentSelectedConverter = guidedConnectionWizardViewModel.Converter;
                return;
            }
            
            guidedConnectionWizardViewModel.CurrentSelectedConverter = string.Empty;
            // The current label starts as the localized protocol and may be replaced below by a
            // matching converter map.
            guidedConnectionWizardViewModel.CurrentSelectedConverter = resourceProvider.GetString(protocol);
            
            guidedConnectionWizardViewModel.AvailableConverter = string.Empty;
            ProLink.Core.Configuration.Section converterMapSection =
            configuration.GetSection("converterMapSection");
            configuration.GetSection("deviceTerminalImageSection");
            foreach (IConfigurationElement converterDefinition in converterMapSection.Children)
            {
                ConverterDefinition converterMap = (ConverterDefinition)converterDefinition;
                foreach (IConfigurationElement Converters in converterMap.Children)
                {
                    ConverterMapDefinition selectedConverter = (ConverterMapDefinition)Converters;
                    if (selectedConverter.Name == guidedConnectionWizardViewModel.TransmitterClass)
                    {
                        // Compares the localized map name with the protocol string as passed.
                        if (resourceProvider.GetString(converterMap.Name.ToString()) != protocol)
                        {
                            // Unlike the hotspot click version, no comma is added for a map whose
                            // name contains the protocol. With protocol "RS485" and maps
                            // ServicePort and Bell202, the result is "ServicePorttext ,
                            // Bell202text ".
                            if (!string.IsNullOrEmpty(guidedConnectionWizardViewModel.AvailableConverter) && !(guidedConnectionWizardViewModel.AvailableConverter.Contains(",")) && !converterMap.Name.Contains(protocol))
                            {
                                guidedConnectionWizardViewModel.AvailableConverter += ", ";
                            }
                            if (!converterMap.Name.Contains(protocol))
                            {
                                guidedConnectionWizardViewModel.AvailableConverter += resourceProvider.GetString(converterMap.Name) + " ";
                            }
                            if (converterMap.Name.Contains(protocol))
                            {
                                guidedConnectionWizardViewModel.CurrentSelectedConverter = resourceProvider.GetString(converterMap.Name);
                            }
                        }
                    }

                }
            }
            // An "UnknownDevice" transmitter always ends with AvailableConverter set to a single
            // space, whatever the loop built.
            if (guidedConnectionWizardViewModel.TransmitterClass == "UnknownDevice")
            {
                guidedConnectionWizardViewModel.AvailableConverter = " ";
            }
          }

        /// <summary>
        /// Sets the initial protocol only for transmitter classes containing "UnknownDevice",
        /// choosing by the view model's Converter; other classes keep the combo's existing
        /// selection.
        /// </summary>
        private void cmbProtocol_Loaded(object sender, RoutedEventArgs e)
        {           
            if (guidedConnectionWizardViewModel.TransmitterClass.Contains("UnknownDevice"))
            {
                // A Converter containing "RS485" or "ServicePort" selects index 2, the position
                // SetDefaultCommuncicationParams uses for "ServicePort"; any other converter
                // selects 4, its position for "Bell202".
                if (guidedConnectionWizardViewModel.Converter.Contains("RS485") || guidedConnectionWizardViewModel.Converter.Contains("ServicePort"))
                {
                    cmbProtocol.SelectedIndex = 2;
                }
                else
                {
                    cmbProtocol.SelectedIndex = 4;
                }
            }
        }
    }
}
