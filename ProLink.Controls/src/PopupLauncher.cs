/*
 * Opens device widgets as WPF popup windows and keeps at most one registered window per widget
 * name; asking for a name that is already open only brings that window to the front. Each launch
 * builds a ProLinkDeviceWidgetWindow from the injected container and event aggregator. It gives
 * the window the device context and the widget definition read from the device configuration, then
 * sizes it, titles it and shows it as modal or modeless, as that definition says. When a window
 * closes, its name leaves the dictionary and one language-change subscription is dropped, so the
 * name can be launched again. Context, Container and EventAggregator are set from outside and must
 * be in place before Launch; Dispose disposes any registered windows that are disposable and
 * clears those references.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Microsoft.Practices.Composite.Events;
using Unity;
using NLog;
using ProLink.Core;
using ProLink.Core.UI;
using System.Windows;

namespace ProLink.Controls
{
    /// <summary>
    /// Tracks open popups by widget name. _ProLinkWindow holds the window made by the most recent
    /// launch that passed the duplicate check, and the language handler works only on that window.
    /// </summary>
    public class PopupLauncher : IWidgetLauncher, IDisposable
    {
        /// <summary>
        /// The logger
        /// </summary>
        private readonly static Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The popup window
        /// </summary>
        private ProLinkDeviceWidgetWindow _ProLinkWindow;

        /// <summary>
        /// The popup dictionary
        /// </summary>
        private readonly Dictionary<string, ProLinkDeviceWidgetWindow> PopupDictionary = new Dictionary<string, ProLinkDeviceWidgetWindow>();

        /// <summary>
        /// Once past the duplicate check, Launch reads this for the language subscription, the
        /// device name, the widget definition and the resource strings, so it must not be null by
        /// then.
        /// </summary>
        public IDeviceContext Context { get; set; }

        /// <summary>
        /// Handed unchanged, with EventAggregator, to each new window's constructor; the launcher
        /// resolves nothing from it itself.
        /// </summary>
        public IUnityContainer Container { get; set; }

        public IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// Launches the specified widget.
        /// </summary>
        /// <param name="widgetName">Name of the widget.</param>
        public void Launch(string widgetName)
        {

            // The widget name acts as a single-instance key. The entry is added before the window
            // is shown and removed only in the Closed handler, so a second request for the same
            // name only activates the window, even while a modal window for it is still open.
            if (PopupDictionary.ContainsKey(widgetName))
            {
                ProLinkDeviceWidgetWindow iWindow = PopupDictionary[widgetName];
                if (iWindow != null)
                {
                    iWindow.Activate();
                }
                return;
            }

            // One subscription is added per window created. The Closed handler and Dispose each
            // remove one subscription per window, which keeps the count matched to the registered
            // windows.
            this.Context.ResourceProvider.LanguageChanged += new LanguageChangedDelegate(ResourceProvider_LanguageChanged);

            this._ProLinkWindow = new ProLinkDeviceWidgetWindow(this.Container, this.EventAggregator);
            PopupDictionary[widgetName] = this._ProLinkWindow;
            this._ProLinkWindow.Context = this.Context;
            // This sets the default: every widget not changed further down gets a fixed-size
            // window. LogSessionWidget starts as minimizable and is changed again in the next
            // block.
            if (widgetName == "LogSessionWidget")
            {
                this._ProLinkWindow.ResizeMode = ResizeMode.CanMinimize;
            }
            else
            {
                this._ProLinkWindow.ResizeMode = ResizeMode.NoResize;
            }

            // These four widgets grow to fit their content. For LogSessionWidget the nested block
            // replaces that with a resizable, manually sized window that is capped at the primary
            // screen size.
            if (widgetName == "LogSessionWidget"
                || widgetName == "TrendWidget"
                || widgetName == "CompareTrendsWidget"
                || widgetName == "MarineBunkerMonitorWidget")
                {
                    this._ProLinkWindow.SizeToContent = SizeToContent.WidthAndHeight;

                    if (widgetName == "LogSessionWidget")
                    {
                        this._ProLinkWindow.ResizeMode = ResizeMode.CanResize;
                        this._ProLinkWindow.MaxWidth = SystemParameters.PrimaryScreenWidth;
                        this._ProLinkWindow.MaxHeight = SystemParameters.PrimaryScreenHeight;
                        this._ProLinkWindow.SizeToContent = SizeToContent.Manual;
                        // On a 1920×1080 primary screen this gives 1920×0.67 = 1286.4 wide by
                        // 1080×0.83 = 896.4 high, in device-independent units.
                        this._ProLinkWindow.Width = SystemParameters.PrimaryScreenWidth * 0.67;
                        this._ProLinkWindow.Height = SystemParameters.PrimaryScreenHeight * 0.83;
                    }
                }

                // DDCWidget switches off content sizing and opens at a fixed 900 × 670, keeping
                // the default NoResize.
                if (widgetName == "DDCWidget")
                {
                    this._ProLinkWindow.SizeToContent = System.Windows.SizeToContent.Manual;
                    this._ProLinkWindow.Height = 670;
                    this._ProLinkWindow.Width = 900d;
                }

                this._ProLinkWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                // The definition must be set before the title, which localizes its Label, and
                // before the modal check at the end; if the lookup returned null, reading Label
                // would throw.
                this._ProLinkWindow.WidgetDefinition = this.Context.Device.DeviceConfiguration.GetWidgetDefinition(widgetName);

                // Devices with type code 24 get a four-part title: the device name; a localized
                // sensor label ("Sensor1" when the identity's sensorIndex is "0", otherwise
                // "Sensor2"); the trimmed SensorType_Str16 value read from the device; and the
                // localized widget label. The cast requires Context.Device to be a Device
                // instance.
                if (((Device)Context.Device).Identity.DeviceTypeCode == 24)
                {
                    string strPopUp = string.Empty;
                    // Get the sense type and update the popup title
                    string strSensorType = string.Empty;
                    strPopUp = ((Device)Context.Device).Identity.sensorIndex == "0" ? "Sensor1" : "Sensor2";
                    strSensorType = Context.Device.ReadValue<string>("SensorType_Str16");
                    this._ProLinkWindow.Title = this.Context.Device.DisplayName + " - " + this.Context.ResourceProvider.GetString(strPopUp) + " - " + strSensorType.Trim()
                    + " - " + this.Context.ResourceProvider.GetString(this._ProLinkWindow.WidgetDefinition.Label);
                }
                else
                {
                    // Other devices get "DisplayName - Label" with spaces around the dash, whereas
                    // the overload and the language handler write the dash without spaces.
                    this._ProLinkWindow.Title = this.Context.Device.DisplayName + " - " + this.Context.ResourceProvider.GetString(this._ProLinkWindow.WidgetDefinition.Label);
                }
                // This is hooked before Show or ShowDialog, so the dictionary entry and
                // subscription are released on close, including when a modal window closes before
                // ShowDialog returns.
                this._ProLinkWindow.Closed += new EventHandler(_ProLinkWindow_Closed);

                #region File Explorer

                // The blocks below are separate checks on exact names. Each overrides the defaults
                // set above and may replace the title built above; File Explorer's title is only
                // the localized "FileExplorer" string, read through
                // Context.Device.ResourceProvider.
                if (widgetName == "ProLinkFileTransferView")
                {
                    this._ProLinkWindow.SizeToContent = System.Windows.SizeToContent.Manual;
                    this._ProLinkWindow.Title = Context.Device.ResourceProvider.GetString("FileExplorer");
                    this._ProLinkWindow.MinHeight = 700;
                    this._ProLinkWindow.MinWidth = 950;
                    this._ProLinkWindow.Height = 700d;
                    this._ProLinkWindow.Width = 950d;
                    this._ProLinkWindow.ResizeMode = ResizeMode.CanResize;
                }
                #endregion

                #region Alert History

                // Alert history keeps the device name in its title and opens at 800 × 560, with
                // minimums equal to that size.
                if (widgetName == "AlertHistoryWidget")
                {
                    this._ProLinkWindow.SizeToContent = System.Windows.SizeToContent.Manual;
                    this._ProLinkWindow.Title = this.Context.Device.DisplayName + " - " + this.Context.ResourceProvider.GetString("AlertHistory");
                    this._ProLinkWindow.MinHeight = 560;
                    this._ProLinkWindow.MinWidth = 800;
                    this._ProLinkWindow.Height = 560;
                    this._ProLinkWindow.Width = 800;
                    this._ProLinkWindow.ResizeMode = ResizeMode.NoResize;

                }
                #endregion

                // ZeroLogWidget opens at 920 × 620 and is the only widget here that gets a resize
                // grip.
                if (widgetName == "ZeroLogWidget")
                {
                    this._ProLinkWindow.SizeToContent = SizeToContent.Manual;
                    this._ProLinkWindow.Height = 620;
                    this._ProLinkWindow.Width = 920d;
                    this._ProLinkWindow.ResizeMode = ResizeMode.CanResizeWithGrip;
                }
                #region GSV /MCSMVHistoryScreen

                // MCSMVHistoryWidget gets 450 × 500 and keeps the default NoResize.
                if (widgetName == "MCSMVHistoryWidget")
                {
                    this._ProLinkWindow.SizeToContent = SizeToContent.Manual;
                    this._ProLinkWindow.Height = 500d;
                    this._ProLinkWindow.Width = 450d;
                }
                #endregion

                // The baseline wizard opens at 850 × 700 with a fixed ARGB background parsed by
                // BrushConverter; the same colour string recurs in several blocks below and in the
                // overload.
                if (widgetName == "MeterVerificationBaselineWizard")
                {
                    this._ProLinkWindow.SizeToContent = SizeToContent.Manual;
                    this._ProLinkWindow.Title = Context.Device.ResourceProvider.GetString("SMVBaseline");
                    this._ProLinkWindow.MinHeight = 600;
                    this._ProLinkWindow.MinWidth = 750;
                    this._ProLinkWindow.Height = 700;
                    this._ProLinkWindow.Width = 850;
                    this._ProLinkWindow.ResizeMode = ResizeMode.NoResize;
                    this._ProLinkWindow.Background = new BrushConverter().ConvertFromString("#FFE9E6CE") as SolidColorBrush;
                }
                
         
                #region Field Reference Point Wizard

                // This uses the same layout as the baseline wizard; only the title resource key
                // differs.
                if (widgetName == "MVFieldReferencePointWizard")
                {
                    this._ProLinkWindow.SizeToContent = SizeToContent.Manual;
                    this._ProLinkWindow.Title = Context.Device.ResourceProvider.GetString("SMVFieldReferencePoint");
                    this._ProLinkWindow.MinHeight = 600;
                    this._ProLinkWindow.MinWidth = 750;
                    this._ProLinkWindow.Height = 700;
                    this._ProLinkWindow.Width = 850;
                    this._ProLinkWindow.ResizeMode = ResizeMode.NoResize;
                    this._ProLinkWindow.Background = new BrushConverter().ConvertFromString("#FFE9E6CE") as SolidColorBrush;
                }
                #endregion

                #region New Coil Detection Validation

                // Opens at exactly its minimum size, 750 × 600, and cannot be resized.
                if (widgetName == "NewCoreDetectWizard")
                {
                    this._ProLinkWindow.SizeToContent = System.Windows.SizeToContent.Manual;
                    this._ProLinkWindow.Title = Context.Device.ResourceProvider.GetString("NewCoreDetectWizard");
                    this._ProLinkWindow.MinHeight = 600;
                    this._ProLinkWindow.MinWidth = 750;
                    this._ProLinkWindow.Height = 600;
                    this._ProLinkWindow.Width = 750d;
                    this._ProLinkWindow.ResizeMode = ResizeMode.NoResize;
                    this._ProLinkWindow.Background = new BrushConverter().ConvertFromString("#FFE9E6CE") as SolidColorBrush;
                }
                #endregion
                #region Vortex Verification
                // Resizable with manual sizing but no explicit size, so the window's own default
                // size applies.
                if (widgetName == "VortexVisualFilterChartWidget")
                {
                    this._ProLinkWindow.ResizeMode = ResizeMode.CanResize;
                    this._ProLinkWindow.SizeToContent = SizeToContent.Manual;
                }
                #endregion

                #region Meter Compensation - Easy Set Up

                // A 620 × 110 strip; ResizeMode is set to NoResize twice, with the same result.
                if (widgetName == "MCAssistance")
                {
                    this._ProLinkWindow.ResizeMode = ResizeMode.NoResize;
                    this._ProLinkWindow.SizeToContent = System.Windows.SizeToContent.Manual;
                    this._ProLinkWindow.ResizeMode = System.Windows.ResizeMode.NoResize;
                    this._ProLinkWindow.Height = 110d;
                    this._ProLinkWindow.Width = 620d;
                    this._ProLinkWindow.Background = new BrushConverter().ConvertFromString("#FFE9E6CE") as SolidColorBrush;
                }
                #endregion

               #region Verification Tool Window
                // Fixed at 840 × 414, with its maximum limited to the primary screen size.
                if (widgetName == "MCAssistanceToolWidget")
                {
                    this._ProLinkWindow.Title = Context.Device.ResourceProvider.GetString("ToolsAssistance");
                    this._ProLinkWindow.ResizeMode = ResizeMode.NoResize;
                    this._ProLinkWindow.MaxWidth = SystemParameters.PrimaryScreenWidth;
                    this._ProLinkWindow.MaxHeight = SystemParameters.PrimaryScreenHeight;
                    this._ProLinkWindow.SizeToContent = System.Windows.SizeToContent.Manual;
                    this._ProLinkWindow.Width = 840;
                    this._ProLinkWindow.Height = 414;
                }
                #endregion
                #region Meter Compensation Scheduler
                // The scheduler's title comes from the "MVSchedulerWidget" resource key; it opens
                // at a fixed 700 × 330.
                if (widgetName == "MCSchedulerWidget")
                {
                    this._ProLinkWindow.Title = Context.Device.ResourceProvider.GetString("MVSchedulerWidget");
                    this._ProLinkWindow.ResizeMode = ResizeMode.NoResize;
                    this._ProLinkWindow.SizeToContent = System.Windows.SizeToContent.Manual;
                    this._ProLinkWindow.Height = 330;
                    this._ProLinkWindow.Width = 700;
                    this._ProLinkWindow.Background = new BrushConverter().ConvertFromString("#FFE9E6CE") as SolidColorBrush;
                }
                #endregion

                #region Meter Verification Graphs

                // All three graph views get the same setup: resizable, height 470, minimum width
                // 500, and no explicit width.
                if (widgetName == "ZeroValidationGraphView")
                {
                    this._ProLinkWindow.ResizeMode = ResizeMode.CanResize;
                    this._ProLinkWindow.SizeToContent = System.Windows.SizeToContent.Manual;
                    this._ProLinkWindow.Height = 470;
                    this._ProLinkWindow.MinWidth = 500;

                }
                if (widgetName == "MVgraph")
                {
                    this._ProLinkWindow.ResizeMode = ResizeMode.CanResize;
                    this._ProLinkWindow.SizeToContent = System.Windows.SizeToContent.Manual;
                    this._ProLinkWindow.Height = 470;
                    this._ProLinkWindow.MinWidth = 500;

                }
                if (widgetName == "Linearizationgraph")
                {
                    this._ProLinkWindow.ResizeMode = ResizeMode.CanResize;
                    this._ProLinkWindow.SizeToContent = System.Windows.SizeToContent.Manual;
                    this._ProLinkWindow.Height = 470;
                    this._ProLinkWindow.MinWidth = 500;

                }
                #endregion

                #region Meter Compensation Tool Window

                // The three compensation windows are fixed-size: 550 × 200, 550 × 260 and 430 ×
                // 150, each with its own title key.
                if (widgetName == "MCCompensation")
                {
                    this._ProLinkWindow.Title = Context.Device.ResourceProvider.GetString("ToolsCompensation");
                    this._ProLinkWindow.ResizeMode = ResizeMode.NoResize;
                    this._ProLinkWindow.SizeToContent = SizeToContent.Manual;
                    this._ProLinkWindow.Height = 200;
                    this._ProLinkWindow.Width = 550d;
                }
               
                if (widgetName == "MCPressureCompensationCalculator")
                {
                    this._ProLinkWindow.Title = Context.Device.ResourceProvider.GetString("MCPressureCompensationCalculator");
                    this._ProLinkWindow.ResizeMode = ResizeMode.NoResize;
                    this._ProLinkWindow.SizeToContent = SizeToContent.Manual;
                    this._ProLinkWindow.Height = 260;
                    this._ProLinkWindow.Width = 550d;
                }
                if (widgetName == "MCCompensationInformation")
                {
                    this._ProLinkWindow.Title = Context.Device.ResourceProvider.GetString("MoreInfo");
                    this._ProLinkWindow.ResizeMode = ResizeMode.NoResize;
                    this._ProLinkWindow.SizeToContent = SizeToContent.Manual;
                    this._ProLinkWindow.Height = 150;
                    this._ProLinkWindow.Width = 430d;
                }
                #endregion

                #region Meter Configuration Tools
                // The configuration tool opens at 695 × 470 and keeps the default NoResize and the
                // general title.
                if (widgetName == "MCConfigToolWidget")
                {
                    this._ProLinkWindow.SizeToContent = System.Windows.SizeToContent.Manual;
                    this._ProLinkWindow.Height = 470;
                    this._ProLinkWindow.Width = 695;
                }
                #endregion

            // IsModalDialog chooses between ShowDialog, which blocks this call until the window
            // closes, and Show, which returns at once. Exceptions raised while showing are logged
            // and not rethrown.
            if (this._ProLinkWindow.WidgetDefinition.IsModalDialog)
                    {
                        try
                        {
                            this._ProLinkWindow.ShowDialog();
                        }
                        catch (Exception ex)
                        {
                            log.Error("Exception opening model ", ex);
                        }
                    }
                    else
                    {

                        try
                        {
                            this._ProLinkWindow.Show();
                        }
                        catch (Exception ex)
                        {
                            log.Error("Exception opening popup", ex);
                        }
                    }
        
        }

        // Overloaded method for Launch Pop up
        public void Launch(string widgetName, WidgetDefinition widgetDefinition)
        {

            // Same single-instance check as the other overload: an open name is only activated.
            if (PopupDictionary.ContainsKey(widgetName))
            {
                ProLinkDeviceWidgetWindow iWindow = PopupDictionary[widgetName];
                if (iWindow != null)
                {
                    iWindow.Activate();
                }
                return;
            }

            this.Context.ResourceProvider.LanguageChanged += new LanguageChangedDelegate(ResourceProvider_LanguageChanged);

            this._ProLinkWindow = new ProLinkDeviceWidgetWindow(this.Container, this.EventAggregator);
            PopupDictionary[widgetName] = this._ProLinkWindow;
            this._ProLinkWindow.Context = this.Context;
            this._ProLinkWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The window's definition is still looked up by name in the device configuration. The
            // widgetDefinition argument only controls the margin layout below and the title set
            // there.
            this._ProLinkWindow.WidgetDefinition = this.Context.Device.DeviceConfiguration.GetWidgetDefinition(widgetName);

            // The dash here has no spaces, the same form the language handler writes.
            this._ProLinkWindow.Title = this.Context.Device.DisplayName + "-" + this.Context.ResourceProvider.GetString(this._ProLinkWindow.WidgetDefinition.Label);
            this._ProLinkWindow.Closed += new EventHandler(_ProLinkWindow_Closed);


            #region Meter Compensation - Easy Set Up

            // Without a definition or a margin the layout below is skipped.
            if (widgetDefinition != null && widgetDefinition.Margin != null && widgetDefinition.IsLoadWidgetFromPopUp)
            {
                string[] MarginPoint = widgetDefinition.Margin.Split(',');
                this._ProLinkWindow.Margin = new Thickness(Convert.ToDouble(MarginPoint[0]), Convert.ToDouble(MarginPoint[1]), Convert.ToDouble(MarginPoint[2]), Convert.ToDouble(MarginPoint[3]));
                this._ProLinkWindow.SizeToContent = System.Windows.SizeToContent.Manual;
                // This replaces the device-prefixed title with the localized label of the passed
                // definition alone.
                this._ProLinkWindow.Title = Context.Device.ResourceProvider.GetString(widgetDefinition.Label);
                this._ProLinkWindow.MinHeight = 600;
                this._ProLinkWindow.MinWidth = 750;
                this._ProLinkWindow.Height = 600;
                this._ProLinkWindow.Width = 750d;
                this._ProLinkWindow.ResizeMode = ResizeMode.NoResize;
                this._ProLinkWindow.Background = new BrushConverter().ConvertFromString("#FFE9E6CE") as SolidColorBrush;
            }

            #endregion
            // Same show logic as the first overload: modal or modeless by the looked-up
            // definition, with errors logged.
            if (this._ProLinkWindow.WidgetDefinition.IsModalDialog)
            {
                try
                {
                    this._ProLinkWindow.ShowDialog();
                }
                catch (Exception ex)
                {
                    log.Error("Exception opening model ", ex);
                }
            }
            else
            {

                try
                {
                    this._ProLinkWindow.Show();
                }
                catch (Exception ex)
                {
                    log.Error("Exception opening popup", ex);
                }
            }

        }


        /// <summary>
        /// Handles the LanguageChanged event of the ResourceProvider control.
        /// </summary>
        /// <param name="culture">The culture.</param>
        private void ResourceProvider_LanguageChanged(string culture)
        {
            // Runs once for each live subscription and retitles only the latest window. It writes
            // the short "Name-Label" form, which also replaces any custom title given to that
            // window at launch.
            this._ProLinkWindow.Title = this.Context.Device.DisplayName + "-" + this.Context.ResourceProvider.GetString(this._ProLinkWindow.WidgetDefinition.Label);
        }

        /// <summary>
        /// Handles the Closed event of the _ProLinkWindow control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void _ProLinkWindow_Closed(object sender, EventArgs e)
        {
            // If the sender is not found, name stays null and nothing is removed.
            string name = null;
            if (this.Context != null && this.Context.ResourceProvider != null)
            {
                // Removing a delegate with -= takes away one matching subscription, so each close
                // undoes one launch's subscription.
                this.Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
            }
            // The dictionary is keyed by name, so the closed window is found by comparing
            // references. The loop breaks before Remove runs, because changing the dictionary
            // during the foreach would throw InvalidOperationException.
            foreach (KeyValuePair<string, ProLinkDeviceWidgetWindow> popup in PopupDictionary)
            {
                if (popup.Value == sender)
                {
                    name = popup.Key;
                    break;
                }
            }
            // Removing the entry frees the name, so the next Launch for it creates a new window.
            if (name != null && PopupDictionary.ContainsKey(name))
            {
                PopupDictionary.Remove(name);
            }
        }

        /// <summary>
        /// Removes the specified widget.
        /// </summary>
        /// <param name="widgetName">Name of the widget.</param>
        public void Remove(string widgetName)
        {
        }

        /// <summary>
        /// Removes all.
        /// </summary>
        public void RemoveAll()
        {
        }

        /// <summary>
        /// Standard dispose pattern: the managed cleanup runs through Dispose(true), and
        /// finalization is suppressed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (PopupDictionary != null)
                {
                    foreach (var entry in PopupDictionary)
                    {
                        if (entry.Value != null)
                        {
                            // Only windows that implement IDisposable are disposed; no other
                            // window is closed or touched here.
                            var disposableWindow = entry.Value as IDisposable;
                            if (disposableWindow != null)
                            {
                                disposableWindow.Dispose();
                            }
                        }
                    }
                }

                // One language subscription remains for each window still registered.
                if (this.Context != null && this.Context.ResourceProvider != null && PopupDictionary != null)
                {
                    // The loop runs once per registered window: with three windows still
                    // registered, three removals are made.
                    for (int i = 0; i < PopupDictionary.Count; i++)
                    {
                        this.Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
                    }
                }

                // After these references are cleared, a Launch for a new name would fail on the
                // null Context; only an activate of a still-registered name returns before Context
                // is read.
                this._ProLinkWindow = null;
                Context = null;
                Container = null;
                EventAggregator = null;
            }
        }
    }
}
