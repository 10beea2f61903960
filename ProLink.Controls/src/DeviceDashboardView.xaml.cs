/*
 * Hosts a device dashboard as a user control that sends named widgets to five placeholders: top,
 * bottom, side, bottom-most and a popup launcher, each looked up by a target string. The injecting
 * constructor stores the container, the event aggregator and the device, sizes the grids from the
 * device type code and the "IsOffline" feature, and then calls Init. Init gives the container and
 * aggregator to every placeholder and fills the lookup. The expected order is construction, then
 * SetDeviceContext, then Initialize and LoadWidget, because the last two read Context. Dispose
 * disposes every placeholder and drops the lookup.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Unity;
using Microsoft.Practices.Composite.Events;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.Core.Client;
using System.Windows;
using NLog;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for DeviceMainView.xaml
    /// </summary>
    public partial class DeviceDashboardView : UserControl, IDisposable
    {
        #region Data
        
        public IDeviceContext Context { get; set; }

        public IUnityContainer Container { get; set; }

        public IEventAggregator EventAggregator { get; set; }

        public IDeviceUI UseCaseController { get; set; }
        /// <summary>
        /// Set only by the injecting constructor, which reads it right away for the type code and
        /// feature checks, so a null device there throws before Init runs.
        /// </summary>
        public ClientNDDADevice _device;
        private static NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        DeviceMainViewModel _DeviceDashboardModel;

        #endregion

        #region Dictionary for WidgetPlaceHolder
        /// <summary>
        /// The keys are the target strings that LoadWidget accepts; the "TopWidget" and
        /// "SideWidget" keys are the same strings that MinimizeMaximizeWidget compares against
        /// widget definitions.
        /// </summary>
        private Dictionary<string, IWidgetLauncher> WidgetPlaceHolderDictionary = new Dictionary<string, IWidgetLauncher>();
        private PopupLauncher _PopupLauncher = new PopupLauncher();
        #endregion  
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public DeviceDashboardView()
        {
            InitializeComponent();
            Init();
        }
        /// <summary>
        /// Constructor invoked from controller to pass unity container and eventaggregator.
        /// </summary>
        /// <param name="unityContainer">Unity container</param>
        /// <param name="eventAggregator">IEventAggregator</param>


        public DeviceDashboardView(IUnityContainer unityContainer, IEventAggregator eventAggregator, ClientNDDADevice Device)
        {
            // InitializeComponent must run first so the named grids such as GrdTopWidget exist
            // before their sizes are set below.
            InitializeComponent();

            Container = unityContainer;
            EventAggregator = eventAggregator;
            _device = Device;

            // For type codes 30 or 7 on a device that is not offline, the top widget is held
            // between 200 and 300 wide and between 190 and 290 high; other codes keep the XAML
            // sizes.
            if (_device.Identity.DeviceTypeCode == 30 ||_device.Identity.DeviceTypeCode == 7)
            {
                if (! _device.IsFeatureEnabled("IsOffline"))
                {
                    GrdTopWidget.MinWidth = 200;
                    GrdTopWidget.MinHeight = 190;
                    GrdTopWidget.MaxWidth = 300;
                    GrdTopWidget.MaxHeight = 290;
                }
            }
          

            // Type code 65 gets the same size limits, but only when "FrequencyInputOnly" is
            // enabled and the device is not offline; an exception here is logged so construction
            // can carry on.
            if (_device.Identity.DeviceTypeCode == 65 && _device.IsFeatureEnabled("FrequencyInputOnly"))
            {
                try
                {
                    if (!_device.IsFeatureEnabled("IsOffline"))
                    {
                        GrdTopWidget.MinWidth = 200;
                        GrdTopWidget.MinHeight = 190;
                        GrdTopWidget.MaxWidth = 300;
                        GrdTopWidget.MaxHeight = 290;
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            }


            // An offline device gets a fixed bottom-most width of 400, whatever its type code.
            if (_device.IsFeatureEnabled("IsOffline"))
            {
                GrdBottomMostWidget.Width = Convert.ToDouble(400);
            }
            // Init runs after the fields are assigned so the placeholders receive the real
            // container and aggregator, not nulls.
            Init();

        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Toggles the top grid and the side panel together; for example, if the top grid is
        /// Visible, both become Collapsed and the widgets aimed at those two areas pause their
        /// subscriptions. A second call makes them visible again and resumes the subscriptions.
        /// Needs Context to be set.
        /// </summary>
        public void MinimizeMaximizeWidget()
        {
            Visibility vlevel = GrdTopWidget.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            GrdTopWidget.Visibility = vlevel;
            SidePanelArea.Visibility = vlevel;
            foreach (var widget in Context.WidgetCollection)
            {
                // Only top and side widgets are paused; bottom and popup widgets keep their
                // subscriptions because their areas stay visible.
                if (widget.Definition.Target.Equals("TopWidget") || widget.Definition.Target.Equals("SideWidget"))
                {
                    if (vlevel == Visibility.Collapsed)
                    {
                        widget.PauseSubscription();
                    }
                    else
                    {
                        widget.ResumeSubscription();
                    }
                }
            }
        }

        #endregion

        #region Private Methods
        private void Init()
        {
            _PopupLauncher.Container = Container;
            _PopupLauncher.EventAggregator = EventAggregator;

            TopWidgetHolder.Container = Container;
            TopWidgetHolder.EventAggregator = EventAggregator;

            BottomWidgetHolder.Container = Container;
            BottomWidgetHolder.EventAggregator = EventAggregator;

            SideWidgetHolder.Container = Container;
            SideWidgetHolder.EventAggregator = EventAggregator;



            BottomMostWidgetHolder.Container = Container;
            BottomMostWidgetHolder.EventAggregator = EventAggregator;

            // The indexer overwrites an existing key, so a repeated Init replaces the entries
            // instead of throwing on duplicates.
            WidgetPlaceHolderDictionary["TopWidget"] = TopWidgetHolder;
            WidgetPlaceHolderDictionary["BottomWidget"] = BottomWidgetHolder;
            WidgetPlaceHolderDictionary["SideWidget"] = SideWidgetHolder;
            WidgetPlaceHolderDictionary["BottomMostWidget"] = BottomMostWidgetHolder;
            WidgetPlaceHolderDictionary["Popup"] = _PopupLauncher;

        }
        /// <summary>
        /// Must be called before LoadWidget, Initialize or MinimizeMaximizeWidget, all of which
        /// read Context; it gives the same context to every placeholder and to the popup launcher.
        /// </summary>
        public void SetDeviceContext(IDeviceContext context)
        {
            Context = context;
            TopWidgetHolder.Context = context;
            BottomWidgetHolder.Context = context;
            SideWidgetHolder.Context = context;
            BottomMostWidgetHolder.Context = context;
            _PopupLauncher.Context = context;
        }

        public void LoadWidget(string target, string widgetName, WidgetDefinition widgetDefinition)
        {
            // The bottom placeholder's top margin is 10 when the device is online and 2 when it is
            // offline; the bottom margin is 10 either way.
            if (!Context.Device.IsFeatureEnabled("IsOffline"))
            {
                BottomWidgetHolder.Margin = new Thickness(0, 10, 0, 10);
            }
            else
            {
                BottomWidgetHolder.Margin = new Thickness(0, 2, 0, 10);
            }
          
            // An unknown target, such as "Footer", is ignored without logging, and the widget is
            // not launched.
            if (WidgetPlaceHolderDictionary.ContainsKey(target))
            {
                IWidgetLauncher widget = WidgetPlaceHolderDictionary[target];
                if (widget != null)
                {
                    widget.Launch(widgetName);
                    log.Debug("DeviceMainView:: LoadWidget: Widget added to placeholder" + widgetName);
                }

            }
        }

        public void Initialize()
        {
            // Each call builds a new view model and rebinds DataContext, so bindings in the XAML
            // follow the latest Context.
            _DeviceDashboardModel = new DeviceMainViewModel();
            _DeviceDashboardModel.Context = Context;
            _DeviceDashboardModel.Initialize();
            this.DataContext = _DeviceDashboardModel;
        }


       
        #endregion
        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// A second Dispose does nothing, because the lookup is set to null after the first pass.
        /// Any exception from a launcher is caught and logged with its message, so Dispose does not
        /// throw.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                try
                {
                    if (WidgetPlaceHolderDictionary != null)
                    {
                        foreach (var item in WidgetPlaceHolderDictionary.Values)
                        {
                            item.Dispose();
                        }

                        WidgetPlaceHolderDictionary.Clear();
                        WidgetPlaceHolderDictionary = null;
                    }
                }
                catch (Exception ex)
                {
                    log.Error(String.Format("DeviceDashboardView :: Dispose() : Error occurred while disposing the WidgetPlaceHolder."
                                            + "Exception : {0}", ex.Message));
                }




            }
        }
        #endregion
    }
}
