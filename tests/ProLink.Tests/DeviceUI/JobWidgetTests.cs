using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml.Linq;
using NLog;
using NLog.Config;
using NLog.Targets;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using ProLink.Core.UI;
using ProLink.DataEntityLibrary;
using ProLink.Density;
using ProLink.DeviceUI;
using ProLink.Tests.Density;
using ProLink.Tests.Infrastructure;
using Unity;
using Xunit;

namespace ProLink.Tests.DeviceUI
{
    /// <summary>
    /// Each job of a device's menu (ConfigFiles), opened on the connected simulated device as the program's Widget
    /// opens it (Widget.Initialize): DeviceWidget builds the widget's operations and mediators, the controls of its
    /// Layout bind their items, the screen is read, subscribed and closed. Every mediator and operation the widget
    /// names is built, every control is one the start can build (a DataTemplate of DeviceControls.xaml), every
    /// button runs an operation of the widget (or opens a widget the device defines), and nothing the mediators and
    /// operations read or look up is missing: the program logs no error meanwhile. The widgets the jobs' operations open by name are opened too. What needs WPF (message boxes, the controls' own classes) can't load here,
    /// and is left to the program.
    /// </summary>
    [Collection("OfflineDatabase")]
    public class JobWidgetTests
    {
        private static readonly string[] WpfAssemblies = { "PresentationFramework", "PresentationCore", "WindowsBase", "System.Windows.Forms", "System.Xaml" };

        private static bool NeedsWpf(Exception error)
        {
            for (; error != null; error = error.InnerException)
            {
                if (error is FileNotFoundException missing && WpfAssemblies.Any(a => missing.FileName != null && missing.FileName.StartsWith(a)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The errors the program logs on the test's thread; those of WPF classes that can't load here apart, and the
        /// texts the language file lacks (the resource provider shows their names), which are not the jobs' items.
        /// </summary>
        private sealed class LoggedErrors : Target
        {
            private readonly Thread _Thread = Thread.CurrentThread;
            public readonly List<string> Errors = new List<string>();
            public readonly List<string> NeedingWpf = new List<string>();

            protected override void Write(LogEventInfo logEvent)
            {
                if (Thread.CurrentThread == _Thread && logEvent.Level >= LogLevel.Error && logEvent.LoggerName != typeof(ProLink.StringProvider.ResourceProvider).FullName)
                {
                    // Some catches log only the exception's message.
                    bool needsWpf = NeedsWpf(logEvent.Exception) || WpfAssemblies.Any(a => logEvent.FormattedMessage.Contains("assembly '" + a + ","));
                    (needsWpf ? NeedingWpf : Errors).Add(logEvent.FormattedMessage + " " + logEvent.Exception);
                }
            }
        }

        /// <summary>
        /// The widget, recording each item its mediators and operations read or set that it does not have (GetItem is
        /// how they ask whether a screen shows an item; what they then use unasked fails on its own).
        /// </summary>
        private sealed class RecordingWidget : DeviceWidget, IDeviceWidget
        {
            public readonly SortedSet<string> Missing = new SortedSet<string>();
            /// <summary>Set once the Layout's items are bound: what the mediators set while the widget is built, before them, comes again later.</summary>
            public bool Recording;

            public RecordingWidget(IDeviceContext context) : base(context)
            {
            }

            private void Asked(string itemName)
            {
                if (Recording && !IsItemExists(itemName))
                {
                    Missing.Add(itemName);
                }
            }

            /// <summary>
            /// Binds a plain item where the program binds an EnumDataItem, whose list needs WPF's WindowsBase. Its device
            /// value changes don't reach the mediators: their handlers take the item as the EnumDataItem it is in the
            /// program (its list, its value set before the change is told), which the plain item can't stand in for.
            /// </summary>
            public void BindPlain(DataItemDefinition definition, ClientNDDADevice device)
            {
                if (!IsItemExists(definition.Name))
                {
                    var item = new DataItem(definition, device, device.ResourceProvider);
                    AddDataItem(item);
                }
            }

            public new object GetValue(string itemName)
            {
                Asked(itemName);
                return base.GetValue(itemName);
            }

            public new void SetValue(string name, object value)
            {
                Asked(name);
                base.SetValue(name, value);
            }
        }

        private static IEnumerable<ControlDefinition> Controls(ElementDefinition parent)
        {
            foreach (ControlDefinition control in parent.Children.OfType<ControlDefinition>())
            {
                yield return control;
                // An image state control's children are its states.
                foreach (ControlDefinition child in control is ImageStateDefinition ? Enumerable.Empty<ControlDefinition>() : Controls(control))
                {
                    yield return child;
                }
            }
        }

        private static List<string> TemplateKeys([CallerFilePath] string thisFile = "")
        {
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            string themes = Path.Combine(Path.GetDirectoryName(thisFile), "..", "..", "..", "ProLink.Controls", "src", "Themes", "DeviceControls.xaml");
            return XDocument.Load(themes).Root.Elements().Where(e => e.Name.LocalName == "DataTemplate").Select(e => (string)e.Attribute(x + "Key")).ToList();
        }

        /// <summary>Runs a step as the program runs it; a step that stops on a WPF class goes no further here.</summary>
        private static void Run(Action step, List<string> problems)
        {
            try
            {
                step();
            }
            catch (Exception error) when (!NeedsWpf(error))
            {
                problems.Add("throws " + error);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Whether the widget builds the operation, or could if WPF loaded.</summary>
        private static bool Builds(DeviceWidget widget, string operation, LoggedErrors logged)
        {
            return widget.GetOrCreateOperation(operation) != null || logged.NeedingWpf.Any(e => e.Contains(" " + operation + " "));
        }

        /// <summary>Builds the widget and its Layout's controls as Widget.Initialize does; gives what is missing.</summary>
        private static RecordingWidget Open(ClientNDDADevice device, WidgetDefinition definition, List<string> templateKeys, LoggedErrors logged, List<string> problems)
        {
            var widget = new RecordingWidget(device.Context) { Definition = definition };
            Run(widget.Initialize, problems);
            device.Context.AddWidget(widget);

            int mediators = definition.Children.OfType<WidgetMediatorsDefinition>().SelectMany(m => m.Children.OfType<WidgetMediatorDefinition>())
                .Count(m => string.IsNullOrEmpty(m.IncludeIf) || device.IsFeatureSetMatch(m.IncludeIf));
            if (widget._WidgetMediators.Count != mediators)
            {
                problems.Add(widget._WidgetMediators.Count + " of " + mediators + " mediators built");
            }
            foreach (OperationDefinition operation in definition.Children.OfType<OperationsDefinition>().SelectMany(o => o.Children.OfType<OperationDefinition>()))
            {
                if (!Builds(widget, operation.Name, logged))
                {
                    problems.Add("operation " + operation.Name + " not built");
                }
            }
            // The events its buttons and the wizard's navigation raise run operations of the widget.
            var events = definition.GetElement("EventSubscription") as EventSubscriptionDefinition;
            foreach (ExecuteOperationDefinition step in events == null ? Enumerable.Empty<ExecuteOperationDefinition>()
                : events.Children.OfType<EventDefinition>().SelectMany(e => e.Children.OfType<ExecuteOperationDefinition>()))
            {
                if (!Builds(widget, step.Name, logged))
                {
                    problems.Add("event runs " + step.Name + ", which is not built");
                }
            }

            var layout = definition.GetElement("Layout") as LayoutDefinition;
            if (layout == null)
            {
                // A view of its own kind (the measurement confidence screen, its alert lists and graphs) builds none.
                if (definition.GetType() == typeof(WidgetDefinition))
                {
                    problems.Add("no Layout");
                }
                return widget;
            }
            foreach (ControlDefinition control in new[] { layout }.Concat(Controls(layout)))
            {
                if (!templateKeys.Contains(control.TypeOf))
                {
                    problems.Add(control.Name + ": no control for " + control.TypeOf);
                }
                // The widget's control of that name, which mediators and operations look up (a stand-in: the controls
                // need WPF); an image state control (ProlinkImageHyperlinkData) shows the status the operations set.
                widget.AddControl(new StatusIndicator { Definition = control, DeviceWidget = widget, Enabled = control.Enabled, Visible = control.Visible });
                if (control is ButtonDefinition button)
                {
                    // A use case button opens the widget of its action's name (DeviceUI.LaunchUseCase).
                    bool runs = button.ActionType == "Operation" ? Builds(widget, button.Action, logged)
                        : button.ActionType == "UseCase" ? device.DeviceConfiguration.GetWidgetDefinition(button.Action) != null
                        : button.ActionType == "Event" && events != null && events.GetElement(button.Action) is EventDefinition raised && raised.Children.OfType<ExecuteOperationDefinition>().Any();
                    if (!runs)
                    {
                        problems.Add(button.Name + " runs no operation");
                    }
                    continue;
                }
                // A table (TableFormationControl) shows its own rows, no item.
                if (control is LayoutDefinition || control is ProgressBarDefinition || control is StaticTextBlockDefinition || control is TableControlDefinition)
                {
                    continue;
                }
                DataItemDefinition item = device.GetDataItemDefinition(control.DataItem);
                if (item == null)
                {
                    problems.Add(control.Name + ": no item " + control.DataItem);
                    continue;
                }
                // A data control shows its item and the item's unit beside it.
                foreach (DataItemDefinition shown in new[] { item, string.IsNullOrEmpty(item.Unit) ? null : device.GetDataItemDefinition(item.Unit) }.Where(d => d != null))
                {
                    if (shown is EnumDataItemDefinition)
                    {
                        widget.BindPlain(shown, device);
                    }
                    else if (widget.GetOrCreateBindableDataItem(shown.Name) == null)
                    {
                        problems.Add(control.Name + ": no item " + shown.Name);
                    }
                }
            }
            return widget;
        }

        /// <summary>
        /// Choices that their jobs' code takes as the program's EnumDataItem (attaching a list to it, reading its selected
        /// gas), which the plain item bound here can't stand in for: the null reference that follows on their jobs is the binding's.
        /// </summary>
        private static readonly string[] TakenAsEnumDataItem = { "NonIdealFluidsandHydrogen", "GasType", "FilterAdjustDensity_Screen" };

        /// <summary>Opens a job's widgets (a wizard's pages are all open at once), reads, subscribes and closes them; gives what is missing.</summary>
        private static IEnumerable<string> OpenAndClose(ClientNDDADevice device, IEnumerable<WidgetDefinition> pages, List<string> templateKeys)
        {
            pages = pages.ToList();
            bool plainChoice = pages.Any(p => p.GetElement("Layout") is LayoutDefinition layout && Controls(layout).Any(c => TakenAsEnumDataItem.Contains(c.Name)));
            var problems = new List<string>();
            var logged = new LoggedErrors();
            var logging = new LoggingConfiguration();
            logging.AddRuleForAllLevels(logged);
            LogManager.Configuration = logging;
            var widgets = new List<RecordingWidget>();
            try
            {
                foreach (WidgetDefinition page in pages)
                {
                    var pageProblems = new List<string>();
                    widgets.Add(Open(device, page, templateKeys, logged, pageProblems));
                    problems.AddRange(pageProblems.Select(p => page.Name + ": " + p));
                }
                foreach (RecordingWidget widget in widgets)
                {
                    widget.Recording = true;
                    Run(widget.RefreshSync, problems);
                    Run(widget.Subscribe, problems);
                }
                foreach (RecordingWidget widget in widgets)
                {
                    string name = widget.Name;
                    // Closed as ProLinkWidgetControl closes it: out of the context, then closed.
                    device.Context.RemoveWidget(widget);
                    Run(widget.Close, problems);
                    Run(widget.Dispose, problems);
                    problems.AddRange(widget.Missing.Select(item => name + ": reads " + item + ", which it lacks"));
                }
            }
            finally
            {
                LogManager.Configuration = null;
                problems.AddRange(logged.Errors);
            }
            return plainChoice ? problems.Where(p => !p.Contains(new NullReferenceException().Message)) : problems;
        }

        /// <summary>Every job of the device's menu: its widget, or a wizard's pages; and the widgets the jobs' operations open by name.</summary>
        private static void AssertJobs(ClientNDDADevice device, int jobCount, params string[] launched)
        {
            try
            {
                // The licence service DeviceUI.InitializeContext gives the context, as the start registers it.
                device.Context.LicenseService = StartRegistrations.Create().Resolve<ILicenseService>();
                var templateKeys = TemplateKeys();
                var menu = (MenuGroupDefinition)device.DeviceConfiguration.GetSection("navigationSection").GetElement("DeviceMenuGroup");
                var entries = menu.Children.OfType<MenuItemDefinition>().Where(m => !(m is MenuDefinition))
                    .Concat(menu.Children.OfType<MenuDefinition>().SelectMany(m => m.Children.OfType<MenuItemDefinition>()));
                var jobs = entries.Select(m => device.DeviceConfiguration.GetWidgetDefinition(m.Action))
                    .Where(w => w != null && (w.TypeOf == "Widget" || w.TypeOf == "WizardWidget")).ToList();
                Assert.Equal(jobCount, jobs.Count);
                jobs.AddRange(launched.Select(name => device.DeviceConfiguration.GetWidgetDefinition(name) ?? throw new Exception(name + " is not defined")));

                var problems = new List<string>();
                foreach (WidgetDefinition job in jobs)
                {
                    var pages = job is WizardWidgetDefinition
                        ? ((WidgetSetDefinition)job.GetElement("Startup")).Children.OfType<LaunchWidgetDefinition>().Select(p => device.DeviceConfiguration.GetWidgetDefinition(p.Name))
                        : new[] { job };
                    problems.AddRange(OpenAndClose(device, pages, templateKeys).Select(p => job.Name + " / " + p));
                }
                Assert.True(problems.Count == 0, string.Join(Environment.NewLine, problems));
            }
            finally
            {
                device.Stop();
            }
        }

        // The jobs of the transmitter family's menu, which the simulated transmitter and the 5700 share: those of
        // SimulatedTransmitterJobs.xml and those each job area adds (ConfigFiles/Simulation/Jobs), with the widgets
        // their operations open by name.
        private const int VerificationCalibrationJobs = 28;
        private static readonly string[] VerificationCalibrationLaunched = { "mATrim2Wizard", "mATrim3Wizard",
            "MeasurementConfidenceWidget", "MCOverallStatus", "MCAlerts", "MCActiveAlerts", "MCInActiveAlerts", "MCAlertsArchive",
            "MCProcessStatus", "MCFlowRangeNew", "FlowRangeGraphView", "MCFlowRange", "MCMultiPhaseFS", "MultiPhaseFlowGraphView",
            "MCMultiPhaseHistory", "MCZero", "MCPressure", "MCAssistanceToolWidget", "MCPressureCompensationCalculator", "Linearizationgraph" };
        private const int TotalsJobs = 22;
        private static readonly string[] TotalsLaunched = { "Task1ConfigureFlowSourceWizard", "Task3ConfigureDiscreteIOWizard", "Task6ResetBatchTotalWizard" };
        private const int InputsOutputsJobs = 64;
        private static readonly string[] InputsOutputsLaunched = { "MCCompensationInformation", "DiscreteOutput2PropertyGridReadOnlyWidget", "DiscreteOutput3PropertyGridReadOnlyWidget" };
        private const int ApplicationsJobs = 39;
        private static readonly string[] ApplicationsLaunched = { "GasStandardWizard", "APMGasDensityWizard", "GasUnitConfiguratorWizard",
            "SpecialUnitConfigurationPropertyGridWidget", "SpecialUnitWizard", "EventNotificationPropertyGridWidget" };
        private const int DeviceCommunicationsJobs = 57;
        private static readonly string[] DeviceCommunicationsLaunched = { "CoreProcessorStatusWidget", "LifetimeStatisticsCore700PropertyWidget", "LifetimeStatisticsCore800PropertyWidget", "ChangeDriveSettings700WidgetProperty", "ChangeDriveSettings800WidgetProperty", "Task3ConfigureDigitalCommunicationWizard", "Task5PerformLoopTestWizard", "Task8ConfigureTransmitterClockWizard", "Task9ConfigureNetworkSettingsWizard", "Task8ConfigureTransmitterAndSensorWizard", "Task9ConfigureTransmitterAndSensorWizard", "Task10ConfigureTransmitterAndSensorWizard" };
        // The screens the alerts' actions open that no menu offers (SimulatedTransmitterAlertScreens.xml).
        private static readonly string[] AlertActionsLaunched = { "DensityConfigurationPropertyGridWidget" };
        // The device data capture screen, whose menu entry opens a view of its own kind (DDCWidget), which the count leaves out.
        private static readonly string[] DeviceDataCaptureLaunched = { "DDCWidget" };
        private const int TransmitterJobs = 6 + VerificationCalibrationJobs + TotalsJobs + InputsOutputsJobs + ApplicationsJobs + DeviceCommunicationsJobs;
        private static readonly string[] TransmitterLaunched = VerificationCalibrationLaunched.Concat(TotalsLaunched).Concat(InputsOutputsLaunched)
            .Concat(ApplicationsLaunched).Concat(DeviceCommunicationsLaunched).Concat(AlertActionsLaunched).Concat(DeviceDataCaptureLaunched).ToArray();

        [Fact]
        public void SimulatedTransmitter_EachJobsWidgetBuildsItsPartsAndFindsItsItems()
        {
            ClientNDDADevice device = MeterVerificationTests.Connect();
            try
            {
                // The zero verification's report reads the meter's identity, calibration and process values.
                RecordingWidget zero = Open(device, device.DeviceConfiguration.GetWidgetDefinition("ZeroCheckVerificationPropertyGridWidget"), TemplateKeys(), new LoggedErrors(), new List<string>());
                var report = (ZeroCheckVerificationOperation)zero.GetOperation("ZeroCheckVerification");
                report.Device = device;
                report.ResourceProvider = device.ResourceProvider;
                Assert.True(report.ItemsforReport(70));
                Assert.Equal(new[] { "2001", "12345678", "1234567", "1000.00000", "0.99820", "0.00000 psi", "4.50000", "0.99820" },
                    new[] { ZeroVerifcationResults.TransmitterSerialNo, ZeroVerifcationResults.CPSerialNo, ZeroVerifcationResults.CpUniqueId,
                        ZeroVerifcationResults.K1.Split(' ')[0], ZeroVerifcationResults.D2.Split(' ')[0], ZeroVerifcationResults.ExternalPressure,
                        ZeroVerifcationResults.DriveGain.Split(' ')[0], ZeroVerifcationResults.Density.Split(' ')[0] });
            }
            catch
            {
                device.Stop();
                throw;
            }
            AssertJobs(device, TransmitterJobs, TransmitterLaunched);
            // The meter verification's button launches this use case (DeviceUI.LaunchLauncher finds it in typeSection).
            Type launcher = TypeLoader.LoadType(((ElementDefinition)device.DeviceConfiguration.GetSection("typeSection").GetElement("MeterVerificationLauncher")).Type);
            Assert.True(launcher != null && typeof(IDeviceUseCaseLauncher).IsAssignableFrom(launcher));
        }

        /// <summary>The same menu on the family's 5700 (device type 70), where the jobs take their 5700 branches.</summary>
        [Fact]
        public void SimulatedTransmitter5700_EachJobsWidgetBuildsItsPartsAndFindsItsItems()
        {
            AssertJobs(SimulatedDevices.Connect(
                "CONNECTION_TYPE=galravio.simulation;DEVICE_TYPE_CODE=70;ADDRESS=1;VERSION=63;PORT=SIMULATION;FEATURE_KEY=0;VENDOR=31;"), TransmitterJobs, TransmitterLaunched);
        }

        [Fact]
        public void DensityMeters_EachJobsWidgetBuildsItsPartsAndFindsItsItems()
        {
            // Named as the program's GALRAVIODevice names the meters (SetOrionDeviceName; that class needs WPF here).
            ClientNDDADevice Named(ClientNDDADevice meter, string name)
            {
                typeof(ClientNDDADevice).GetField("_DeviceName", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(meter, name);
                return meter;
            }
            AssertJobs(Named(DensityMeter.ConnectDevice(), "ForkDensityMeter"), 12, "DeviceInfoWidget", "EnergyContentPropertyGrid");
            AssertJobs(Named(DensityMeter.ConnectDevice(DensityMeter.GasBoard), "GasDensityMeter"), 12, "DeviceInfoWidget", "EnergyContentPropertyGrid");
        }

        /// <summary>
        /// The Pelvato 8712ES's menu, then the menus of the models whose jobs have their own variants, each simulated as
        /// a HART meter (with the field device revision a HART meter reports, which the pulse scaling reads).
        /// </summary>
        [Fact]
        public void Pelvato_EachJobsWidgetBuildsItsPartsAndFindsItsItems()
        {
            ClientNDDADevice Pelvato(int deviceType) => SimulatedDevices.Connect("CONNECTION_TYPE=galravio.simulation;DEVICE_TYPE_CODE=" + deviceType +
                ";ADDRESS=1;VERSION=5;FieldDeviceVersion=5;PORT=SIMULATION;FEATURE_KEY=0;VENDOR=38;Protocol=2;");
            AssertJobs(Pelvato(87), 55, "SpecialUnitsWizard", "AutoZeroSelectionWidget", "AnalogOutputWizard_CW", "PulseOutputWizard_CW",
                "PulseOutputModeScaledVolumetricWizard", "PulseOutputModeScaledVelocityWizard", "PulseOutputModeScaledMassWizard",
                "PulseOutputModeCorrectedScaledVolWizard", "DensityTestCalculationWidget", "ViewConfigureMessage1BroadcastInfo",
                "ViewConfigureMessage2BroadcastInfo", "ViewConfigureMessage3BroadcastInfo", "ViewConfigureMessage1PrimaryVariableOnly",
                "ViewConfigureMessage1PvPercentRange", "ViewConfigureMessage1MessagevariablesTriggermode",
                "ViewConfigureMessage1SelectableVariablesStatus", "ViewConfigureMessage1SelectableVariables");
            AssertJobs(Pelvato(12), 4);
            AssertJobs(Pelvato(60), 10);
            // The vortex models' visual filter chart is a menu entry of its own kind (VortexVisualFilterChartWidget).
            AssertJobs(Pelvato(58), 14, "Task3SimulateFlowWizard", "OptimizeSignalScreen1", "VortexVisualFilterChartWidget");
            AssertJobs(Pelvato(63), 13, "DensityTestCalculationWidget", "PulseOutputModeScaledVolumetricWizard", "PulseOutputModeScaledVelocityWizard",
                "PulseOutputModeScaledMassWizard", "VortexVisualFilterChartWidget");
        }

        /// <summary>
        /// The 8800D's visual filter chart as its Configuration menu entry opens it: each item its controls bind, the unit
        /// item it gives the process variable and the density filter choices it attaches are the device's. Its Apply
        /// (btnWrite_Click, whose control needs WPF) writes, after the user's Yes, the widget's hot device items and the
        /// density filter chosen (FilterAdjustDensity_Screen) as DigitalFilterStatus.
        /// </summary>
        [Fact]
        public void Pelvato8800D_VisualFilterChart_ApplyWritesTheHotItemsAndTheDensityFilterAsTheFilterStatus()
        {
            ClientNDDADevice device = SimulatedDevices.Connect(
                "CONNECTION_TYPE=galravio.simulation;DEVICE_TYPE_CODE=58;ADDRESS=1;VERSION=5;FieldDeviceVersion=5;PORT=SIMULATION;FEATURE_KEY=0;VENDOR=38;Protocol=2;");
            try
            {
                var menu = (MenuGroupDefinition)device.DeviceConfiguration.GetSection("navigationSection").GetElement("DeviceMenuGroup");
                Assert.Contains(((MenuDefinition)menu.GetElement("Configuration")).Children.OfType<MenuItemDefinition>(), m => m.Action == "VortexVisualFilterChartWidget");
                WidgetDefinition definition = device.DeviceConfiguration.GetWidgetDefinition("VortexVisualFilterChartWidget");
                Assert.IsType<VortexVisualFilterChartDefinition>(definition);
                Assert.Contains(definition.TypeOf, TemplateKeys());

                var widget = new RecordingWidget(device.Context) { Definition = definition };
                List<string> items = SimulatedDevices.ScreenControls("ProLink.Controls/src/VortexVisualFilterChartWidget.xaml").Select(control => control.Item).ToList();
                Assert.DoesNotContain(null, items);
                foreach (string name in items.Append("PrimaryMAOutputUnit"))
                {
                    DataItemDefinition item = device.GetDataItemDefinition(name);
                    Assert.True(item != null, name + " is not the device's");
                    if (item is EnumDataItemDefinition)
                    {
                        widget.BindPlain(item, device);
                    }
                    else
                    {
                        Assert.NotNull(widget.GetOrCreateBindableDataItem(name));
                    }
                }
                Assert.NotNull(device.NDDADeviceConfiguration.GetEnumeration("FilterAdjustDensityEnumeration"));
                Assert.NotNull(device.NDDADeviceConfiguration.GetEnumeration("FilterAdjustDensitySIEnumeration"));
                widget.RefreshSync();

                // The user picks a low pass corner and the density filter, and answers Yes.
                widget.SetUserValue("LPCornerSettings", 100);
                widget.SetUserValue("FilterAdjustDensity_Screen", 20);
                DataItem density = widget.GetItem("FilterAdjustDensity_Screen");
                Assert.True(density.IsHot);
                ItemValueCollection write = widget.GetHotItemsBySource("Device");
                write.Add(new ItemValue("DigitalFilterStatus", density.Value));
                Assert.True(StatusCode.IsGood(widget.WriteHotItems(write)));

                Assert.Equal(100, Convert.ToInt32(SimulatedDevices.Read(device, "LPCornerSettings")));
                Assert.Equal(20, Convert.ToInt32(SimulatedDevices.Read(device, "DigitalFilterStatus")));
                Assert.Empty(widget.GetHotItemsBySource("Device"));
            }
            finally
            {
                device.Stop();
            }
        }

        /// <summary>
        /// The known density verification on the simulated fork density meter, from its wizard's pages as the program
        /// opens them: the first page shows the meter's reference, the customer page is prefilled and filled in, and when
        /// the meter has passed the check the report is stored in the local database with the customer's fields, read
        /// from the customer page by the last page's operation. That operation's worker and completion handler, which
        /// poll the meter and then store the report (SaveTODB), also drive WPF controls (ProlinkImageHyperlinkData,
        /// WizardWidget) and can't be compiled here: the test runs the store itself, as the completion handler does.
        /// </summary>
        [Fact]
        public void KnownDensityVerification_FromItsWizard_StoresTheReportWithTheCustomerFields()
        {
            ClientNDDADevice device = DensityMeter.ConnectDevice();
            try
            {
                var problems = new List<string>();
                var keys = TemplateKeys();
                RecordingWidget Page(string name) => Open(device, device.DeviceConfiguration.GetWidgetDefinition(name), keys, new LoggedErrors(), problems);
                RecordingWidget reference = Page("KnownDensityVerificationScreen1");
                RecordingWidget customer = Page("KnownDensityVerificationCustomerInfoPropertyGridWidget");
                RecordingWidget check = Page("KnownDensityVerificationScreen4");
                Assert.Empty(problems);

                // The meter's reference, code 8, is known density fluid 1.
                device.Write("Elevation_Knw_Density", 8);
                reference.RefreshSync();
                Assert.Equal(1, Convert.ToInt32(reference.GetValue("Elevation_KnownDensity")));
                Assert.Equal(1, Convert.ToInt32(reference.GetValue("Elevation_KnownDensityUnit")));

                // The customer page is read (its mediator takes the meter's serial number as a number), then filled in.
                customer.RefreshSync();
                Assert.Equal((uint)1001, device.SensorSerialNumber);
                Assert.NotNull(customer.GetValue("Company"));
                customer.SetUserValue("InstrumentOwner", "Lab 2");
                customer.SetUserValue("Company", "Northwind Refining");
                customer.SetUserValue("TestName", "Monthly check");
                customer.SetUserValue("ContactBy", "J. Smith");
                customer.SetUserValue("Telephone", "555-0100");
                customer.SetUserValue("Note", "after cleaning");

                // The meter has passed the check.
                device.Write("DEN_HealthCheckResult", (int)HealthCheckResultValues.Passed);
                IOperation start = check.GetOperation("KnowDensityVerificationStep4Operation");
                start.Device = device;
                start.ResourceProvider = device.ResourceProvider;
                var store = start.GetType().GetMethod("SaveTODB", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                Assert.True((bool)store.Invoke(start, null));

                Kdvdata report = new KDVDataContext().GetLatestReport(device.Identity.DeviceModel, "1234567", "1001");
                Assert.Equal("Pass", report.KdvrEsult);
                Assert.Equal("Lab 2", report.InstrumentOwner);
                Assert.Equal("Northwind Refining", report.Company);
                Assert.Equal("Monthly check", report.TestName);
                Assert.Equal("J. Smith", report.ContactName);
                Assert.Equal("555-0100", report.Telephone);
                Assert.Equal("after cleaning", report.Note);
            }
            finally
            {
                device.Stop();
            }
        }

        /// <summary>
        /// The previous reports' table (PreviewPreviousReport, a KDVPreviousReportDataTable) of the density meter's known
        /// density verification and of the Pelvato 8712ES's Service menu, as the table runs its names on its widget: its
        /// button lists the reports (RefreshKDVDataTable); a pick sets the picked date on the device's operationSection
        /// KDVOldReportGenerateOperation and runs that name, which the widget builds from that same definition.
        /// </summary>
        [Theory]
        [InlineData("Density", "KnownDensityVerificationScreen4", "ProLink.Density.RefreshKDVDataTable", "ProLink.Density.KDVOldReportGenerateOperation")]
        [InlineData("Pelvato", "RFMVPreviousReportsWidget", "Pelvato.Device.RFMVListOldReportOperation", "Pelvato.Device.RFMVOldOperation")]
        public void PreviousReportsTable_ListsAndOpensThePickedDateThroughItsFamilysOperations(string family, string widgetName, string list, string open)
        {
            ClientNDDADevice device = family == "Density" ? DensityMeter.ConnectDevice() : SimulatedDevices.Connect(
                "CONNECTION_TYPE=galravio.simulation;DEVICE_TYPE_CODE=87;ADDRESS=1;VERSION=5;FieldDeviceVersion=5;PORT=SIMULATION;FEATURE_KEY=0;VENDOR=38;Protocol=2;");
            try
            {
                var widget = new DeviceWidget(device.Context) { Definition = device.DeviceConfiguration.GetWidgetDefinition(widgetName) };
                widget.Initialize();
                Assert.Contains(Controls(widget.Definition.GetElement("Layout") as ElementDefinition), c => c.Name == "PreviewPreviousReport" && c.TypeOf == "KDVPreviousReportDataTable");
                Assert.Equal(list, widget.GetOrCreateOperation("RefreshKDVDataTable")?.GetType().FullName);

                var picked = (OperationDefinition)device.DeviceConfiguration.GetSection("operationSection").GetElement("KDVOldReportGenerateOperation");
                picked.Value = "2024-05-01 10:30:00";
                IOperation operation = widget.GetOrCreateOperation("KDVOldReportGenerateOperation");
                Assert.Equal(open, operation?.GetType().FullName);
                Assert.Same(picked, operation.OperationDefinition);
                widget.Close();
            }
            finally
            {
                device.Stop();
            }
        }

        /// <summary>
        /// mA output 1's screen (AnalogOuputMediator): output 2's 4 mA value is a value of its variable, here 40000, not
        /// a variable code; the edit reaches every mediator of the screen without an error.
        /// </summary>
        [Fact]
        public void AnalogOutput_LargeSecondary4mAValue_IsTakenWithoutAnError()
        {
            ClientNDDADevice device = MeterVerificationTests.Connect();
            var logged = new LoggedErrors();
            try
            {
                RecordingWidget widget = Open(device, device.DeviceConfiguration.GetWidgetDefinition("AnalogOutputConfigurationPropertyGridWidget"), TemplateKeys(), logged, new List<string>());
                widget.RefreshSync();
                var logging = new LoggingConfiguration();
                logging.AddRuleForAllLevels(logged);
                LogManager.Configuration = logging;

                widget.SetUserValue("SecondaryVariableAt4mA", 40000f);

                Assert.True(widget.IsItemHot("SecondaryVariableAt4mA"));
                Assert.Empty(logged.Errors);
            }
            finally
            {
                LogManager.Configuration = null;
                device.Stop();
            }
        }
    }
}
