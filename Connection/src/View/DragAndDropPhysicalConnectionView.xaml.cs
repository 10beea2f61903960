/*
 * Builds a wizard page that shows devices, converters and computer ports as three columns of
 * controls drawing on one shared canvas. The constructor stores the configuration and services,
 * then fills the columns when a configuration is given. Devices and converters come from
 * configuration sections; ports come from the live port status list. Converter and port controls
 * receive the same UI helper and wizard view model. Labels are localized once the page has loaded.
 * When the canvas size changes, the scroll area is resized by fixed steps that depend on the new
 * size.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using Unity;
using Microsoft.Practices.Composite.Events;
using Section = ProLink.Core.Configuration.Section;

namespace Connection.View
{
    /// <summary>
    /// Interaction logic for DragAndDropPhysicalConnectionView.xaml
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
      Justification = "Will refactor when GC decisions finalized.")]
    public partial class DragAndDropPhysicalConnectionView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Load failures in this view are logged here instead of being thrown to the caller.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(DragAndDropPhysicalConnectionView));

        /// <summary>
        /// Configuration holding the devices, converters and ports
        /// </summary>
        public ProLink.Core.Configuration.Configuration configuration = null;

        /// <summary>
        /// Helper for getting the status of the Comm Ports
        /// </summary>
        private PortStatusFinder portStatusFinder = new PortStatusFinder();

        /// <summary>
        /// UIHelper for Recogning the Activated Comm Port
        /// </summary>
        public UIHelperForGuidedConnection UIHelper;

        /// <summary>
        /// Container for this View
        /// </summary>
        public IUnityContainer _Container;

        private IEventAggregator _EventAggregator;

        /// <summary>
        /// ResourceProvider for Localization
        /// </summary>
        private IResourceProvider resourceProvider;

          /// <summary>
        /// Parent view
        /// </summary>
        private IGuidedConnection _ParentView;

        /// <summary>
        /// Guided connection wizard view model
        /// </summary>
        private GuidedConnectionViewModel guidedConnectionWizardViewModel = null;

        /// <summary>
        /// List of all the available Port Status
        /// </summary>
        private PortStatusList portStatusList;

        /// <summary>
        /// Initializes a new instance of the DragAndDropPhysicalConnectionView class.
        /// </summary>
        public DragAndDropPhysicalConnectionView(ProLink.Core.Configuration.Configuration Configuration, IUnityContainer Container, IEventAggregator eventAggregator, GuidedConnectionViewModel _guidedConnectionWizardViewModel, IGuidedConnection _parentView)
        {
            // InitializeComponent must run first, because it creates gCanvas and the column grids
            // used below.
            InitializeComponent();
            this.configuration = Configuration;
            this._ParentView = _parentView;
            this._Container = Container;      
            this._EventAggregator = eventAggregator;            
            // Label text is set on Loaded, once the named text elements are ready to display.
            this.Loaded += new RoutedEventHandler(DragAndDropPhysicalConnectionView_Loaded);
            UIHelper = new UIHelperForGuidedConnection();
            // The helper needs the canvas before it is handed to the converter and port controls.
            UIHelper.CanvasContainer = gCanvas;
            this.guidedConnectionWizardViewModel = _guidedConnectionWizardViewModel;
            if (configuration != null)
            {
                InitilizeControls();
            }
            if (Container != null)
            {
                // Used by the Loaded handler; without a container the labels keep their markup
                // text.
                resourceProvider = Container.Resolve<IResourceProvider>();

            }

        }

        void DragAndDropPhysicalConnectionView_Loaded(object sender, RoutedEventArgs e)
        {
            if (resourceProvider != null)
            {
                step1.Text = resourceProvider.GetString("DeviceToConverterInstruction");
                step2.Text = resourceProvider.GetString("ConverterToComPortInstruction");
                step3.Text = resourceProvider.GetString("ClickNextInstruction");
                lblHeader.Content = resourceProvider.GetString("PhysicalConnection");
                lblDevices.Text = resourceProvider.GetString("Devices");
                lblConverters.Text = resourceProvider.GetString("Converters");
                lblPorts.Text = resourceProvider.GetString("COMPorts");
            }
        }

        /// <summary>
        /// Initilize Controls from Config file
        /// </summary>
        private void InitilizeControls()
        {
            // The transmitter and converter loaders catch their own errors, but the port loader
            // does not. A port failure is logged here, and the columns already filled remain.
            try
            {
                LoadTransmitters();
                LoadConverters();
                LoadCommPorts();

            }
            catch (Exception ex)
            {
                log.Error("Unable to load the PhysiaclConnectionView controls", ex);

            }
        }

        /// <summary>
        /// Load the Trasmitters from config file
        /// </summary>
        private void LoadTransmitters()
        {
            // A missing section makes the cast below null, and reading Children then throws. That
            // is logged by the catch below, and no devices are shown.
            Section DeviceSection = configuration.GetSection("deviceInformationSection");
            try
            {
                foreach (ProLink.Core.Configuration.IConfigurationElement cfgElement in (DeviceSection as ProLink.Core.Configuration.ConfigurationElement).Children)
                {
                    // An element of any other type throws here, which ends the loop; controls
                    // already added stay in the grid.
                    DeviceCategoryDefinition transmitter = (DeviceCategoryDefinition)cfgElement;
                   
                    Transmitters objTransmitter = new Transmitters();
                    objTransmitter.PointContainer = grdDevices;
                    objTransmitter.CanvasContainer = gCanvas;
                    objTransmitter.Tag = transmitter.Name;
                    objTransmitter.Name = "usr" + transmitter.Name;
                    objTransmitter.Container =_Container;
                    // An image failure is logged for that item only, and the control is still
                    // added.
                    try
                    {
                        objTransmitter.SetNameAndImage(transmitter.Name, transmitter.ImagePath);
                    }
                    catch (Exception ex)
                    {
                        log.Error("Not able to load default image", ex);
                    }
                   
                    grdDevices.Children.Add(objTransmitter);
                }
            }
            catch (Exception ex)
            {
                log.Error("unable to load the trasmitter: ", ex);
            }
        }

        /// <summary>
        /// Load the Converters from config file.
        /// </summary>
        private void LoadConverters()
        {
            // Converters follow the same pattern as devices, but also receive the UI helper, the
            // configuration and the wizard view model.
            Section ConvSection = configuration.GetSection("converterSection");

            try
            {
                foreach (ProLink.Core.Configuration.IConfigurationElement cfgElement in (ConvSection as ProLink.Core.Configuration.ConfigurationElement).Children)
                {
                    ConverterDefinition converterDefinition = (ConverterDefinition)cfgElement;
                   
                    CommunicationConverters objConverter = new CommunicationConverters();
                    objConverter.PointContainer = grdConverters;
                    objConverter.UIHelper = UIHelper;
                    objConverter.CanvasContainer = gCanvas;
                    objConverter.Name = converterDefinition.Name;
                    objConverter.Tag = converterDefinition.Name;
                    objConverter.guidedConnectionWizardViewModel = this.guidedConnectionWizardViewModel;
                    objConverter.configuration = configuration;
                    objConverter.Container = _Container;
                    try
                    {
                        // Unlike devices, converters also pass their category and value.
                        objConverter.SetConverterNameandImage(converterDefinition.Name,
                            converterDefinition.ImagePath, converterDefinition.Category, converterDefinition.Value);
                    }
                    catch (Exception ex)
                    {
                        log.Error("Not able to load default image", ex);
                    }

                    grdConverters.Children.Add(objConverter);
                }
            }
            catch (Exception ex)
            {
                log.Error("unable to load the Converters : ", ex);
            }
        }
     
        /// <summary>
        /// Load the Com Ports from Status information
        /// </summary>
        private void LoadCommPorts()
        {  
            // The port list comes from the current port status, not from configuration. It is
            // queried even when the port section is missing below.
            portStatusFinder.GetPortStatus(new OperationContext(), out portStatusList, resourceProvider);

            Section PortSection = configuration.GetSection("portSection");

            // Without a port section the port column stays empty.
            if (PortSection == null)
            {
                return;
            }
             // One control per detected port, in the order of the status list.
             foreach (PortStatus status in portStatusList)
             {
                 CommunicationPorts objDevice = new CommunicationPorts();

                 objDevice.UIHelper = UIHelper;
                 objDevice.PointContainer = grdPorts;
                 objDevice.CanvasContainer = gCanvas;
                 objDevice.Name = status.Name;
                 objDevice.Tag = status.Name;
                 objDevice.Container = _Container;
                 objDevice.guidedConnectionWizardViewModel = this.guidedConnectionWizardViewModel;

                 // Each control gets its own status plus the shared port section to set up its
                 // display.
                 objDevice.UpdatePortOnGUI(status, PortSection);


                 grdPorts.Children.Add(objDevice);
             }
         }

        #region Resizing

        /// <summary>
        /// The new width picks the branch. Bounds meet at shared values and the first matching
        /// branch wins; a new width outside 550 to 850 changes nothing.
        /// </summary>
        private void SetScrollWidth(object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.Width >= 550 && e.NewSize.Width <= 650)
            {
                // Example: a width of 600 gives a scroll width of 270. At exactly 650 this branch
                // wins, giving 320, while 650.1 falls to the next branch and gives 440.1.
                gCanvas.Width = e.NewSize.Width;
                scroll.Width = gCanvas.Width - 330;
            }

            else if (e.NewSize.Width >= 650 && e.NewSize.Width <=700)
            {
                gCanvas.Width = e.NewSize.Width;
                // Example: 700 also matches here first, so the canvas is 700 and the scroll width
                // 490.
                scroll.Width = gCanvas.Width - 210;
            }
            else if (e.NewSize.Width >=700 && e.NewSize.Width <= 750)
            {
                gCanvas.Width = e.NewSize.Width;
                scroll.Width = gCanvas.Width - 165;
            }
            else if (e.NewSize.Width >= 750 && e.NewSize.Width <= 800)
            {
                gCanvas.Width = e.NewSize.Width;
                // Example: 800 matches this branch first and gives 680; the last branch then
                // covers widths above 800, with 850 giving 780.
                scroll.Width = gCanvas.Width - 120;
            }
            else if (e.NewSize.Width >= 800 && e.NewSize.Width <= 850)
            {
                gCanvas.Width = e.NewSize.Width;
                scroll.Width = gCanvas.Width - 70;
            }
        }

        private void SetScrollHeight(object sender, SizeChangedEventArgs e)
        {
            // Ranges are checked from tallest to shortest and the first match wins. A new height
            // outside 250 to 650 changes nothing.
            if (e.NewSize.Height >= 600 && e.NewSize.Height <= 650)
            {
                // Example: 600 matches here, so the scroll height equals the canvas at 600, while
                // 599 falls to the next branch and gives 549.
                gCanvas.Height = e.NewSize.Height;
                scroll.Height = gCanvas.Height;
            }

            else if (e.NewSize.Height >= 550 && e.NewSize.Height <= 600)
            {
                gCanvas.Height = e.NewSize.Height;
                scroll.Height = gCanvas.Height - 50;
            }
            else if (e.NewSize.Height >= 500 && e.NewSize.Height <= 550)
            {
                gCanvas.Height = e.NewSize.Height;
                // Example: 550 matched the previous branch, so this one covers heights from 500 up
                // to below 550; 520 gives 435.
                scroll.Height = gCanvas.Height - 85;
            }
            else if (e.NewSize.Height >= 450 && e.NewSize.Height <= 500)
            {
                gCanvas.Height = e.NewSize.Height;
                scroll.Height = gCanvas.Height - 120;
            }
            else if (e.NewSize.Height >= 425 && e.NewSize.Height <= 470)
            {
                gCanvas.Height = e.NewSize.Height;
                // Heights from 450 to 470 were taken by the previous branch, so this one only
                // covers 425 up to below 450; 440 gives 270.
                scroll.Height = gCanvas.Height - 170;
            }
            else if (e.NewSize.Height >= 400 && e.NewSize.Height <= 425)
            {
                gCanvas.Height = e.NewSize.Height;
                scroll.Height = gCanvas.Height - 190;
            }
            else if (e.NewSize.Height >= 350 && e.NewSize.Height <= 400)
            {
                gCanvas.Height = e.NewSize.Height;
                scroll.Height = gCanvas.Height - 230;
            }
            else if (e.NewSize.Height >= 250 && e.NewSize.Height <= 350)
            {
                // Example: 350 matched the previous branch (350 - 230 = 120), so this one covers
                // 250 up to below 350; 340 gives 35.
                gCanvas.Height = e.NewSize.Height;
                // A new height below 305 here gives a scroll height of zero, since WPF rejects a
                // negative height with an exception.
                scroll.Height = Math.Max(0, gCanvas.Height - 305);
            }
        }

        /// <summary>
        /// Height is set before width; each picks its range by the new size.
        /// </summary>
        private void gCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetScrollHeight(sender, e);
            SetScrollWidth(sender, e);
        }
          #endregion
    }
}
