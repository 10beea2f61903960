/*
 * Hosts one device widget inside a WPF group box and drives its life cycle. Initialize reads
 * Context, DeviceWidget and the definition, so those must be set before it runs. It wires the
 * DeviceWidget's help, print and PDF events, sets per-sensor titles on one device type, builds the
 * content from the definition's "Layout" element, sets up header and navigation, starts refresh
 * and subscription, and configures the help panel and min/max button. Reports are built either by
 * walking the layout tree or by reading three fixed device item groups into PrintGroup lists.
 * Dispose unhooks the handlers and releases the layout content and definition.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ProLink.Core;
using NLog;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.MessageBox;
using ItemCollection = ProLink.Core.ItemCollection;

namespace ProLink.Controls
{
    public partial class Widget : ProLinkWidgetControl, ILocalizable
    {

        /// <summary>
        /// Backs MinMaxBtnVisibility. It stays false until Initialize sets it to true for any
        /// target other than "Popup".
        /// </summary>
        private bool _MinMaxBtnVisibility;
        /// <summary>
        /// Backs IsMaximized. It is set from the parent dashboard's top-widget grid in
        /// IsWidgetMaximized and in btnMinMax_Click.
        /// </summary>
        private bool _IsMaximized;
        /// <summary>
        /// Backs ToolTipText, which SetMinMaxBtnToolTip fills with the restore or maximize text.
        /// </summary>
        private string _ToolTipText;
        /// <summary>
        /// Backs IsMinMaxEnable. Its default is Visibility.Visible, the enum's zero value, until
        /// Initialize or IsWidgetMaximized changes it.
        /// </summary>
        private Visibility _IsMinMaxEnable;

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public Widget()
        {
            InitializeComponent();
            // Hooks Unloaded here; Dispose removes the same handler.
            Unloaded += Widget_Unloaded;
            // Bind to this you can use {Binding ElementName=?Path=WidgetHeader}
            DataContext = this;


        }
        /// <summary>
        /// Runs when the control unloads. Dispose detaches it.
        /// </summary>
        private void Widget_Unloaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region Properties
        public bool MinMaxBtnVisibility
        {
            get
            {
                return _MinMaxBtnVisibility;
            }
            set
            {
                _MinMaxBtnVisibility = value;
                // The string passed to OnPropertyChanged must match the property name, or bindings
                // made through DataContext = this will not refresh.
                OnPropertyChanged("MinMaxBtnVisibility");
            }
        }

        public bool IsMaximized
        {
            get
            {
                return _IsMaximized;
            }
            set
            {
                _IsMaximized = value;
                // Raises the notification so bound elements pick up the new state.
                // SetMinMaxBtnToolTip reads this value to pick the tooltip text.
                OnPropertyChanged("IsMaximized");
            }
        }

        public string ToolTipText
        {
            get
            {
                return _ToolTipText;
            }
            set
            {
                _ToolTipText = value;
                // Raises the notification on every set, even when the text is unchanged.
                OnPropertyChanged("ToolTipText");
            }
        }

        public Visibility IsMinMaxEnable
        {
            get
            {
                return _IsMinMaxEnable;
            }
            set
            {
                _IsMinMaxEnable = value;
                // This is a Visibility rather than a bool, so XAML can bind it straight to a
                // Visibility property without a converter.
                OnPropertyChanged("IsMinMaxEnable");
            }
        }

        /// <summary>
        /// Returns the Device Definition
        /// </summary>
        public WidgetDefinition WidgetDefinition
        {
            // The 'as' cast returns null when Definition holds some other definition type, so
            // every caller that checks WidgetDefinition for null also covers a wrong type.
            get { return Definition as WidgetDefinition; }
            // Writes through to the base Definition. Dispose assigns null here to clear it.
            set { Definition = value; }
        }

        /// <summary>
        /// Returns the Ui element that represents widget header which will be used in showing Print area with widget header in the print layout.
        /// </summary>
        public override object GetWidgetHeader()
        {
            // Returns whatever ShowHeader, SetHeader, SetHeaderLabel or a language change last
            // assigned to the group box header.
            return WidgetGroup.Header;
        }
        #endregion


        #region Methods

        /// <summary>
        /// Builds the widget body: it takes the "Layout" element of the definition and passes it to
        /// DeviceControlFactory, which returns the element placed in WidgetGroupInner. Dispose
        /// later disposes that content if it is an IProLinkControl.
        /// </summary>
        private void BuildLayout()
        {
            if (WidgetDefinition != null)
            {
                LayoutDefinition layout = WidgetDefinition.GetElement("Layout") as LayoutDefinition;

                UIElement element = DeviceControlFactory.CreateControl(DeviceWidget, this, layout, this);
                WidgetGroupInner.Content = element;
            }
        }

        /// <summary>
        /// Sets up the widget in a fixed order. Titles are chosen first, because ShowHeader reads
        /// WidgetDefinition.Label. The layout is built next, then the header, then refresh and
        /// subscription. Help and min/max setup come last.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            int sensorIndex = 0;
            DeviceWidget.HelpTextChanged += DeviceWidget_HelpTextChanged;
            DeviceWidget.HelpLabelChanged += DeviceWidget_HelpLabelChanged;
            // Only the two widgets named here get the field-baseline print and save handlers,
            // which report three fixed item groups. Every other widget prints its own layout tree.
            if (DeviceWidget.Name == "Step2EnterOrverifyWidget" || DeviceWidget.Name == "Step4FieldBaselineWidget")
            {
                DeviceWidget.SaveAsPDF += SMVFieldBaselineWidget_SaveAsPDF;
                DeviceWidget.OnPrint += MVFieldBaselineWidget_OnPrint;

            }
            else
            {
                DeviceWidget.SaveAsPDF += DeviceWidget_SaveAsPDF;
                DeviceWidget.OnPrint += DeviceWidget_OnPrint;
            }
            // Sensor-specific titles apply only when the device identity reports type code 24. For
            // other devices the definition's label is left as it is.
            if (((ProLink.Core.Device)Context.Device).Identity.DeviceTypeCode == 24)
            {
                // The sensor index comes from "SensorIndexSP" when the service-port, simulation or
                // offline feature is on, and from "SensorIndexRTU" otherwise.
                if (Context.Device.IsFeatureEnabled("IsServicePort") || Context.Device.IsFeatureEnabled("IsSimulation") || Context.Device.IsFeatureEnabled("IsOffline"))
                    sensorIndex = Context.Device.ReadValue<ushort>("SensorIndexSP");
                else
                    sensorIndex = Context.Device.ReadValue<ushort>("SensorIndexRTU");
                // Each known widget name maps to a pair of resource keys: index 0 picks the
                // S1/Sensor1 key and any other value picks the S2/Sensor2 key. For example, index
                // 1 on "GasSummaryWidget" sets the label from "GasConfigs_SummarySensor2". Unknown
                // names keep their label.
                if (DeviceWidget.Name == "ConfigureDeviceInfoScreen")
                {
                    if (sensorIndex == 0)
                        WidgetDefinition.Label = Context.ResourceProvider.GetString("Task1ConfigDieviceInfoS1");
                    else
                        WidgetDefinition.Label = Context.ResourceProvider.GetString("Task1ConfigDieviceInfoS2");
                }
                else if (DeviceWidget.Name == "ConfigSensorInfoScreen")
                {
                    if (sensorIndex == 0)
                        WidgetDefinition.Label = Context.ResourceProvider.GetString("Task2ConfigSensorInfoS1");
                    else
                        WidgetDefinition.Label = Context.ResourceProvider.GetString("Task2ConfigSensorInfoS2");
                }
                else if (DeviceWidget.Name == "Task1OtherSensorTypeCharacterizationScreenECP")
                {
                    if (sensorIndex == 0)
                        WidgetDefinition.Label = Context.ResourceProvider.GetString("Task3CharactarizeTransmitterS1");
                    else
                        WidgetDefinition.Label = Context.ResourceProvider.GetString("Task3CharactarizeTransmitterS2");
                }
                else if (DeviceWidget.Name == "ProcessMeasurementConfigScreen")
                {
                    if (sensorIndex == 0)
                        WidgetDefinition.Label = Context.ResourceProvider.GetString("Task4ConfigProcMeasurementS1");
                    else
                        WidgetDefinition.Label = Context.ResourceProvider.GetString("Task4ConfigProcMeasurementS2");
                }
                else if (DeviceWidget.Name == "CWFaultActionDigitalCommECP")
                {
                    if (sensorIndex == 0)
                        WidgetDefinition.Label = Context.ResourceProvider.GetString("Task5ConfigFaultActionsS1");
                    else
                        WidgetDefinition.Label = Context.ResourceProvider.GetString("Task5ConfigFaultActionsS2");
                }
                else if (DeviceWidget.Name == "GasPropertiesPropertyGridWidget")
                {
                    if (sensorIndex == 0)
                        WidgetDefinition.Label = Context.ResourceProvider.GetString("GasConfigs_PropertiesSensor1");
                    else
                        WidgetDefinition.Label = Context.ResourceProvider.GetString("GasConfigs_PropertiesSensor2");
                }
                else if (DeviceWidget.Name == "GasReferenceConditionsWidget")
                {
                    if (sensorIndex == 0)
                        WidgetDefinition.Label = Context.ResourceProvider.GetString("GasConfigs_ReferenceConditionsSensor1");
                    else
                        WidgetDefinition.Label = Context.ResourceProvider.GetString("GasConfigs_ReferenceConditionsSensor2");
                }
                else if (DeviceWidget.Name == "GasSummaryWidget")
                {
                    if (sensorIndex == 0)
                        WidgetDefinition.Label = Context.ResourceProvider.GetString("GasConfigs_SummarySensor1");
                    else
                        WidgetDefinition.Label = Context.ResourceProvider.GetString("GasConfigs_SummarySensor2");

                }
                //For Special unit configuration
                else if (DeviceWidget.Name == "SpecialUnitConfigurationPropertyGridScreen")
                {
                    if (sensorIndex == 0)
                        WidgetDefinition.Label = Context.ResourceProvider.GetString("SpecialUnitConfigurationSensor1");
                    else
                        WidgetDefinition.Label = Context.ResourceProvider.GetString("SpecialUnitConfigurationSensor2");

                }
            }

            // DeviceWidget is initialized before BuildLayout, so the control factory receives a
            // widget that is already set up.
            DeviceWidget.Initialize();
            BuildLayout();
            ShowHeader();

            // RefreshAsync is started without being awaited, so the widget goes on to Subscribe
            // while the refresh may still be running.
            DeviceWidget.RefreshAsync();

            DeviceWidget.Subscribe();
            // Bottom widgets get a low I/O priority. This is set on WidgetSubscription after
            // Subscribe has been called.
            if (DeviceWidget.Definition.Target == "BottomWidget")
            {
                DeviceWidget.WidgetSubscription.Priority = IOPriority.Low;
            }


            // Setup the close event
            WidgetClosed += Widget_WidgetClosed;

            // ShowHelp reads WidgetDefinition.ShowHelp and Target, so the definition must still be
            // present here.
            ShowHelp();

            // Re-localizes the header whenever the language changes. Widget_WidgetClosed and
            // Dispose both remove this handler.
            Context.ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;

            // Popups never show the min/max control. Every other target asks the dashboard for its
            // state and then enables the button.
            if (WidgetDefinition.Target.Equals("Popup"))
            {
                IsMinMaxEnable = Visibility.Collapsed;
            }
            else
            {
                IsWidgetMaximized();
                MinMaxBtnVisibility = true;
            }
        }

        /// <summary>
        /// Finds the parent dashboard view in the "DeviceRegion" region, under the device UID
        /// followed by "DeviceBasePanel". A hidden top-widget grid means the widget is maximized.
        /// If the view is not found, the state is left unchanged.
        /// </summary>
        public void IsWidgetMaximized()
        {
            var region = (Context.Device as IDeviceUI)._regionManager.Regions["DeviceRegion"];
            string DeviceViewName = Context.Device.DataSource.Identity.UID.ToString();
            DeviceDashboardView parentView = (DeviceDashboardView)region.GetView(DeviceViewName + "DeviceBasePanel");

            if (parentView != null)
            {
                // In offline mode the min/max control is hidden, and the help button and group
                // margins are shifted to use the freed space. The method returns before
                // IsMaximized or the tooltip is set.
                if(Context.Device.IsFeatureEnabled("IsOffline"))
                {
                    IsMinMaxEnable = Visibility.Collapsed;
                    btnHelp.Margin = new Thickness(0, -20, 0, 2);
                    WidgetGroup.Margin = new Thickness(0, 1, 0, 0);
                    return;
                }

                // Visible top grid gives false, hidden grid gives true.
                IsMaximized = parentView.GrdTopWidget.Visibility == Visibility.Visible ? false : true;
                IsMinMaxEnable = Visibility.Visible;
                SetMinMaxBtnToolTip();
            }
        }
        /// <summary>
        /// Picks the "RestoreToolTip" text when maximized and "MaximizeToolTip" otherwise. It must
        /// run after IsMaximized is updated.
        /// </summary>
        private void SetMinMaxBtnToolTip()
        {
            if (IsMaximized)
                ToolTipText = Context.ResourceProvider.GetString("RestoreToolTip");
            else
                ToolTipText = Context.ResourceProvider.GetString("MaximizeToolTip");
        }
        /// <summary>
        /// Detaches the language handler when the widget is closed, so the shared resource provider
        /// no longer calls back into this widget. Both null checks allow for a context or provider
        /// that is already gone.
        /// </summary>
        private void Widget_WidgetClosed(object source, EventArgs ev)
        {
            if (Context != null)
                if (Context.ResourceProvider != null)
                {
                    Context.ResourceProvider.LanguageChanged -=
                      ResourceProvider_LanguageChanged;
                }
        }

        /// <summary>
        /// Uses the same condition as ShowHeader: a shown header with a blank or whitespace
        /// ContextMenu. The header is re-read from WidgetDefinition.Label, so text set earlier
        /// through SetHeader or SetHeaderLabel is replaced.
        /// </summary>
        private void ResourceProvider_LanguageChanged(string culture)
        {
            if (WidgetDefinition.ShowHeader && string.IsNullOrWhiteSpace(WidgetDefinition.ContextMenu))
            {
                WidgetGroup.Header = Context.ResourceProvider.GetString(WidgetDefinition.Label);
                OnPropertyChanged("WidgetHeader");
            }
        }

        /// <summary>
        /// Collapses the group box. When called off the UI thread, it re-invokes itself
        /// synchronously through the Dispatcher, so the visibility change always happens on the UI
        /// thread.
        /// </summary>
        public override void HideWidget()
        {
            if (!Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new HideWidgetDelegate(this.HideWidget));
            }
            else
            {
                if (this.WidgetGroup.Visibility != Visibility.Collapsed)
                    this.WidgetGroup.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Mirrors HideWidget. HideWidgetDelegate is reused because it fits any parameterless void
        /// method.
        /// </summary>
        public override void ShowWidget()
        {
            if (!Dispatcher.CheckAccess())
            {

                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new HideWidgetDelegate(this.ShowWidget));
            }
            else
            {
                if (this.WidgetGroup.Visibility != Visibility.Visible)

                    this.WidgetGroup.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Parameterless delegate that HideWidget and ShowWidget use to re-enter themselves through
        /// Dispatcher.Invoke.
        /// </summary>
        delegate void HideWidgetDelegate();




        /// <summary>
        /// Prints the widget's own layout, but only when the definition allows printing. One
        /// PrintGroup, labeled with the localized widget name, is filled by walking the layout
        /// tree. Cleanup runs whether or not PrepareToOutput succeeded.
        /// </summary>
        private void DeviceWidget_OnPrint()
        {
            if (WidgetDefinition != null)
            {
                LayoutDefinition layout = WidgetDefinition.GetElement("Layout") as LayoutDefinition;
                List<PrintGroup> pgList = new List<PrintGroup>();
                if (WidgetDefinition.CanPrint)
                {
                    DeviceReportPrint reportOut = new DeviceReportPrint();
                    reportOut.Context = Context;
                    if (reportOut.PrepareToOutput())
                    {

                        PrintGroup pg = new PrintGroup();
                        pg.Name = WidgetDefinition.Name;
                        pg.Label = Context.ResourceProvider.GetString(WidgetDefinition.Name);
                        pgList.Add(pg);
                        PrepareWidgetToPrint(pg, "", layout);
                        reportOut.PrintableGroups = pgList;
                        reportOut.Output();
                    }
                    reportOut.Cleanup();
                }
            }
        }

        /// <summary>
        /// Prints the field-baseline report. It builds one PrintGroup per fixed device group name
        /// and fills each from that group's items. It does not check CanPrint, and it outputs
        /// through OutputSMVFieldReport. Cleanup is called only after a successful PrepareToOutput.
        /// </summary>
        private void MVFieldBaselineWidget_OnPrint()
        {
            if (WidgetDefinition != null)
            {
                List<PrintGroup> pgList = new List<PrintGroup>();
                DeviceReportPrint reportOut = new DeviceReportPrint();
                reportOut.Context = Context;
                string[] items = { "MVFBVerificationDataVariables", "MVFBAmpCalAirDataVariables", "MVFBAmpCalWaterDataVariables" };
                if (reportOut.PrepareToOutput())
                {
                    foreach (string groupName in items)
                    {
                        PrintGroup pg = new PrintGroup();
                        pg.Label = Context.ResourceProvider.GetString(groupName);
                        ItemCollection blockCollection = Context.Device.GetItemCollectionFromGroup(groupName);
                        PrepareMVFieldBaselineWidgetToPrint(pg, blockCollection);
                        pgList.Add(pg);
                    }

                    reportOut.PrintableGroups = pgList;
                    reportOut.OutputSMVFieldReport();
                    reportOut.Cleanup();
                }
            }
        }


        /// <summary>
        /// Walks the control tree depth-first and skips children whose IncludeIf feature set does
        /// not match, that are hidden, or that are lazily loaded. A group child adds " &gt; " and
        /// its localized label to the prefix. A child with no bindable data item is searched with
        /// the prefix unchanged, so plain containers add no label level.
        /// </summary>
        private void PrepareWidgetToPrint(PrintGroup printGroup, string labelPrefix, ControlDefinition controlDefinition)
        {
            foreach (ControlDefinition childControl in controlDefinition.Children)
            {
                if (string.IsNullOrEmpty(childControl.IncludeIf) || Context.Device.IsFeatureSetMatch(childControl.IncludeIf))
                {
                    if (childControl.Visible && (!childControl.LazyLoad))
                    {
                        if (childControl is GroupControlDefinition)
                        {
                            // At the top level, a group labeled "Group" gives the prefix " >
                            // Group".
                            PrepareWidgetToPrint(printGroup, labelPrefix + " > " + Context.ResourceProvider.GetString(childControl.Label), childControl);
                        }
                        else
                        {
                            var item = GetBindableItemControl(childControl);

                            if (item != null)
                            {
                                // Joining the prefix " > Group" with the item label "Flow" gives "
                                // > Group > Flow". Trimming gives "> Group > Flow", and removing
                                // the leading ">" and trimming again gives "Group > Flow". With
                                // the empty top-level prefix, the result is just "Flow".
                                item.Label = labelPrefix + " > " + item.Label;
                                item.Label = item.Label.Trim();
                                if (item.Label.StartsWith(">"))
                                {
                                    item.Label = item.Label.Substring(1, item.Label.Length - 1);
                                    item.Label = item.Label.Trim();
                                }
                                printGroup.Items.Add(item);
                            }
                            else
                            {
                                PrepareWidgetToPrint(printGroup, labelPrefix, childControl);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns each item of a device group into a PrintItem. Items are skipped when either the
        /// widget's data item or the NDDA definition is missing. The unit is the text of the data
        /// item named by the definition's Unit. The label and unit are then set by the _2/_3 suffix
        /// rules, and the value is formatted to five decimals.
        /// </summary>
        private void PrepareMVFieldBaselineWidgetToPrint(PrintGroup printGroup, ItemCollection Collection)
        {
            foreach (Item item in Collection)
            {
                PrintItem printItem = new PrintItem();
                DataItem dataItem1 = DeviceWidget.GetItem(item.Name);
                NDDADataItemDefinition dataDefinition = Context.Device.NDDADeviceConfiguration.GetDataItemTag(item.Name);
                string controlDef_Label = string.Empty;
                if (dataDefinition != null && dataItem1 != null)
                {
                    printItem.Name = item.Name;
                    if (!string.IsNullOrEmpty(dataDefinition.Unit))
                    {
                        DataItem uom = DeviceWidget.GetOrCreateBindableDataItem(dataDefinition.Unit);
                        if (uom != null)
                        {
                            printItem.Unit = uom.Text;
                        }
                    }

                    // Names containing "_2" are checked before "_3". The part before the suffix
                    // becomes the label key. For example, "Temperature_dfp_2" gives the key
                    // "Temperature_dfp".
                    if (dataDefinition.Name.Contains("_2") || dataDefinition.Name.Contains("_3"))
                    {
                        if (dataDefinition.Name.Contains("_2"))
                        {
                            string[] label = dataDefinition.Name.Split(new[] { "_2" }, StringSplitOptions.RemoveEmptyEntries);
                            string labelString = string.Empty;
                            labelString = Context.ResourceProvider.GetString(label[0]);

                            // On "Step4FieldBaselineWidget", the label is taken from the on-screen
                            // text of a StaticTextBlock control with the same key, if there is
                            // one. Otherwise the resource string is used.
                            if (DeviceWidget.Name == "Step4FieldBaselineWidget")
                            {
                                IProLinkControl controlDef = DeviceWidget.GetControl(label[0]);
                                if (controlDef != null)
                                {
                                    if (controlDef.Definition.TypeOf == "StaticTextBlock")
                                    {
                                        labelString = (controlDef as ProLinkStaticTextBlock).Text;
                                    }
                                }
                            }
                            printItem.Label = labelString;
                        }
                        else if (dataDefinition.Name.Contains("_3"))
                        {
                            string[] label = dataDefinition.Name.Split(new[] { "_3" }, StringSplitOptions.RemoveEmptyEntries);
                            string labelString = string.Empty;
                            labelString = Context.ResourceProvider.GetString(label[0]);

                            if (DeviceWidget.Name == "Step4FieldBaselineWidget")
                            {
                                IProLinkControl controlDef = DeviceWidget.GetControl(label[0]);
                                if (controlDef != null)
                                {
                                    if (controlDef.Definition.TypeOf == "StaticTextBlock")
                                    {
                                        labelString = (controlDef as ProLinkStaticTextBlock).Text;
                                    }
                                }
                            }
                            printItem.Label = labelString;
                        }

                        // Fixed per-name overrides. Some names get a unit, some a label, some
                        // both. For example, "Delta_T_2" ends with unit "nSec" and label "DeltaT"
                        // from resources, replacing the label set above. Names not listed keep
                        // what was set earlier.
                        switch (dataDefinition.Name)
                        {
                            case "ResonantFreqEstimate_2":
                            case "ResonantFreqEstimate_3":
                            case "DriveFrequency_2":
                            case "DriveFrequency_3":
                                printItem.Unit = Context.ResourceProvider.GetString("Hz");
                                break;
                            case "Drive_Current_2":
                            case "Drive_Current_3":
                                printItem.Unit = Context.ResourceProvider.GetString("mA");
                                printItem.Label = Context.ResourceProvider.GetString("DriveCurrent");
                                break;
                            case "Delta_T_2":
                            case "Delta_T_3":
                                printItem.Unit = Context.ResourceProvider.GetString("nSec");
                                printItem.Label = Context.ResourceProvider.GetString("DeltaT");
                                break;
                            case "Temperature_dfp_2":
                            case "Temperature_dfp_3":
                                printItem.Label = Context.ResourceProvider.GetString("Temperature");
                                break;
                            case "Density_dfp_2":
                            case "Density_dfp_3":
                                printItem.Label = Context.ResourceProvider.GetString("Density");
                                break;
                            case "LPOFilter_2":
                            case "LPOFilter_3":
                            case "RPOFilter_2":
                            case "RPOFilter_3":
                                printItem.Unit = Context.ResourceProvider.GetString("mV");
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        // Names without a suffix use the definition's Label as the resource key.
                        // The same StaticTextBlock override applies on the step 4 widget.
                        string labelString = string.Empty;
                        labelString = Context.ResourceProvider.GetString(dataDefinition.Label);


                        if (DeviceWidget.Name == "Step4FieldBaselineWidget")
                        {
                            IProLinkControl controlDef = DeviceWidget.GetControl(dataDefinition.Label);
                            if (controlDef != null)
                            {
                                if (controlDef.Definition.TypeOf == "StaticTextBlock")
                                {
                                    labelString = (controlDef as ProLinkStaticTextBlock).Text;
                                }
                            }
                        }
                        printItem.Label = labelString;
                    }
                    // Value is filled only when the data item has text. Otherwise the PrintItem is
                    // added with its Value unset.
                    if (!string.IsNullOrEmpty(dataItem1.Text))
                    {
                        if ((!dataItem1.Definition.IsReal) && (!dataItem1.Definition.IsImaginary))
                        {
                            // Reads the value from the device as a float under the data item's
                            // name. With no formatter, 12.3456789 prints as "12.34568".
                            double rawValue = Context.Device.ReadValue<float>(dataItem1.Name);

                            string controlDef_Formatter = (dataItem1.Definition).Formatter;


                            if (!string.IsNullOrEmpty(controlDef_Formatter))
                            {
                                var formatter = DeviceWidget.Device.GetFormatter(controlDef_Formatter);
                                // A named formatter from the device is used when it resolves, with
                                // the same five-decimal pattern. If it does not resolve, the fixed
                                // format is used.
                                printItem.Value = formatter != null ? formatter.Format(rawValue, "0.00000").ToString() : string.Format("{0:0.00000}", Convert.ToDouble(rawValue));
                            }
                            else
                            {
                                printItem.Value = string.Format("{0:0.00000}", Convert.ToDouble(rawValue));

                            }
                            
                            
                        }
                        else
                        {
                            // For real and imaginary items, the item's value is converted.
                            printItem.Value = string.Format("{0:0.00000}", dataItem1.GetAngularConvertedText(dataItem1.Value));
                        }
                    }
                    printGroup.Items.Add(printItem);
                    // The group's Name is run through the resource provider once per added item.
                    printGroup.Name = Context.ResourceProvider.GetString(printGroup.Name);
                }
            }

        }


        /// <summary>
        /// Builds a PrintItem from one control definition, or returns null when the control is
        /// filtered out or has no bindable data item. The caller treats null as "descend into this
        /// control". The value is the data item's display text. The unit starts empty and is taken
        /// from the data item named by the NDDA definition's Unit, when that exists.
        /// </summary>
        private PrintItem GetBindableItemControl(ControlDefinition controlDefinition)
        {
            // Repeats the IncludeIf, visibility and lazy-load filters that PrepareWidgetToPrint
            // applies, so the method gives the same result when called on its own.
            if ((!string.IsNullOrEmpty(controlDefinition.IncludeIf)) && (!Context.Device.IsFeatureSetMatch(controlDefinition.IncludeIf))) return null;

            if ((!controlDefinition.Visible) || controlDefinition.LazyLoad) return null;

            PrintItem item = null;
            DataItem dataItem = DeviceWidget.GetOrCreateBindableDataItem(controlDefinition.Name);
            if (dataItem != null)
            {
                item = new PrintItem();
                item.Name = controlDefinition.Name;
                item.Label = Context.ResourceProvider.GetString(controlDefinition.Label);

                item.Value = dataItem.Text;
                item.Unit = "";
                NDDADataItemDefinition controlDef = Context.Device.NDDADeviceConfiguration.GetDataItemTag(controlDefinition.Name);
                if (controlDef != null && !string.IsNullOrEmpty(controlDef.Unit))
                {
                    DataItem uom = DeviceWidget.GetOrCreateBindableDataItem(controlDef.Unit);
                    if (uom != null)
                    {
                        item.Unit = uom.Text;
                    }
                }
            }

            return item;
        }



        /// <summary>
        /// Same flow as DeviceWidget_OnPrint, but uses DeviceReportPDF and sets the report title
        /// from "TransmitterConfigurationReport" before output.
        /// </summary>
        private void DeviceWidget_SaveAsPDF()
        {
            if (WidgetDefinition != null)
            {
                LayoutDefinition layout = WidgetDefinition.GetElement("Layout") as LayoutDefinition;
                List<PrintGroup> pgList = new List<PrintGroup>();
                if (WidgetDefinition.CanPrint)
                {
                    DeviceReportPDF reportOut = new DeviceReportPDF();
                    reportOut.Context = Context;
                    if (reportOut.PrepareToOutput())
                    {

                        PrintGroup pg = new PrintGroup();
                        pg.Name = WidgetDefinition.Name;
                        reportOut.Title = Context.ResourceProvider.GetString("TransmitterConfigurationReport");
                        pg.Label = Context.ResourceProvider.GetString(WidgetDefinition.Name);
                        pgList.Add(pg);
                        PrepareWidgetToPrint(pg, "", layout);
                        reportOut.PrintableGroups = pgList;
                        reportOut.Output();
                    }
                    reportOut.Cleanup();
                }
            }
        }


        /// <summary>
        /// Builds the same three field-baseline groups as MVFieldBaselineWidget_OnPrint and sets
        /// the title from "SMVBaseline" before OutputSMVFieldReport.
        /// </summary>
        private void SMVFieldBaselineWidget_SaveAsPDF()
        {
            if (WidgetDefinition != null)
            {
                List<PrintGroup> pgList = new List<PrintGroup>();
                DeviceReportPrint reportOut = new DeviceReportPrint();
                reportOut.Context = Context;
                string[] items = { "MVFBVerificationDataVariables", "MVFBAmpCalAirDataVariables", "MVFBAmpCalWaterDataVariables" };
                if (reportOut.PrepareToOutput())
                {
                    foreach (string groupName in items)
                    {
                        PrintGroup pg = new PrintGroup();
                        pg.Label = Context.ResourceProvider.GetString(groupName);
                        ItemCollection blockCollection = Context.Device.GetItemCollectionFromGroup(groupName);
                        PrepareMVFieldBaselineWidgetToPrint(pg, blockCollection);
                        pgList.Add(pg);
                    }
                    reportOut.Title = Context.ResourceProvider.GetString("SMVBaseline");
                    reportOut.PrintableGroups = pgList;
                    reportOut.OutputSMVFieldReport();
                    reportOut.Cleanup();
                }
            }
        }

        #region HelpContext

        /// <summary>
        /// Forwards help label changes from the DeviceWidget to the Help panel. Initialize
        /// subscribes this and Dispose removes it.
        /// </summary>
        private void DeviceWidget_HelpLabelChanged(string text)
        {
            Help.ShowLabel(text);
        }

        /// <summary>
        /// Forwards help text changes from the DeviceWidget to the Help panel, the same way as the
        /// label handler.
        /// </summary>
        private void DeviceWidget_HelpTextChanged(string text)
        {
            Help.ShowText(text);
        }

        /// <summary>
        /// Sets the initial help layout. When help is enabled, the help button shows and the panel
        /// starts collapsed. Otherwise the button is hidden, and the inner margin and style depend
        /// on the target and the widget name.
        /// </summary>
        private void ShowHelp()
        {
            if (WidgetDefinition.ShowHelp)
            {
                btnHelp.Visibility = Visibility.Visible;
                WidgetGroupInner.Margin = new Thickness(0, 5, -15, 0);
                Help.Visibility = Visibility.Collapsed;
                // Hooks the panel's hide button. This runs on each call to ShowHelp, which
                // Initialize makes once.
                Help.btnHideHelp.Click += new RoutedEventHandler(btnHideHelp_Click);
                Help.HideHelpText.Text = DeviceWidget.Context.ResourceProvider.GetString("HideHelp");
                btnHelp.ToolTip = DeviceWidget.Context.ResourceProvider.GetString("HelpMenu");
                if (WidgetDefinition.IsFieldbaseLine)
                {
                    btnHelp.Margin = new Thickness(20, -18, -15, 0);
                }
            }
            else
            {
                btnHelp.Visibility = Visibility.Collapsed;

                // Side, bottom-most and top widgets keep their XAML margin. All other targets get
                // the same inner margin as the help-enabled layout.
                if (!WidgetDefinition.Target.Equals("SideWidget") && !WidgetDefinition.Target.Equals("BottomMostWidget") && !WidgetDefinition.Target.Equals("TopWidget"))
                    WidgetGroupInner.Margin = new Thickness(0, 5, -15, 0);
                if (!WidgetDefinition.CanClose || WidgetDefinition.Target.Equals("Popup"))
                {
                    // Only these two named widgets, and only when they cannot close or are popups,
                    // switch to the header-only style with no inner margin.
                    if (WidgetDefinition.Name.Equals("MCInstallationChecker") || WidgetDefinition.Name.Equals("DisplayProcedureText"))
                    {
                        WidgetGroup.Style = FindResource("GroupBoxHeaderOnlyStyle") as Style;
                        WidgetGroupInner.Margin = new Thickness(0, 0, 0, 0);
                    }

                }
            }
        }

        /// <summary>
        /// Returns to the collapsed-help state. The inner margin goes back to a right offset of
        /// -15, the help button reappears, the panel's title and link hide, and its backgrounds
        /// become transparent.
        /// </summary>
        void btnHideHelp_Click(object sender, RoutedEventArgs e)
        {
            WidgetGroupInner.Margin = new Thickness(0, 5, -15, 0);
            btnHelp.Visibility = Visibility.Visible;
            Help.Visibility = Visibility.Collapsed;
            Help.hideHelpLink.Visibility = Visibility.Collapsed;
            Help.helpTitle.Visibility = Visibility.Collapsed;
            Help.helpDescription.Background = Brushes.Transparent;
            Help.bdr.BorderBrush = Brushes.Red;
            Help.helpContent.Background = Brushes.Transparent;
        }

        /// <summary>
        /// Opens the help panel. The inner margin's right offset becomes 0 to make room, the
        /// panel's title and link show, and it gets white backgrounds and a gray border.
        /// </summary>
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            WidgetGroupInner.Margin = new Thickness(0, 5, 0, 0);
            Help.Margin = new Thickness(0, 5, -10, 0);
            Help.Visibility = Visibility.Visible;
            btnHelp.Visibility = Visibility.Collapsed;
            Help.hideHelpLink.Visibility = Visibility.Visible;
            Help.helpTitle.Visibility = Visibility.Visible;
            Help.helpDescription.Background = Brushes.White;
            Help.bdr.BorderBrush = Brushes.Gray;
            Help.helpContent.Background = Brushes.White;
        }

        /// <summary>
        /// Public entry that opens the help panel in the same state as btnHelp_Click, for callers
        /// without a click.
        /// </summary>
        public void ShowHelpWindow()
        {
            WidgetGroupInner.Margin = new Thickness(0, 5, 0, 0);
            Help.Margin = new Thickness(0, 5, -10, 0);
            Help.Visibility = Visibility.Visible;
            btnHelp.Visibility = Visibility.Collapsed;
            Help.hideHelpLink.Visibility = Visibility.Visible;
            Help.helpTitle.Visibility = Visibility.Visible;
            Help.helpDescription.Background = Brushes.White;
            Help.bdr.BorderBrush = Brushes.Gray;
            Help.helpContent.Background = Brushes.White;
        }
        #endregion

        /// <summary>
        /// Toggles the dashboard between normal and maximized layouts through the parent view.
        /// IsMaximized is read from the top grid before MinimizeMaximizeWidget runs, with the
        /// mapping opposite to IsWidgetMaximized: a visible grid here gives true.
        /// </summary>
        private void btnMinMax_Click(object sender, RoutedEventArgs e)
        {
            var region = (Context.Device as IDeviceUI)._regionManager.Regions["DeviceRegion"];
            string DeviceViewName = Context.Device.DataSource.Identity.UID.ToString();
            // A direct cast. If the view is not registered, parentView is null and the click
            // does nothing, as in IsWidgetMaximized, which also checks for null.
            DeviceDashboardView parentView = (DeviceDashboardView)region.GetView(DeviceViewName + "DeviceBasePanel");
            if (parentView == null)
                return;

            IsMaximized = parentView.GrdTopWidget.Visibility == Visibility.Visible ? true : false;
            SetMinMaxBtnToolTip();

            parentView.MinimizeMaximizeWidget();
        }

        #endregion


        #region Methods
        /// <summary>
        /// FindResource throws if the key is missing. A resource that is not a Style sets Style to
        /// null through the 'as' cast.
        /// </summary>
        public void SetWidgetGroupStyle(string StyleName)
        {
            WidgetGroup.Style = FindResource(StyleName) as Style;
        }



        /// <summary>
        /// Passes device, definition, context and DeviceWidget to the navigation control before its
        /// Initialize, and shows it only when the header is enabled. Header text and the bold style
        /// apply only when there is no context menu. Without a header, the group box loses its
        /// margin, effect and header style.
        /// </summary>
        private void ShowHeader()
        {

            navigationControl.Device = Context.Device;
            navigationControl.WidgetDefinition = Definition as WidgetDefinition;
            navigationControl.Context = Context;
            navigationControl.DeviceWidget = DeviceWidget;
            navigationControl.Initialize();

            navigationControl.Visibility = WidgetDefinition.ShowHeader ? Visibility.Visible : Visibility.Collapsed;
            if (WidgetDefinition.ShowHeader && string.IsNullOrWhiteSpace(WidgetDefinition.ContextMenu))
            {
                WidgetGroup.Header = Context.ResourceProvider.GetString(WidgetDefinition.Label);
                WidgetGroup.Style = FindResource("GroupBoxBoldStyle") as Style;

            }

            if (!WidgetDefinition.ShowHeader)
            {
                // A missing resource here is logged and swallowed. The margin and effect changes
                // made before FindResource stay in place.
                try
                {
                    WidgetGroup.Margin = new Thickness(-2, -2, -2, -2);
                    WidgetGroup.Effect = null;
                    WidgetGroup.Style = FindResource("gpStylewithoutHeader") as Style;
                }
                catch (Exception ex)
                {
                    log.Error<Exception>("Exception Captured", ex);
                }
            }
        }


        /// <summary>
        /// Sets the header from a resource key. Off the UI thread, it re-invokes itself
        /// synchronously through the Dispatcher. The same header condition as ShowHeader applies,
        /// so otherwise the call does nothing.
        /// </summary>
        public void SetHeaderLabel(string Label)
        {
            if (!Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new WidgetHeaderLabelDelegate(this.SetHeaderLabel), Label);
            }
            else
            {
                if (WidgetDefinition.ShowHeader && string.IsNullOrWhiteSpace(WidgetDefinition.ContextMenu))
                {
                    WidgetGroup.Header = Context.ResourceProvider.GetString(Label);
                    OnPropertyChanged("WidgetHeader");
                }
            }
        }

        /// <summary>
        /// Same as SetHeaderLabel, but Label is used as literal header text with no resource
        /// lookup.
        /// </summary>
        public void SetHeader(string Label)
        {
            if (!Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new WidgetHeaderDelegate(this.SetHeader), Label);
            }
            else
            {
                if (WidgetDefinition.ShowHeader && string.IsNullOrWhiteSpace(WidgetDefinition.ContextMenu))
                {
                    WidgetGroup.Header = Label;
                    OnPropertyChanged("WidgetHeader");
                }
            }
        }

        public override void OnCultureChanged(string culture)
        {
        }


        public override bool EnableCloseWidget
        {
            get {
                var st1 = this.FindResource("GroupBoxBoldStyle");
                return true;
            }
            set
            {
                log.Info("By backend it sets the requested value");
            }
        }


        #endregion
        /// <summary>
        /// Delegates used for Dispatcher.Invoke re-entry of SetHeader and SetHeaderLabel. Both take
        /// the label as their single argument.
        /// </summary>
        private delegate void WidgetHeaderDelegate(string Label);
        private delegate void WidgetHeaderLabelDelegate(string Label);


        /// <summary>
        /// Asks the base class to close this device widget.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            OnRequestCloseDeviceWidget();
        }

        /// <summary>
        /// Hidden, rather than Collapsed, keeps the close button's space in the layout when
        /// ShowClose is false.
        /// </summary>
        private void CloseButton_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as System.Windows.Controls.Button).Visibility = WidgetDefinition.ShowClose ? Visibility.Visible : Visibility.Hidden;
        }

        #region IDisposable Members

        /// <summary>
        /// When disposing, it unhooks Unloaded and WidgetClosed, disposes the layout content built
        /// by BuildLayout, clears the help panel, and disposes and clears the definition. It then
        /// removes the language and help handlers and calls base.Dispose last.
        /// </summary>
        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                this.Unloaded -= Widget_Unloaded;
                WidgetClosed -= this.Widget_WidgetClosed;
                if (WidgetGroupInner != null)
                {
                    if (WidgetGroupInner.Content != null)
                    {
                        // Only content that implements IProLinkControl is disposed. Other content
                        // types are left alone.
                        IProLinkControl control = WidgetGroupInner.Content as IProLinkControl;
                        if (control != null)
                        {
                            ((IDisposable)control).Dispose();
                            control = null;
                        }
                    }
                }
                if (Help != null)
                {
                    if (Help.Content != null)
                    {
                        Help.Content = null;
                        Help = null;
                    }
                }
                // Clearing WidgetDefinition sets the base Definition to null, so later reads of
                // WidgetDefinition return null.
                if (WidgetDefinition != null)
                {
                    WidgetDefinition.Dispose();
                    WidgetDefinition = null;
                }
                // Removing the language handler again is harmless if Widget_WidgetClosed already
                // removed it.
                if (Context != null)
                {
                    if (Context.ResourceProvider != null)
                    {
                        Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
                    }
                }
                if (DeviceWidget != null)
                {
                    DeviceWidget.HelpTextChanged -= DeviceWidget_HelpTextChanged;
                    DeviceWidget.HelpLabelChanged -= DeviceWidget_HelpLabelChanged;
                }

            }
            base.Dispose(isDisposable);
        }
        #endregion
    }
}
